using System;
using System.Threading.Tasks;
using Avail.Tests.WebApi;
using Avail.UI;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Xunit;

namespace Avail.Tests.ServicesAuth
{
    /// <summary>
    /// Get a link, then open it as the command line hands it over: the running app's LinkHandler
    /// keeps it until the link navigation service resolves it by its last path segment, once.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class LinkServiceTests : IDisposable
    {
        private readonly WebApiFixture mApi;

        public LinkServiceTests(WebApiFixture api)
        {
            mApi = api;
        }

        [Fact]
        public async Task CreatedLinkIsResolvedFromTheLaunchUri()
        {
            await SignedInUser.SignInAsync(mApi, "annie@example.com");
            var linkService = new LinkService(new LoginService(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"), "login.dat")));
            var channelId = Guid.NewGuid().ToString();
            var contentId = Guid.NewGuid().ToString();

            var id = await linkService.CreateLinkAsync(new Link { ChannelId = channelId, ContentId = contentId, Query = "door" });
            new LinkHandler().HandleLink("avail://app.example/links/" + id);
            var navigation = new LinkNavigationService(linkService);
            var link = await navigation.Get();

            Assert.Equal(channelId, link.ChannelId);
            Assert.Equal(contentId, link.ContentId);
            Assert.Equal("door", link.Query);
            Assert.Null(await navigation.Get());
        }

        public void Dispose()
        {
            ApplicationContext.LocalCredentials = new LocalCredentials();
        }
    }
}
