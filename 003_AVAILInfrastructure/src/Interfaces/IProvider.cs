using System;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Sign-in provider settings.
    /// </summary>
    public interface IProvider
    {
        Guid ProviderId { get; set; }
        string ClientId { get; set; }
        string Protocol { get; set; }
        string Authority { get; set; }
        string Name { get; set; }
        string Issuer { get; set; }
    }
}
