using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avail.UI.Services;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.NamedPipe;
using Hydrogen.Net.Core.Models;
using Newtonsoft.Json;
using Xunit;

namespace Avail.Tests.Desktop
{
    /// <summary>
    /// The desktop's PluginService (pipe server) and the plug-in's NamedPipeClient over the real
    /// named pipe: the plug-in's handshake is answered, and content the desktop drags reaches the
    /// plug-in. (A "search" is handed to the WPF dispatcher, which does not run here.)
    /// </summary>
    public class PluginPipeTests
    {
        [Fact]
        public async Task PluginHandshakeIsAnsweredAndDesktopDragReachesThePlugin()
        {
            var desktop = new PluginService(null, null);
            var received = new BlockingCollection<string>();
            var client = new NamedPipeClient<string>(PluginService.PIPE_NAME);
            client.ServerMessage += (connection, message) => received.Add(message);
            client.Start(true);
            try
            {
                client.PushMessage(JsonConvert.SerializeObject(new Dictionary<string, string> { { "type", "handshake" } }));
                Assert.True(received.TryTake(out var handshake, 10000));
                var answer = JsonConvert.DeserializeObject<Dictionary<string, string>>(handshake);
                Assert.Equal("handshake", answer["type"]);
                Assert.True(answer.ContainsKey("LocalCredentials"));

                var channel = new Channel { Id = Guid.NewGuid(), Name = "Doors" };
                var content = new Content { Id = Guid.NewGuid(), Title = "Door" };
                await desktop.Drag(channel, new List<IContent> { content });
                Assert.True(received.TryTake(out var drag, 10000));
                var message = JsonConvert.DeserializeObject<Dictionary<string, string>>(drag);
                Assert.Equal("drag", message["type"]);
                var dto = Assert.Single(JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(message["Content"]));
                Assert.Equal(content.Id.ToString(), dto["ContentId"].ToString());
                Assert.Equal(channel.Id.ToString(), dto["ChannelId"]);
            }
            finally
            {
                client.Stop();
            }
        }
    }
}
