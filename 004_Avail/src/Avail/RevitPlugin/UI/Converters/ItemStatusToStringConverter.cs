/*
 * Maps ItemStatus values to their names and names back to ItemStatus, with None as the fallback in
 * both directions.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.ViewModels;
using Common.Logging;

namespace Avail.RevitPlugin.UI.Converters
{
    /// <summary>
    ///     Converter that transforms a <see cref="ItemStatus" /> enum value into a <seealso cref="string" />.
    /// </summary>
    [ValueConversion(typeof(ItemStatus), typeof(string))]
    public class ItemStatusToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing requires an ItemStatus: a null value throws NullReferenceException and any
            // other type throws InvalidCastException.
            var enumValue = (ItemStatus) value;
            switch (enumValue)
            {
                case ItemStatus.None:
                    return "None";
                case ItemStatus.Exists:
                    return "Exists";
                case ItemStatus.NonEditable:
                    return "NonEditable";
                case ItemStatus.Error:
                    return "Error";
                case ItemStatus.Duplicate:
                    return "Duplicate";
                // Any numeric value outside the five named members, for example one cast from an
                // int, maps to "None".
                default:
                    return "None";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null string passes the cast and falls to the default, while a non-string value
            // throws.
            var stringValue = (string) value;
            switch (stringValue)
            {
                case "None":
                    return ItemStatus.None;
                case "Exists":
                    return ItemStatus.Exists;
                case "NonEditable":
                    return ItemStatus.NonEditable;
                case "Error":
                    return ItemStatus.Error;
                case "Duplicate":
                    return ItemStatus.Duplicate;
                // Matching is exact and case-sensitive, so "error" returns None rather than Error.
                default:
                    return ItemStatus.None;
            }
        }
    }
}
