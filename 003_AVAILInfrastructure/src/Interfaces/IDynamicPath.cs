/*
 * Path record with an identifier, tagged with a vendor and a type.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    public interface IDynamicPath
    {
        Guid Id { get; set; }
        string Vendor { get; set; }
        string Type { get; set; }
        string Path { get; set; }
    }
}
