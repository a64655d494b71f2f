/*
 * Names the effective, angular and raw DPI kinds, with explicit values 0 to 2.
 */
namespace AVAIL.UI.Core.Windows32
{
#pragma warning disable S101 // Types should be named in camel case
    public enum DpiType
    {
        Effective = 0,
        Angular = 1,
        Raw = 2,
    }
}
