using System;

namespace Avail.Plugin
{
    /// <summary>
    /// Names a module in the module catalog; without it the catalog uses the type's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }
    }
}
