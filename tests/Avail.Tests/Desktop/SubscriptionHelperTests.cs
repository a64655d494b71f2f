using System;
using System.Collections.Generic;
using System.IO;
using Avail.UI.UserSettings;
using Xunit;

namespace Avail.Tests.Desktop
{
    /// <summary>
    /// The welcome channel group (App.config "WelcomeToAvail") and the per-user subscriptions.config
    /// that the updater installs: a group the user's file lists is no longer to be subscribed, and
    /// a reset brings it back. Runs in an application domain with its own config; the user's data
    /// folder is moved to a temporary one (XDG_CONFIG_HOME) for the test.
    /// </summary>
    [Collection(ProcessEnvironmentCollection.Name)]
    public class SubscriptionHelperTests : IDisposable
    {
        private const string WelcomeGroup = "8d4f0c2e-6b1a-4e37-9a55-2f0e7c1d3b90";

        private readonly string mFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string mOldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly AppDomain mDomain;

        public SubscriptionHelperTests()
        {
            var userData = Path.Combine(mFolder, "config");
            Directory.CreateDirectory(Path.Combine(userData, "AVAIL"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", userData);
            // As the updater's subscriptions step leaves it.
            var updaterConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "014_AvailUpdater", "src", "Resources", "subscriptions.config");
            File.Copy(updaterConfig, Path.Combine(userData, "AVAIL", "subscriptions.config"));

            mDomain = ConfiguredDomain.WithAppSettings("subscriptions", mFolder, ("WelcomeToAvail", WelcomeGroup));
        }

        public void Dispose()
        {
            AppDomain.Unload(mDomain);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", mOldConfigHome);
            Directory.Delete(mFolder, true);
        }

        [Fact]
        public void WelcomeGroupIsDroppedWhileTheUserFileListsItAndBackAfterReset()
        {
            var runner = mDomain.CreateInstance<Runner>();

            Assert.Equal(Guid.Parse(WelcomeGroup), runner.State()["WelcomeToAvail"]);

            Assert.True(runner.Add("WelcomeToAvail", Guid.Parse(WelcomeGroup)));
            Assert.False(runner.State().ContainsKey("WelcomeToAvail"));

            Assert.True(runner.Reset());
            Assert.Equal(Guid.Parse(WelcomeGroup), runner.State()["WelcomeToAvail"]);
        }

        public class Runner : MarshalByRefObject
        {
            public Dictionary<string, Guid> State()
            {
                return SubscriptionHelper.GetSubscriptionState();
            }

            public bool Add(string key, Guid value)
            {
                return SubscriptionHelper.AddValueToSubscriptionConfig(key, value);
            }

            public bool Reset()
            {
                return SubscriptionHelper.ResetSubscriptionState();
            }
        }
    }
}
