namespace Hydrogen.Net.Core.Models
{
    /// <summary>
    /// The built-in flag presets a FlagConfiguration can be built from.
    /// </summary>
    public enum SystemFlag
    {
        NeedsAttention,
        RequestAddToLibrary
    }
}
