using Avail.UI.Helpers;
using Xunit;

namespace Avail.Tests.Desktop
{
    /// <summary>
    /// The switches the CAD plug-in starts the desktop app with ("-minimized -login").
    /// </summary>
    public class StartupArgsTests
    {
        [Fact]
        public void PluginStartSetsMinimizedAndPromptLogin()
        {
            StartupArgs.Parse(new[] { "-minimized", "-login" });

            Assert.True(StartupArgs.Minimized);
            Assert.True(StartupArgs.PromptLogin);
        }

        [Fact]
        public void LinksAndUnknownArgumentsSetNoSwitch()
        {
            StartupArgs.Parse(new[] { "-minimized" });
            StartupArgs.Parse(new[] { "avail://links/0f8fad5b-d9cb-469f-a165-70867728950e", "-other" });

            Assert.False(StartupArgs.Minimized);
            Assert.False(StartupArgs.PromptLogin);
        }

        [Fact]
        public void SwitchesIgnoreCaseAndMayStartWithSlash()
        {
            StartupArgs.Parse(new[] { "/LOGIN", " -Minimized " });

            Assert.True(StartupArgs.Minimized);
            Assert.True(StartupArgs.PromptLogin);
        }
    }
}
