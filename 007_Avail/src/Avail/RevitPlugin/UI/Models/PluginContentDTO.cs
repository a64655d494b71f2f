/*
 * Flattens one channel and one content item into a plain object for the plugin UI. Channel and
 * Content are left out of JSON output. The constructor copies ids and names, then picks the file
 * path. That path comes from the newest location that can be reached, or simply the newest one
 * when the content's index path starts with a GUID. The Parameters list is created only when
 * content is given, and SetParameters appends to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;

namespace Avail.RevitPlugin.UI.Models
{
    public class PluginContentDTO
    {
        /// <summary>
        /// Anchored only at the start, so any string beginning with a GUID, optionally in braces,
        /// matches whatever follows it.
        /// </summary>
        private const string GUID_REGEX = @"^((\{){0,1}[0-9a-fA-F]{8}\-[0-9a-fA-F]{4}\-[0-9a-fA-F]{4}\-[0-9a-fA-F]{4}\-[0-9a-fA-F]{12}(\}){0,1})";

        private Guid mChannelId;
        private string mChannelName;
        private Guid mContentId;
        private string mAvaid;
        private string mFilepath;
        private string mTitle;
        private bool mIsHarvestContent;
        /// <summary>
        /// The constructor never assigns this, so Channel stays null unless set afterwards.
        /// </summary>
        private IChannel mChannel;
        private IContent mContent;
        private IList<Hydrogen.Net.Core.Models.Parameter> mParameters;
        private AVAIL.Infrastructure.Interfaces.Metadata mMetadata;

        private string? mVirtualThumbnail;

        public Guid ChannelId
        {
            get { return mChannelId; }
            set { mChannelId = value; }
        }

        public string ChannelName
        {
            get { return mChannelName; }
            set { mChannelName = value; }
        }

        public Guid ContentId
        {
            get { return mContentId; }
            set { mContentId = value; }
        }

        public string Avaid
        {
            get { return mAvaid; }
            set { mAvaid = value; }
        }

        public string Filepath
        {
            get { return mFilepath; }
            set { mFilepath = value; }
        }

        public string Title
        {
            get { return mTitle; }
            set { mTitle = value; }
        }

        public string? VirtualThumbnail
        {
            get { return mVirtualThumbnail; }
            set { mVirtualThumbnail = value; }
        }

        public bool IsHarvestContent
        {
            get { return mIsHarvestContent; }
            set { mIsHarvestContent = value; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public IChannel Channel
        {
            get { return mChannel; }
            set { mChannel = value; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public IContent Content
        {
            get { return mContent; }
            set { mContent = value; }
        }

        public IList<Hydrogen.Net.Core.Models.Parameter> Parameters
        {
            get { return mParameters; }
            set { mParameters = value; }
        }

        public AVAIL.Infrastructure.Interfaces.Metadata Metadata
        {
            get { return mMetadata; }
            set { mMetadata = value; }
        }

        public PluginContentDTO(IChannel channel, IContent content)
        {
            if (channel != null)
            {
                ChannelId = channel.Id;
                ChannelName = channel.Name;
            }
            if (content != null)
            {
                ContentId = content.Id;
                // Falls back to the content id as text when there is no SHA-256 hash.
                Avaid = content.SHA256Hash ?? content.Id.ToString();
                Content = content;
                Title = content.Title;
                // Must follow the Content assignment, since the lookup reads Content.Locations.
                var loc = GetFirstAccessibleLocation();
                Filepath = loc?.Value ?? string.Empty;
                // SetParameters adds to this list, so it needs an instance built with non-null
                // content.
                Parameters = new List<Hydrogen.Net.Core.Models.Parameter>();
            }
        }

        /// <summary>
        /// Walks locations newest first by DateCreated and returns the first one that exists. When
        /// IsDynamicPath is true, the newest location is taken without any check. Returns null when
        /// there are no locations or none qualifies.
        /// </summary>
        public ILocation? GetFirstAccessibleLocation()
        {
            ILocation? loc = null;
            foreach (var location in Content.Locations.OrderByDescending(l => l.DateCreated))
            {
                if (LocationExists(location) || IsDynamicPath())
                {
                    loc = location;
                    break;
                }
            }
            return loc;
        }

        private bool IsDynamicPath()
        {
            // This cast requires Content to be the concrete Hydrogen Content type.
            var content = (Hydrogen.Net.Core.Models.Content)Content;
            return !string.IsNullOrEmpty(content.IndexPath) && Regex.IsMatch(content.IndexPath, GUID_REGEX, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// An http or https URL counts as present without any request. Any other value is treated
        /// as a file path and checked on a background task. An empty value is false.
        /// </summary>
        public static bool LocationExists(ILocation location)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(location.Value))
            {
                if (!IsValidURL(location))
                {
                    // If a user is on your own VPN, there could be a 10 second delay when accessing a network location
                    Task<bool> ti = new Task<bool>(() => new System.IO.FileInfo(location.Value).Exists);
                    // Wait returns false after 100 ms, so a slow network path counts as missing
                    // while the check keeps running in the background.
                    ti.Start();
                    if (ti.Wait(100) && ti.Result)
                    {
                        result = true;
                    }
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Only absolute http or https URIs pass; file URIs and UNC paths return false.
        /// </summary>
        public static bool IsValidURL(ILocation location)
        {
            return (Uri.TryCreate(location.Value, UriKind.Absolute, out var uriResult)
                && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps));
        }

        public void SetParameters(IList<IParameter> parameters)
        {
            foreach (var param in parameters)
            {
                // A parameter that is not a Hydrogen Parameter becomes null through 'as' and is
                // added as a null entry.
                Parameters.Add(param as Hydrogen.Net.Core.Models.Parameter);
            }
        }
    }
}
