using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Media.Imaging;

namespace AVAIL.UI.Core.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// A frozen WPF image of the bitmap (PNG-encoded in memory), usable from any thread.
        /// </summary>
        public static BitmapImage ToBitmapImage(this Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return ToFrozenImage(stream);
            }
        }

        /// <summary>
        /// A BitmapImage is returned as it is; any other bitmap source becomes a frozen WPF image
        /// (PNG-encoded in memory). Null for null or for a source that is not a bitmap.
        /// </summary>
        public static BitmapImage ToBitmapImage(this System.Windows.Media.ImageSource imageSource)
        {
            if (imageSource is BitmapImage bitmapImage)
            {
                return bitmapImage;
            }
            if (!(imageSource is BitmapSource bitmapSource))
            {
                return null;
            }

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return ToFrozenImage(stream);
            }
        }

        private static BitmapImage ToFrozenImage(MemoryStream stream)
        {
            stream.Position = 0;

            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = stream;
            image.EndInit();
            image.Freeze();
            return image;
        }

        /// <summary>
        /// The text of the value's [Description] attribute, or its name when it has none.
        /// </summary>
        public static string ToDescription(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? name;
        }

        /// <summary>
        /// The exception and each inner exception in turn: type, message and stack trace.
        /// </summary>
        public static string ToDetailedString(this Exception exception)
        {
            var builder = new StringBuilder();
            var level = 0;
            for (var current = exception; current != null; current = current.InnerException, level++)
            {
                if (level > 0)
                {
                    builder.AppendLine($"--- Inner exception ({level}) ---");
                }
                builder.AppendLine($"{current.GetType().FullName}: {current.Message}");
                if (!string.IsNullOrEmpty(current.StackTrace))
                {
                    builder.AppendLine(current.StackTrace);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Removes one pair of surrounding double quotes, if the string has them.
        /// </summary>
        public static string UnquoteString(this string value)
        {
            if (value != null && value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
            {
                return value.Substring(1, value.Length - 2);
            }
            return value;
        }
    }
}
