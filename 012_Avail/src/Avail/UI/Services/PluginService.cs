using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Avail.UI.Presenters;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.NamedPipe;
using Common.Logging;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Application = System.Windows.Application;

namespace Avail.UI.Services
{
    /// <summary>
    /// The desktop end of the named pipe to the CAD plug-in ("AvailPluginV2" + the Windows session
    /// id, so the plug-in reaches the desktop of its own session). Each message is a JSON object of
    /// string values sent as a 4-byte little-endian length and the UTF-8 JSON of that string. The
    /// plug-in sends "handshake" (answered with the signed-in user's credentials), "search" and
    /// "addtags"; the desktop sends "message" (content to load) and "drag".
    /// </summary>
    public class PluginService : IPluginService
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.UI");

        public static readonly string PIPE_NAME = "AvailPluginV2" + Process.GetCurrentProcess().SessionId;

        private readonly IServiceProvider _serviceProvider;
        private readonly IContentService _contentService;
        private readonly ConcurrentDictionary<int, NamedPipeConnection<string, string>> _connections = new ConcurrentDictionary<int, NamedPipeConnection<string, string>>();
        private int _connectionCount;

        public PluginService(IServiceProvider serviceProvider, IContentService contentService)
        {
            _serviceProvider = serviceProvider;
            _contentService = contentService;
            new Thread(ListenLoop) { IsBackground = true, Name = PIPE_NAME + " server" }.Start();
        }

        public Task Send(IChannel channel, IList<IContent> content, bool isAuthor)
        {
            return Push(new Dictionary<string, string>
            {
                { "type", "message" },
                { "Content", SerializeContent(channel, content) },
                { "IsAuthor", isAuthor.ToString() }
            });
        }

        public Task Drag(IChannel channel, IList<IContent> content)
        {
            return Push(new Dictionary<string, string>
            {
                { "type", "drag" },
                { "Content", SerializeContent(channel, content) }
            });
        }

        private static string SerializeContent(IChannel channel, IList<IContent> content)
        {
            return JsonConvert.SerializeObject(content.Select(item => new PluginContentDTO(channel, item)).ToList());
        }

        /// <summary>
        /// Sent to every connected plug-in (one per running host application).
        /// </summary>
        private Task Push(Dictionary<string, string> message)
        {
            var serialized = JsonConvert.SerializeObject(message);
            foreach (var connection in _connections.Values)
            {
                connection.PushMessage(serialized);
            }
            return Task.CompletedTask;
        }

        private void ListenLoop()
        {
            while (true)
            {
                NamedPipeServerStream stream = null;
                try
                {
                    stream = new NamedPipeServerStream(PIPE_NAME, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    stream.WaitForConnection();
                    var connection = new NamedPipeConnection<string, string>(Interlocked.Increment(ref _connectionCount), PIPE_NAME, stream);
                    connection.ReceiveMessage += OnMessage;
                    connection.Disconnected += OnDisconnected;
                    connection.Error += e => LOG.Debug(e);
                    _connections[connection.Id] = connection;
                    connection.Open();
                }
                catch (Exception e)
                {
                    stream?.Dispose();
                    LOG.Error("Plug-in pipe server stopped - ERROR ", e);
                    return;
                }
            }
        }

        private void OnMessage(NamedPipeConnection<string, string> connection, string serializedMessage)
        {
            try
            {
                var message = JsonConvert.DeserializeObject<Dictionary<string, string>>(serializedMessage);
                switch (message["type"].ToLower())
                {
                    case "handshake":
                        connection.PushMessage(JsonConvert.SerializeObject(Handshake()));
                        break;
                    case "search":
                        OnSearch(JsonConvert.DeserializeObject<SearchEventArgs>(message["query"]));
                        break;
                    case "addtags":
                        OnAddTags(message);
                        break;
                    default:
                        LOG.Warn("Unhandled plug-in message type " + message["type"]);
                        break;
                }
            }
            catch (Exception e)
            {
                LOG.Error("Unable to handle the plug-in message - ERROR ", e);
            }
        }

        /// <summary>
        /// The plug-in works as the user signed in here.
        /// </summary>
        private static Dictionary<string, string> Handshake()
        {
            var credentials = ApplicationContext.LocalCredentials;
            return new Dictionary<string, string>
            {
                { "type", "handshake" },
                { "LocalCredentials", JsonConvert.SerializeObject(credentials) },
                { "Claims", JsonConvert.SerializeObject(credentials.ClaimsIdentity?.Claims) },
                { "ThumbnailLocation", (credentials as LocalCredentials)?.ThumbnailLocation ?? string.Empty }
            };
        }

        private void OnSearch(SearchEventArgs args)
        {
            Application.Current?.Dispatcher.InvokeAsync(async () =>
            {
                await _serviceProvider.GetRequiredService<SearchPresenter>().SearchEventHandler(args);
            });
        }

        /// <summary>
        /// Tags the plug-in read from a family ({"Content": content, "Parameters": key to values})
        /// are added to the content in its channel.
        /// </summary>
        private async void OnAddTags(Dictionary<string, string> message)
        {
            try
            {
                var dto = JsonConvert.DeserializeObject<PluginContentDTO>(message["Content"]);
                var parameters = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(message["Parameters"]);
                var content = await _contentService.GetAsync(dto.ContentId);
                var channel = await _serviceProvider.GetRequiredService<IChannelService>().GetChannelAsync(Guid.Parse(dto.ChannelId));
                var tags = parameters.SelectMany(p => p.Value.Select(v => (IParameter)new Parameter { Key = p.Key, Value = v })).ToList();
                await _contentService.AddParametersAsync(channel, new List<IContent> { content }, tags);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add the plug-in's tags - ERROR ", e);
            }
        }

        private void OnDisconnected(NamedPipeConnection<string, string> connection)
        {
            _connections.TryRemove(connection.Id, out _);
        }
    }
}
