/*
 * Holds the local credentials, the flag configurations, and the service base and SignalR
 * addresses. It also keeps named properties, set as a Guid or a string and read back as a string
 * through a bool-returning out parameter.
 */
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface IApplicationContext
    {
        ILocalCredentials LocalCredentials { get; }
        List<IFlagConfiguration> FlagConfigurations { get; set; }
        string AvailServiceBase { get; set; }
        string AvailServiceSignalR { get; set; }

        void SetProperty(string propertyName, System.Guid propertyId);

        void SetProperty(string propertyName, string propertyValue);

        bool GetProperty(string propertyName, out string propertyValue);
    }
}
