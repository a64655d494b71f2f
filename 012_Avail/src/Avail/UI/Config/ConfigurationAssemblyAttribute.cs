using System;

namespace Avail.UI.Config
{
    /// <summary>
    /// Marks the assembly that holds the desktop's user settings (Properties.Settings).
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ConfigurationAssemblyAttribute : Attribute
    {
    }
}
