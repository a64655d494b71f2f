/*
 * Packages one content item for the plug-in as a flat serializable record. The content constructor
 * copies the Id, title and an Avaid, resolves a file path through GetFirstAccessibleLocation and
 * starts an empty parameter list. The channel and palette overloads run it first and then
 * overwrite the channel fields and Source. LocationExists probes local paths with a time limit.
 */
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Hydrogen.Net.Core.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Hydrogen.Net.Core.Models
{
    public class PluginContentDTO
    {
        /// <summary>
        /// These are the three values Source takes; GLOBAL stays the default unless a channel or
        /// palette constructor replaces it.
        /// </summary>
        public static string PALETTE = "Palette";
        public static string CHANNEL = "Channel";
        public static string GLOBAL = "Global Channel";

        private string _channelId;
        private string _channelName;
        private Guid _contentId;
        private string _avaid;
        private string _filepath;
        private string _title;
        private bool _isHarvestContent;
        private string _virtualThumbnail;
        private IContent _content;
        private IList<Parameter> _parameters;
        private Metadata _metadata;
        private string _source = GLOBAL;
        public string ChannelId
        {
            get => _channelId; set => _channelId = value;
        }

        public string ChannelName
        {
            get => _channelName; set => _channelName = value;
        }

        public Guid ContentId
        {
            get => _contentId; set => _contentId = value;
        }

        public string Avaid
        {
            get => _avaid; set => _avaid = value;
        }

        public string Filepath
        {
            get => _filepath; set => _filepath = value;
        }

        public string Title
        {
            get => _title; set => _title = value;
        }

        public string VirtualThumbnail
        {
            get => _virtualThumbnail; set => _virtualThumbnail = value;
        }

        public bool IsHarvestContent
        {
            get => _isHarvestContent; set => _isHarvestContent = value;
        }

        /// <summary>
        /// Content is left out of JSON, so a deserialized DTO has a null Content and
        /// GetFirstAccessibleLocation cannot run on it.
        /// </summary>
        [JsonIgnore]
        public IContent Content
        {
            get => _content; set => _content = value;
        }

        public IList<Parameter> Parameters
        {
            get => _parameters; set => _parameters = value;
        }

        public Metadata Metadata
        {
            get => _metadata; set => _metadata = value;
        }

        public string Source
        {
            get => _source; set => _source = value;
        }

        public PluginContentDTO() { }

        public PluginContentDTO(IContent content) : this()
        {
            // A null content leaves every field at its default, including a null Parameters list.
            if (content != null)
            {
                ContentId = content.Id;
                // The ?? operator only catches null, so an empty hash string is kept as the Avaid.
                Avaid = content.SHA256Hash ?? content.Id.ToString();
                Content = content;
                Title = content.Title;

                // Content must be assigned before this call, since the lookup reads
                // Content.Locations.
                var location = GetFirstAccessibleLocation();

                Filepath = location != null ? location.Value : string.Empty;
                Parameters = new List<Parameter>();
            }
        }

        public PluginContentDTO(IChannel channel, IContent content) : this(content)
        {
            if (channel != null)
            {
                ChannelId = channel.Id.ToString();
                ChannelName = channel.Name;
                Source = CHANNEL;
            }
        }

        public PluginContentDTO(Palette palette, IContent content) : this(content)
        {
            if (palette != null)
            {
                // The palette Id is used as it is, and the name gets a prefix, so a palette named
                // Doors shows as "Palette | Doors".
                ChannelId = palette.Id;
                ChannelName = $"Palette | {palette.Name}";
                Source = PALETTE;
            }
        }

        public ILocation GetFirstAccessibleLocation()
        {
            ILocation foundLocation = null;

            // Locations are tested newest first: of two created at times 1 and 2, the time-2 one
            // is tried first. With IsDynamicPath, the first location is taken without an existence
            // check.
            foreach (var location in Content.Locations.OrderByDescending(l=>l.DateCreated))
            {
                if (LocationExists(location) || Content.IsDynamicPath)
                {
                    foundLocation = location;
                    break;
                }
            }

            return foundLocation;
        }
        public static bool LocationExists(ILocation location)
        {
            if (string.IsNullOrEmpty(location.Value))
                return false;

            if (!location.Value.IsValidUrl())
            {
                // The file check runs on a task, so a slow share blocks for at most two seconds.
                // On timeout, Wait returns false and Result is never read, though the task keeps
                // running.
                var newTask = new Task<bool>(() => new FileInfo(location.Value).Exists);
                newTask.Start();
                return newTask.Wait(2000) && newTask.Result;
            }

            // HTTP paths are considered valid since this check would fail when proxies are being used.
            return true;
        }

        /// <summary>
        /// Parameters must already be non-null, as the content constructor leaves it. Each item is
        /// cast with as, so an item that is not a Parameter is added as null.
        /// </summary>
        public void SetParameters(IList<IParameter> parameters)
        {
            foreach (var param in parameters)
            {
                this.Parameters.Add(param as Parameter);
            }
        }
    }
}
