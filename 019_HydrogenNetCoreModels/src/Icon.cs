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
        /// Hashes every field, so two icons equal by ImageData can still hash apart when Url, size
        /// or Error differ; this does not line up with Equals for hashed collections.
        /// </summary>
        public override int GetHashCode()
        {
            return 
            ((((((unchecked(-749323800 * -1521134295) +
            EqualityComparer<string>.Default.GetHashCode(Url)) * -1521134295 +
            Width.GetHashCode()) * -1521134295 +
            Height.GetHashCode()) * -1521134295 +
            EqualityComparer<ImageFormat>.Default.GetHashCode(Format)) * -1521134295 +
            EqualityComparer<string>.Default.GetHashCode(Error)) * -1521134295 +
            Bytes.GetHashCode()) * -1521134295 +
            EqualityComparer<byte[]>.Default.GetHashCode(ImageData);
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
