using System;
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Interfaces;

/// <summary>
/// This is used to house state that is local to the current machine and credentials
/// </summary>
public interface IApplicationContext
{
    ILocalCredentials LocalCredentials { get; set; }
    
    /// <summary>
    /// Flags that are defined at the application level, and are stored locally on the users machine
    /// </summary>
    List<IFlagConfiguration> FlagConfigurations { get; set; }

    /// <summary>
    /// Url that points to our web based services that house all the endpoints needed by the the C# client
    /// </summary>
    string AvailServiceBase { get; set; }

    /// <summary>
    /// Url that points to our SignalR hub
    /// </summary>
    string AvailServiceSignalR { get; set; }

    /// <summary>
    /// Values can be set as a Guid or as a string, but GetProperty hands back only a string, with a
    /// bool that says whether it was found.
    /// </summary>
    void SetProperty(string propertyName, Guid propertyId);

    void SetProperty(string propertyName, string propertyValue);

    bool GetProperty(string propertyName, out string propertyValue);
}
