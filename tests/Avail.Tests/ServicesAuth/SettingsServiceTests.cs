using System;
using System.IO;
using Hydrogen.Net.Services;
using Xunit;

namespace Avail.Tests.ServicesAuth
{
    public class SettingsServiceTests
    {
        [Fact]
        public void OnlyUnreachableFileSystemPathsAreBad()
        {
            var service = new SettingsService();
            var folder = Path.GetTempPath();

            Assert.False(service.IsBadPath(folder));
            Assert.True(service.IsBadPath(Path.Combine(folder, Guid.NewGuid().ToString("N"), "door.rfa")));
            Assert.False(service.IsBadPath("https://example.com/door.rfa"));
            Assert.False(service.IsBadPath(null));
        }
    }
}
