using System;
using System.Collections.Generic;
using System.IO;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;

namespace Avail.Stream
{
    /// <summary>
    /// Which folders of a stream server are indexed into which channel, with their filters and
    /// parameters. The collections hold the concrete models so the definition travels as JSON.
    /// </summary>
    public class StreamDefinition : DomainModel<Guid>, IStreamDefinition
    {
        public Guid AccountId { get; set; }

        public User Author { get; set; }

        IUser IStreamDefinition.Author => Author;

        public string Description { get; set; }

        public HashSet<StreamDefinitionDirectory> Directories { get; set; } = new HashSet<StreamDefinitionDirectory>();

        IEnumerable<IStreamDefinitionDirectory> IStreamDefinition.Directories => Directories;

        public HashSet<ContentFilterGroup> ExclusionFilterGroups { get; set; } = new HashSet<ContentFilterGroup>();

        IEnumerable<IContentFilterGroup> IStreamDefinition.ExclusionFilterGroups => ExclusionFilterGroups;

        public HashSet<ContentFilterGroup> InclusionFilterGroups { get; set; } = new HashSet<ContentFilterGroup>();

        IEnumerable<IContentFilterGroup> IStreamDefinition.InclusionFilterGroups => InclusionFilterGroups;

        public List<IndexFilter> Filters { get; set; } = new List<IndexFilter>();

        IEnumerable<IIndexFilter> IStreamDefinition.Filters => Filters;

        public bool IncludeDirectoryTags { get; set; }

        public string Name { get; set; }

        public HashSet<Parameter> Parameters { get; set; } = new HashSet<Parameter>();

        IEnumerable<IParameter> IStreamDefinition.Parameters => Parameters;

        public DateTime StartTime { get; set; }

        public Channel TargetChannel { get; set; }

        IChannel IStreamDefinition.TargetChannel => TargetChannel;

        public StreamServer StreamServer { get; set; }

        IStreamServer IStreamDefinition.StreamServer => StreamServer;

        public string RescanState { get; set; }

        public DateTime? LastRescan { get; set; }

        /// <summary>
        /// Null when the pause state is not set.
        /// </summary>
        public bool? IsPaused { get; set; }

        public bool AddDirectory(DirectoryInfo dirInfo, bool includeSubPaths)
        {
            return Directories.Add(new StreamDefinitionDirectory(dirInfo.FullName, includeSubPaths));
        }

        public bool AddDirectory(IStreamDefinitionDirectory directory)
        {
            return Directories.Add(new StreamDefinitionDirectory(directory.UserSpecifiedPath, directory.ResolvedPath, directory.IncludeSubPaths));
        }

        public bool RemoveDirectory(IStreamDefinitionDirectory streamDirectory)
        {
            return Directories.Remove(new StreamDefinitionDirectory(streamDirectory.UserSpecifiedPath, streamDirectory.ResolvedPath, streamDirectory.IncludeSubPaths));
        }

        public bool AddParameter(IParameter parameter)
        {
            return Parameters.Add(new Parameter(parameter));
        }

        public bool RemoveParameter(IParameter parameter)
        {
            return Parameters.Remove(new Parameter(parameter));
        }
    }
}
