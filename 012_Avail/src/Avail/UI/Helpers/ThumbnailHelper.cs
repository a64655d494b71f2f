using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Avail.UI.Helpers
{
    /// <summary>
    /// Fetches thumbnail images from web addresses.
    /// </summary>
    public static class ThumbnailHelper
    {
        private static readonly HttpClient CLIENT = new HttpClient();

        /// <summary>
        /// The image at the address as a frozen bitmap, so any thread may show it.
        /// </summary>
        public static async Task<BitmapImage> GetImageAsync(Uri uri, CancellationToken cancellationToken = default)
        {
            using (var response = await CLIENT.GetAsync(uri, cancellationToken).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);

                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(bytes);
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
