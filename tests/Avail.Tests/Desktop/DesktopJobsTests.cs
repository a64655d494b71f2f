using System;
using System.IO;
using System.Threading.Tasks;
using Avail.Tests.WebApi;
using Avail.UI;
using Avail.UI.Extensions;
using Avail.UI.UserSettings;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using static Hydrogen.Net.Core.Events.NavigationEvents;
using Xunit;

namespace Avail.Tests.Desktop
{
    /// <summary>
    /// Desktop jobs whose logic touches no WPF type, through the classes the desktop's container
    /// joins, against the stand-in web API.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class DesktopJobsTests
    {
        private readonly WebApiFixture mApi;

        public DesktopJobsTests(WebApiFixture api)
        {
            mApi = api;
        }

        [Fact]
        public void ModuleStartLoadsTheUserSettingsTheViewsRead()
        {
            new ModuleEntry(new AddinService()).Initialize();

            Assert.NotNull(UserSettingsHelper.GetPinnedChannels());
        }

        [Fact]
        public async Task PublishedChannelKeepsItsType()
        {
            var user = await SignedInUser.SignInAsync(mApi, "publish-type@example.com");
            var local = await user.CreateChannelAsync("Lighting");
            var publish = user.Channels.ChannelFactory.CreateChannel("Lighting", "Fixtures", true, user.Credentials.AvailUserId, user.Credentials.Email);
            publish.Type = ChannelTypeEnum.Community;

            var published = await user.Channels.CreatePublishedChannelAsync(local, publish);

            Assert.Equal(ChannelTypeEnum.Community, published.Type);
        }

        [Fact]
        public async Task AuditTellsAPresentFileFromAMissingOne()
        {
            var present = Path.GetTempFileName();
            try
            {
                var user = await SignedInUser.SignInAsync(mApi, "audit@example.com");
                var channel = await user.CreateChannelAsync("Audit");
                var contents = new ContentService(user.LoginService);

                var kept = await contents.GetAsync(await user.AddContentAsync(channel, "Kept", present));
                var gone = await contents.GetAsync(await user.AddContentAsync(channel, "Gone", present + ".missing"));

                Assert.True(kept.IsLocalFile());
                Assert.False(gone.IsLocalFile());
            }
            finally
            {
                File.Delete(present);
            }
        }

        [Fact]
        public async Task PaletteContentIsTheContentAdded()
        {
            var user = await SignedInUser.SignInAsync(mApi, "palette-content@example.com");
            var channel = await user.CreateChannelAsync("Ramps");
            var ramp = await new ContentService(user.LoginService).GetAsync(await user.AddContentAsync(channel, "Ramp", @"C:\Library\Ramp.rfa"));
            var palettes = new PaletteService(user.LoginService);
            var palette = await palettes.CreatePaletteAsync("Access", "Ramps");

            await palettes.AddContentAsync(palette, new[] { ramp });

            var item = Assert.Single(await palettes.GetPaletteContentAsync(palette));
            Assert.Equal(ramp.Id.ToString(), item.Id);
            Assert.Equal("Ramp", item.Title);
        }

        /// <summary>
        /// The running app opens a link a second start hands over as soon as it is stored; the
        /// subscriber takes it as the main channels presenter does.
        /// </summary>
        [Fact]
        public async Task HandedOverLinkIsOpenedWhenStored()
        {
            var user = await SignedInUser.SignInAsync(mApi, "link-open@example.com");
            var links = new LinkService(user.LoginService);
            var id = await links.CreateLinkAsync(new Link { Query = "stair" });
            var navigation = new LinkNavigationService(links);
            Task<ILink> opening = null;
            Action open = () => opening = navigation.Get();
            EventAggregator.GetEvent<LinkNavigationEvent>().Subscribe(open);
            try
            {
                new LinkHandler().HandleLink("avail://app.example/links/" + id);

                Assert.NotNull(opening);
                Assert.Equal("stair", (await opening).Query);
            }
            finally
            {
                EventAggregator.GetEvent<LinkNavigationEvent>().Unsubscribe(open);
            }
        }
    }
}
