using System.Text.RegularExpressions;
using System.Windows.Media;

namespace Avail.UI.Extensions
{
    /// <summary>
    /// Colours written as "#rrggbb" (or "#aarrggbb") strings.
    /// </summary>
    public static class ColorExtensions
    {
        private static readonly Regex HEX = new Regex("^#?([0-9a-fA-F]{6}|[0-9a-fA-F]{8})$");

        /// <summary>
        /// Gives a hex colour written without its '#' (e.g. "00a1a3") the '#'; any other text is
        /// left as it is.
        /// </summary>
        public static void ValidateHex(ref string value)
        {
            if (value != null && HEX.IsMatch(value) && !value.StartsWith("#"))
            {
                value = "#" + value;
            }
        }

        /// <summary>
        /// A frozen brush of the colour; transparent when the text is not a colour.
        /// </summary>
        public static SolidColorBrush ToSolidColorBrush(this string value)
        {
            Color color = Colors.Transparent;
            if (!string.IsNullOrWhiteSpace(value))
            {
                try
                {
                    color = (Color)ColorConverter.ConvertFromString(value);
                }
                catch (System.FormatException)
                {
                }
            }

            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Black for light colours and white for dark ones, by the perceived brightness
        /// (0.299 R + 0.587 G + 0.114 B).
        /// </summary>
        public static string ContrastTextColor(this Color color)
        {
            var brightness = (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255;
            return brightness > 0.5 ? "#000000" : "#ffffff";
        }
    }
}
