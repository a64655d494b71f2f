using System;
using System.Threading.Tasks;
using Avail.Tests.WebApi;
using Avail.UI;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using static Hydrogen.Net.Core.Events.NavigationEvents;
using Xunit;

namespace Avail.Tests.ServicesAuth
{
    /// <summary>
    /// Get a link, then open it as the command line hands it over: the running app's LinkHandler
    /// stores it and tells the app, whose link navigation service resolves it by its last path
    /// segment, once.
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
            var navigation = new LinkNavigationService(linkService);
            Task<ILink> opening = null;
            Action open = () => opening = navigation.Get();
            EventAggregator.GetEvent<LinkNavigationEvent>().Subscribe(open);
            try
            {
                // The running app opens the link as soon as it is stored, as MainChannelsPresenter does.
                new LinkHandler().HandleLink("avail://app.example/links/" + id);
            }
            finally
            {
                EventAggregator.GetEvent<LinkNavigationEvent>().Unsubscribe(open);
            }
            Assert.NotNull(opening);
            var link = await opening;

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
