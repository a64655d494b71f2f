// Plain stand-in for the product's web API server, for tests and local runs only.
// Downloads: the download URI of a content item and the file behind it (the file at the content's
// first location that exists on this machine).

using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AvailWebApi
{
    public sealed partial class AvailWebApiServer
    {
        private void RegisterDownloadRoutes()
        {
            _routes.Map("GET", "channels/{id}/content/{avaid}/downloaduri", GetDownloadUri);
            _routes.Map("GET", "files/{contentId}", DownloadFile, anonymous: true);
        }

        /// <summary>
        /// Answers the address (a JSON string) the content is downloaded from; like a pre-signed
        /// address it needs no token.
        /// </summary>
        private ApiResponse GetDownloadUri(ApiRequest request)
        {
            var channel = FindChannel(request["id"]);
            var content = FindContent(request["avaid"]);
            if (channel == null)
                return ApiResponse.NotFound("Channel");
            if (content == null || !content.Channels.Contains(ChannelId(channel)))
                return ApiResponse.NotFound("Content");

            return ApiResponse.Ok(new JValue(new Uri(BaseAddress, "files/" + content.Id).ToString()));
        }

        private ApiResponse DownloadFile(ApiRequest request)
        {
            var content = FindContent(request["contentId"]);
            var path = content?.Locations.FirstOrDefault(File.Exists);
            if (path == null)
                return ApiResponse.NotFound("File");

            return ApiResponse.File(File.ReadAllBytes(path), "application/octet-stream", Path.GetFileName(path));
        }
    }
}
