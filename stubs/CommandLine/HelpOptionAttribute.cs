// Plain stand-in for the 1.x command line parser: marks the method that builds the usage text.
using System;

namespace CommandLine
{
    /// <summary>
    /// Marks a parameterless method returning string as the usage text; it is written when --help is
    /// given or the arguments cannot be parsed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class HelpOptionAttribute : Attribute
    {
        public HelpOptionAttribute()
        {
            LongName = "help";
        }

        public string LongName { get; }
    }
}
