using AVAIL.Infrastructure;
using Hydrogen.Net.Services;
using Xunit;

namespace Avail.Tests.ServicesAuth
{
    public class ErrorCodeMapServiceTests
    {
        [Fact]
        public void ErrorCodeMapsToTheNameItCarriesInAvailErrorCodes()
        {
            var service = new ErrorCodeMapService();

            Assert.Equal("Cannot delete channel", service.LookupMessage(AvailErrorCodes.CannotDeleteChannel));
            Assert.Equal("Invalid token", service.LookupMessage(AvailErrorCodes.InvalidTokenException));
            Assert.Equal(string.Empty, service.LookupMessage("E9999999"));
        }
    }
}
