using System;
using System.IO;
using System.Threading.Tasks;
using Avail.Tests.WebApi;
using Avail.UI;
using Avail.UI.Extensions;
using Avail.UI.UserSettings;
using Hydrogen.Net.Services;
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
    }
}
