// Plain stand-in for the 1.x command line parser: the option attribute the updater's Options class uses.
using System;

namespace CommandLine
{
    /// <summary>
    /// Marks a property as an option given as -s VALUE or --long-name VALUE.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class OptionAttribute : Attribute
    {
        public OptionAttribute(char shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }

        public char ShortName { get; }

        public string LongName { get; }

        public bool Required { get; set; }

        public string HelpText { get; set; }

        public object DefaultValue { get; set; }
    }
}
