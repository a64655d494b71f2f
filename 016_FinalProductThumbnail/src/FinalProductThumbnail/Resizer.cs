/*
 * Scales images so the longer side is at most 256 pixels (small) or 1024 pixels, keeping the
 * aspect ratio and painting white under the drawn image. Resize returns its input unchanged when
 * it already fits. ResizeToBitmap always draws a new bitmap at the target size, so it also
 * enlarges smaller inputs. ConvertImageToBitmapSource turns a bitmap into a frozen WPF
 * BitmapSource through an in-memory PNG.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace FinalProductThumbnail
{
    class Resizer
    {

        public static Image Resize(Stream img, bool small)
        {

           return  Resize(Image.FromStream(img), small);

        }
        public static Image Resize(Image img, bool small)
        {

            int biggestSide = small ? 256 : 1024;
            if (biggestSide >= img.Width && biggestSide >= img.Height)
            {

                // This is the same instance the caller passed in, not a copy.
                return img;
            }

            // For example, with small = true, 2000x1000 gives aspect 2 and a result of 256x128.
            // 500x1000 gives aspect 0.5 and 128x256. A square image has aspect 1, which fails the
            // > 1 test, so it yields 256x256.
            var aspect = (double)img.Width / img.Height;
            int newWidth = aspect > 1 ? biggestSide : (int)(biggestSide * aspect);
            int newHeight = aspect > 1 ? (int)(biggestSide / aspect) : biggestSide;
            System.Drawing.Bitmap new_image = new System.Drawing.Bitmap(newWidth, newHeight);
            System.Drawing.Graphics gr_dest = System.Drawing.Graphics.FromImage(new_image);
            // The white fill shows through any transparent pixels of the source.
            gr_dest.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.White), 0, 0, newWidth, newHeight);
            gr_dest.DrawImage(img, 0, 0, newWidth, newHeight);
            return new_image;
        }

        /// <summary>
        /// There is no fits-already check here. With isSmall true, a 100x50 image is scaled up to
        /// 256x128.
        /// </summary>
        public static Image ResizeToBitmap(MemoryStream memoryStream, bool isSmall)
        {
            int biggestSide = isSmall ? 256 : 1024;
            using (var tempImg = System.Drawing.Image.FromStream(memoryStream))
            {


                var smallInterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
                var smallSmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                var smallPixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
                var largeInterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                var largeSmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                var largePixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;
                // Drawing from a copied Bitmap means new_image does not depend on the stream or on
                // tempImg, which are disposed on return.
                using (var img = new System.Drawing.Bitmap(tempImg))
                {

                    var aspect = (double)img.Width / img.Height;
                    int newWidth = aspect > 1 ? biggestSide : (int)(biggestSide * aspect);
                    int newHeight = aspect > 1 ? (int)(biggestSide / aspect) : biggestSide;
                    System.Drawing.Bitmap new_image = new System.Drawing.Bitmap(newWidth, newHeight);
                    using (var gr_dest = System.Drawing.Graphics.FromImage(new_image))
                    {

                        // With isSmall true this picks Bicubic interpolation, AntiAlias smoothing
                        // and no pixel offset. Otherwise it picks NearestNeighbor, no smoothing
                        // and the default pixel offset.
                        gr_dest.InterpolationMode = isSmall ? smallInterpolationMode : largeInterpolationMode;
                        gr_dest.SmoothingMode = isSmall ? largeSmoothingMode : smallSmoothingMode;
                        gr_dest.PixelOffsetMode = isSmall ? smallPixelOffsetMode : largePixelOffsetMode;
                        gr_dest.FillRectangle(System.Drawing.Brushes.White, 0, 0, newWidth, newHeight);
                        gr_dest.DrawImage(img, 0, 0, newWidth, newHeight);
                    }
                    return new_image;
                }
            }
        }

        static System.Windows.Media.Imaging.BitmapSource ConvertImageToBitmapSource(System.Drawing.Bitmap img)
        {
            using (var memory = new MemoryStream())
            {
                img.Save(memory, ImageFormat.Png);
                // Save leaves the position at the end, so the stream is rewound before BitmapImage
                // reads it.
                memory.Seek(0, SeekOrigin.Begin);
                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                // OnLoad makes EndInit read all the pixel data at once, so the stream can be
                // disposed when the using block ends. Freeze then makes the image immutable and
                // usable from other threads.
                bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }

    }
}
