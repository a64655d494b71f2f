using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace Avail.UI.Converters
{
    /// <summary>
    /// Turns the path or address a view model holds into the address the embedded browser opens:
    /// web addresses as they are, file paths (environment variables expanded) as file addresses,
    /// and nothing as a blank page.
    /// </summary>
    public class CefPathConverter : IValueConverter
    {
        private static readonly Uri BLANK = new Uri("about:blank");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Uri uri)
            {
                return uri;
            }

            var text = value as string;
            if (string.IsNullOrWhiteSpace(text))
            {
                return BLANK;
            }

            if (Uri.TryCreate(text, UriKind.Absolute, out var address) && !address.IsFile)
            {
                return address;
            }

            try
            {
                return new Uri(Path.GetFullPath(Environment.ExpandEnvironmentVariables(text)));
            }
            catch (Exception)
            {
                return BLANK;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var uri = value as Uri;
            return uri == null ? null : (uri.IsFile ? uri.LocalPath : uri.AbsoluteUri);
        }
    }
}
