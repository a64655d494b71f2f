using System;
using System.Collections.Generic;
using System.IO;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.Stream
{
    public interface IStreamDefinition : IDomainModel<Guid>
    {
        #region Base Properties

        /// <summary>
        /// The Id of the account that owns this stream defiinition
        /// </summary>
        Guid AccountId { get; }

        /// <summary>
        /// The name of the person that created this stream definition
        /// </summary>
        IUser Author { get; }

        /// <summary>
        /// The human-friendly description of what this stream definition does
        /// </summary>
        string Description { get; }

        /// <summary>
        /// The directories included in this stream definition
        /// </summary>
        IEnumerable<IStreamDefinitionDirectory> Directories { get; }
        /// <summary>
        /// Groups of content filters that exclude files from the stream.
        /// </summary>
        IEnumerable<IContentFilterGroup> ExclusionFilterGroups { get; }
        /// <summary>
        /// Groups of content filters that include files in the stream.
        /// </summary>
        IEnumerable<IContentFilterGroup> InclusionFilterGroups { get; }

        /// <summary>
        /// A list of FilterBase objects that will be applied to the file stream during content processing
        /// </summary>
        IEnumerable<IIndexFilter> Filters { get; }

        /// <summary>
        /// Indicates whether the tags applied to parent directories of the directories included in this
        /// stream definition will be used to index every content file in the directory. Defaults to false.
        /// </summary>
        bool IncludeDirectoryTags { get; }

        /// <summary>
        /// The name of this stream definition
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Any parameters required in the stream definition.
        /// </summary>
        IEnumerable<IParameter> Parameters { get; }

        /// <summary>
        /// The StartTime tells the Sync Service when to first run this stream definition.
        /// Once the stream definition is registered and the designated start time arrives or has passed,
        /// then the Sync Service will perform the necessary 'gatekeeping' to determine whether 
        /// there are other streams in process that might prevent another stream from being processed
        /// at the moment.  There is no predicting the exact time the syncing process for any 
        /// particular stream will start.
        /// </summary>
        DateTime StartTime { get; }

        /// <summary>
        /// The IChannel object defined in the Avail.Infrastructure library
        /// </summary>
        IChannel TargetChannel { get; }

        /// <summary>
        /// Object of the server that this stream definition is targeted to
        /// </summary>
        IStreamServer StreamServer { get; }

        /// <summary>
        /// Kept as a string while patch requests use the StreamDefinitionRescanState enum, so
        /// values must match the enum names.
        /// </summary>
        string RescanState { get; }

        /// <summary>
        /// Null when no rescan has been recorded.
        /// </summary>
        DateTime? LastRescan { get; }

        /// <summary>
        /// The bool results report whether the directory or parameter collection was changed.
        /// </summary>
        bool AddDirectory(DirectoryInfo dirInfo, bool includeSubPaths);
        bool AddDirectory(IStreamDefinitionDirectory directory);
        bool RemoveDirectory(IStreamDefinitionDirectory streamDirectory);

        bool AddParameter(IParameter parameter);
        bool RemoveParameter(IParameter parameter);
        #endregion

        
    }
}
