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
    }
}
