using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Avail.UI.Helpers;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Extensions;

namespace Avail.UI.Extensions
{
    /// <summary>
    /// A fetched thumbnail: the image, and the address it came from when it came from one.
    /// </summary>
    public class GetThumbnailResult
    {
        public object Bitmap { get; set; }

        public string Url { get; set; }
    }

    /// <summary>
    /// What a content item is (by its locations and source) and what the signed-in user may do
    /// with it (by the "Content.*" claims the search attached to it).
    /// </summary>
    public static class ContentExtensions
    {
        private static string FirstLocation(IContent content)
        {
            return content.Locations?.Select(x => x?.Value).FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));
        }

        public static bool HasLocation(this IContent content)
        {
            return FirstLocation(content) != null;
        }

        /// <summary>
        /// The first location is a web address.
        /// </summary>
        public static bool IsNavigableUrl(this IContent content)
        {
            return FirstLocation(content).IsValidUrl();
        }

        /// <summary>
        /// The first location is a file on a drive or network share that is there.
        /// </summary>
        public static bool IsLocalFile(this IContent content)
        {
            var location = FirstLocation(content);
            if (location == null || location.IsValidUrl())
            {
                return false;
            }

            try
            {
                var path = Environment.ExpandEnvironmentVariables(location);
                return Path.IsPathRooted(path) && File.Exists(path);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// A copy hosted in the cloud: it refers back to the content it was published from.
        /// </summary>
        public static bool IsCloudHosted(this IContent content)
        {
            return content.SourceContentId != Guid.Empty;
        }

        /// <summary>
        /// Cloud-hosted content is fetched by downloading it.
        /// </summary>
        public static bool IsDownloadable(this IContent content)
        {
            return content.IsCloudHosted();
        }

        /// <summary>
        /// Content with no location of its own that is not hosted either.
        /// </summary>
        public static bool IsVirtualContent(this IContent content)
        {
            return !content.HasLocation() && !content.IsCloudHosted();
        }

        /// <summary>
        /// Whether the location is shown with the content: hosted content has none of its own.
        /// </summary>
        public static bool RenderLocation(this IContent content)
        {
            return content.HasLocation() && !content.IsCloudHosted();
        }

        private static bool HasClaim(IContent content, string type)
        {
            return content.Claims != null && content.Claims.Grants(type);
        }

        private static Visibility VisibleIf(bool condition)
        {
            return condition ? Visibility.Visible : Visibility.Collapsed;
        }

        public static Visibility AddCommentVisibility(this IContent content) => VisibleIf(HasClaim(content, "Content.SeeAddComment"));

        public static Visibility OpenLocationVisibility(this IContent content) => VisibleIf(HasClaim(content, "Content.SeeOpenLocation") && !content.IsCloudHosted());

        public static Visibility FlagVisibility(this IContent content) => VisibleIf(HasClaim(content, "Content.SeeFlag"));

        public static Visibility DownloadVisibility(this IContent content) => VisibleIf(HasClaim(content, "Content.SeeDownload"));

        public static Visibility DownloadableVisibility(this IContent content) => VisibleIf(content.IsDownloadable());

        public static Visibility ManageThumbnailVisibility(this IContent content) => VisibleIf(HasClaim(content, "Content.SeeUploadThumbnails"));

        public static Visibility AddToChannelVisibility(this IContent content) => VisibleIf(HasClaim(content, "Content.SeeCopyMoveContent"));

        public static Visibility LockedVisibility(this IContent content) => VisibleIf(HasClaim(content, "Content.IsLocked"));

        public static Visibility EditVisibility(this IContent content) => VisibleIf(HasClaim(content, "Content.Edit"));

        /// <summary>
        /// Asks the content's thumbnail providers for the image. A provider that answers with an
        /// address gets the image fetched from it. No image, or a failure, is the error result.
        /// </summary>
        public static async Task<Result<GetThumbnailResult>> GetThumbnail(this IContent content, ThumbnailType thumbnailType, CancellationToken token = default)
        {
            try
            {
                if (content.ThumbnailProvider == null)
                {
                    return new Result<GetThumbnailResult>(new InvalidOperationException("The content has no thumbnail provider."));
                }

                var image = await content.ThumbnailProvider.HandleAsync(content, thumbnailType, token).ConfigureAwait(false);
                var result = new GetThumbnailResult { Bitmap = image };
                if (image is string url)
                {
                    result.Url = url;
                    result.Bitmap = await ThumbnailHelper.GetImageAsync(new Uri(url), cancellationToken: token).ConfigureAwait(false);
                }

                return result.Bitmap == null
                    ? new Result<GetThumbnailResult>(new FileNotFoundException("No thumbnail was found."))
                    : new Result<GetThumbnailResult>(result);
            }
            catch (Exception e)
            {
                return new Result<GetThumbnailResult>(e);
            }
        }

        public static Task<Result<GetThumbnailResult>> GetSmallThumbnail(this IContent content, CancellationToken token = default)
        {
            return content.GetThumbnail(ThumbnailType.SmallPreview, token);
        }

        public static Task<Result<GetThumbnailResult>> GetLargeThumbnail(this IContent content, CancellationToken token = default)
        {
            return content.GetThumbnail(ThumbnailType.LargePreview, token);
        }
    }
}
