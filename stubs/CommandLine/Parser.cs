// Plain stand-in for the 1.x command line parser: ParseArguments(args, options) filling [Option] properties.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace CommandLine
{
    public class Parser
    {
        private static readonly ConditionalWeakTable<object, List<string>> Errors =
            new ConditionalWeakTable<object, List<string>>();

        private readonly TextWriter mHelpWriter;

        public Parser(TextWriter helpWriter)
        {
            mHelpWriter = helpWriter;
        }

        /// <summary>
        /// Writes the usage text to the standard error stream when parsing fails.
        /// </summary>
        public static Parser Default { get; } = new Parser(Console.Error);

        /// <summary>
        /// Sets every [Option] property of options to its default, then to the values given in args
        /// (-s VALUE, -sVALUE, --long VALUE or --long=VALUE). Returns false, after writing the usage
        /// text, when an option is unknown, lacks or has a bad value, a required option is missing,
        /// or --help is asked for.
        /// </summary>
        public bool ParseArguments(string[] args, object options)
        {
            var errors = new List<string>();
            var found = new HashSet<PropertyInfo>();
            var properties = options.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => new { Property = p, Option = p.GetCustomAttribute<OptionAttribute>() })
                .Where(p => p.Option != null)
                .ToList();

            foreach (var p in properties.Where(p => p.Option.DefaultValue != null))
            {
                p.Property.SetValue(options, Convert(p.Option.DefaultValue, p.Property.PropertyType));
            }

            bool help = false;
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                string value = null;
                OptionAttribute option = null;
                PropertyInfo property = null;

                if (arg == "--help")
                {
                    help = true;
                    continue;
                }

                if (arg.StartsWith("--") && arg.Length > 2)
                {
                    string name = arg.Substring(2);
                    int equals = name.IndexOf('=');
                    if (equals >= 0)
                    {
                        value = name.Substring(equals + 1);
                        name = name.Substring(0, equals);
                    }
                    var match = properties.FirstOrDefault(p => p.Option.LongName == name);
                    option = match?.Option;
                    property = match?.Property;
                }
                else if (arg.StartsWith("-") && arg.Length > 1)
                {
                    var match = properties.FirstOrDefault(p => p.Option.ShortName == arg[1]);
                    option = match?.Option;
                    property = match?.Property;
                    if (arg.Length > 2)
                    {
                        value = arg.Substring(2);
                    }
                }

                if (option == null)
                {
                    errors.Add($"Unknown option '{arg}'.");
                    continue;
                }

                if (property.PropertyType == typeof(bool) && value == null)
                {
                    property.SetValue(options, true);
                    found.Add(property);
                    continue;
                }

                if (value == null)
                {
                    if (i + 1 >= args.Length)
                    {
                        errors.Add($"{Describe(option)} option needs a value.");
                        continue;
                    }
                    value = args[++i];
                }

                try
                {
                    property.SetValue(options, Convert(value, property.PropertyType));
                    found.Add(property);
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException)
                {
                    errors.Add($"{Describe(option)} option has a bad value '{value}'.");
                }
            }

            foreach (var p in properties.Where(p => p.Option.Required && !found.Contains(p.Property)))
            {
                errors.Add($"{Describe(p.Option)} required option is missing.");
            }

            Errors.Remove(options);
            Errors.Add(options, errors);

            if (help || errors.Count > 0)
            {
                WriteHelp(options);
                return false;
            }
            return true;
        }

        internal static IList<string> GetErrors(object options)
        {
            List<string> errors;
            return Errors.TryGetValue(options, out errors) ? errors : new List<string>();
        }

        internal static string Describe(OptionAttribute option)
        {
            return $"-{option.ShortName}/--{option.LongName}";
        }

        private void WriteHelp(object options)
        {
            var helpMethod = options.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.GetCustomAttribute<HelpOptionAttribute>() != null
                                     && m.GetParameters().Length == 0 && m.ReturnType == typeof(string));
            if (helpMethod != null && mHelpWriter != null)
            {
                mHelpWriter.WriteLine((string)helpMethod.Invoke(options, null));
            }
        }

        private static object Convert(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
