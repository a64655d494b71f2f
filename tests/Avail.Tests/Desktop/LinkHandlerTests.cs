using System.Threading;
using System.Threading.Tasks;
using Avail.UI;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Xunit;

namespace Avail.Tests.Desktop
{
    /// <summary>
    /// A link handed to the LinkHandler (the running app's IPC object) is kept until the link
    /// navigation service resolves it by the link id, its last path segment, once.
    /// </summary>
    public class LinkHandlerTests
    {
        private class RecordingLinkService : ILinkService
        {
            public string RequestedId { get; private set; }

            public Task<ILink> GetLinkAsync(string id, CancellationToken ct = default)
            {
                RequestedId = id;
                return Task.FromResult<ILink>(new Link { ChannelId = "c1", Query = "door" });
            }

            public Task<string> CreateLinkAsync(ILink link, CancellationToken ct = default)
            {
                return Task.FromResult(string.Empty);
            }
        }

        [Fact]
        public async Task HandledLinkIsResolvedOnceByItsLastSegment()
        {
            var linkService = new RecordingLinkService();
            var navigation = new LinkNavigationService(linkService);

            new LinkHandler().HandleLink("avail://app.example/links/0f8fad5b-d9cb-469f-a165-70867728950e");
            var link = await navigation.Get();

            Assert.Equal("0f8fad5b-d9cb-469f-a165-70867728950e", linkService.RequestedId);
            Assert.Equal("c1", link.ChannelId);
            Assert.Null(await navigation.Get());
        }
    }
}
