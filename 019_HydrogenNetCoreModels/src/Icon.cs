using AVAIL.Infrastructure.Interfaces.Models;
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace Hydrogen.Net.Core.Models
{
    /// <summary>
    /// Image fetched for a URL, with its size, format, byte count and data.
    /// </summary>
    public class Icon : IIcon
    {
        public string Url { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public ImageFormat Format { get; set; }
        public string Error { get; set; }
        public int Bytes { get; set; }
        public byte[] ImageData { get; set; }

        /// <summary>
        /// Compares ImageData by reference only: two arrays with the same bytes are not equal, and
        /// two icons with null data are equal.
        /// </summary>
        public virtual bool Equals(IIcon other)
        {
            if (other == null) return false;
            // This is for checking the Icon cache.
            // We only care if the same icon data comes from two difference sources.
            if (ImageData == other.ImageData)
                return true;

            return false;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            IIcon icon = obj as IIcon;
            if (icon == null)
                return false;
            else
                return Equals(icon);
        }
        
        /// <summary>
        /// Hashes ImageData alone, by reference, as Equals compares it, so icons equal by their data
        /// hash alike in the icon cache.
        /// </summary>
        public override int GetHashCode()
        {
            return EqualityComparer<byte[]>.Default.GetHashCode(ImageData);
        }

        /// <summary>
        /// Falls back to object.Equals when either side is null, so two nulls are equal and one
        /// null is not.
        /// </summary>
        public static bool operator ==(Icon icon1, Icon icon2)
        {
            if ((object)icon1 == null || (object)icon2 == null) return object.Equals(icon1, icon2);
            return icon1.Equals(icon2);
        }

        public static bool operator !=(Icon icon1, Icon icon2)
        {
            if ((object)icon1 == null || (object)icon2 == null) return !object.Equals(icon1, icon2);
            return !icon1.Equals(icon2);
        }
    }
}
