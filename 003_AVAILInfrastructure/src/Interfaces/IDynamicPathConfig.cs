/*
 * Pairs a vendor name with a flag saying whether it is enabled.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public interface IDynamicPathConfig
    {
        string Vendor { get; set; }
        bool IsEnabled { get; set; }
    }
}
