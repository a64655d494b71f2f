using System.IO;
using Xunit;
using Environment = AVAIL.Infrastructure.Utility.Environment;

namespace Avail.Tests.Infrastructure
{
    public class EnvironmentTests
    {
        [Fact]
        public void DataFoldersAreUnderTheProductFolder()
        {
            var appData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var common = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);

            Assert.Equal(Path.Combine(appData, "AVAIL", "Updater", "Installs"), Environment.AvailAppData("Updater", "Installs"));
            Assert.Equal(Path.Combine(appData, "AVAIL"), Environment.AvailAppData());
            Assert.Equal(Path.Combine(common, "AVAIL", "subscriptions.config"), Environment.CommonDataAvail("subscriptions.config"));
        }
    }
}
