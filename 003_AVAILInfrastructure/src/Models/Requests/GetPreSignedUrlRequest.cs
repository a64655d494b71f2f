/*
 * Parameters for requesting a pre-signed URL: object key, duration and content MD5.
 */
namespace AVAIL.Infrastructure.Models.Requests
{
    public class GetPreSignedUrlRequest
    {
        public string ObjectKey { get; set; }

        public double Duration { get; set; }

        public string ContentMD5 { get; set; }
    }
}
