using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

namespace Avail.UI.Converters
{
    /// <summary>
    /// Shows an enum value as the text of its [Description] attribute (its name when it has
    /// none), and turns such a text back into the value.
    /// </summary>
    public class EnumToDescriptionConverter : IValueConverter
    {
        public string GetEnumDescription(Enum value)
        {
            var name = value.ToString();
            var attribute = value.GetType().GetField(name)?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? name;
        }

        /// <summary>
        /// The value whose description (or name) equals the text; the default value when none
        /// does.
        /// </summary>
        public T GetEnumValueFromDescription<T>(string description) where T : struct
        {
            return (T)GetEnumValueFromDescription(typeof(T), description);
        }

        private object GetEnumValueFromDescription(Type enumType, string description)
        {
            foreach (Enum value in Enum.GetValues(enumType))
            {
                if (GetEnumDescription(value) == description)
                {
                    return value;
                }
            }
            return Activator.CreateInstance(enumType);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Enum enumValue ? GetEnumDescription(enumValue) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var enumType = Nullable.GetUnderlyingType(targetType) ?? targetType;
            return enumType.IsEnum ? GetEnumValueFromDescription(enumType, value as string) : value;
        }
    }
}
