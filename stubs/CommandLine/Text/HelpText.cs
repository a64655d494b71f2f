// Plain stand-in for the 1.x command line parser: the usage text built from an options object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CommandLine.Text
{
    public class HelpText
    {
        private readonly List<string> mErrors = new List<string>();
        private readonly List<string> mOptions = new List<string>();

        public string Heading { get; set; }

        /// <summary>
        /// Builds the usage text: the entry assembly's name and version, then one line per [Option]
        /// property. onError is called with the text when the last parse of options failed.
        /// </summary>
        public static HelpText AutoBuild(object options, Action<HelpText> onError)
        {
            var assembly = Assembly.GetEntryAssembly() ?? options.GetType().Assembly;
            var name = assembly.GetName();
            var help = new HelpText { Heading = $"{name.Name} {name.Version}" };

            foreach (var property in options.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var option = property.GetCustomAttribute<OptionAttribute>();
                if (option == null)
                {
                    continue;
                }
                var text = new StringBuilder();
                if (option.Required)
                {
                    text.Append("Required. ");
                }
                text.Append(option.HelpText);
                if (option.DefaultValue != null)
                {
                    text.Append($" (Default: {option.DefaultValue})");
                }
                help.mOptions.Add($"  -{option.ShortName}, --{option.LongName}\t{text}");
            }
            help.mOptions.Add("  --help\tDisplay this help screen.");

            if (onError != null && Parser.GetErrors(options).Count > 0)
            {
                onError(help);
            }
            return help;
        }

        /// <summary>
        /// Adds the errors of the last parse of options to the text.
        /// </summary>
        public static void DefaultParsingErrorsHandler(object options, HelpText current)
        {
            foreach (var error in Parser.GetErrors(options))
            {
                current.mErrors.Add("  " + error);
            }
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            text.AppendLine(Heading);
            if (mErrors.Count > 0)
            {
                text.AppendLine();
                text.AppendLine("ERROR(S):");
                mErrors.ForEach(e => text.AppendLine(e));
            }
            text.AppendLine();
            mOptions.ForEach(o => text.AppendLine(o));
            return text.ToString();
        }

        public static implicit operator string(HelpText help)
        {
            return help.ToString();
        }
    }
}
