using System;
using System.IO;
using System.Collections.Generic;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Newtonsoft.Json;

namespace Hydrogen.Net.Core.Models
{
  /// <summary>
  /// IndexJob is the data model containing the information to continue a job on any machine.
  /// </summary>
  public class IndexJob : IIndexJob
  {
    /// <summary>
    /// The getter reports any negative value as 0. For example a stored -5 reads back as 0, while a
    /// stored 12 reads back as 12.
    /// </summary>
    private int mContentThreshold;
    /// <summary>
    /// Folder tag import is on unless turned off.
    /// </summary>
    private bool mCanImportFolderTags = true;

    public int ContentThreshold
    {
      get { return (mContentThreshold < 0) ? 0 : mContentThreshold; }
      set { mContentThreshold = value; }
    }

    public bool CanImportFolderTags
    {
      get { return mCanImportFolderTags; }
      set { mCanImportFolderTags = value; }
    }

    /// <summary>
    /// A collection of file-system based paths to be scanned
    ///
    /// Ex. { "q:\\Samples\\USA Demo Content", "q:\\Samples\\Demo Content" }
    /// </summary>
    [JsonConverter(typeof(ConcreteTypeConverter<List<string>>))]
    public IList<string> SourceToScan { get; set; }

    /// <summary>
    /// A file extension to ignore
    /// </summary>
    [JsonConverter(typeof(ConcreteTypeConverter<List<string>>))]
    public IList<string> ExtensionExclusions { get; set; }

    /// <summary>
    /// where content will be published to
    /// </summary>
    [JsonConverter(typeof(ConcreteTypeConverter<IndexChannel>))]
    public IIndexChannel DestinationChannel { get; set; }

    /// <summary>
    /// Filter that allows content to be included on the job
    /// </summary>
    [JsonConverter(typeof(ConcreteListTypeConverter<IContentFilterGroup, ContentFilterGroup>))]
    public IList<IContentFilterGroup> InclusionFilterGroups { get; set; }

    /// <summary>
    /// Filter that allows content to be excluded from the job
    /// </summary>
    [JsonConverter(typeof(ConcreteListTypeConverter<IContentFilterGroup, ContentFilterGroup>))]
    public IList<IContentFilterGroup> ExclusionFilterGroups { get; set; }

    /// <summary>
    /// Key value pair of tags that will be applied globally to all content
    /// </summary>
    public Dictionary<string, List<string>> GlobalTags { get; } = new Dictionary<string, List<string>>();

    /// <summary>
    /// Also names the job's temp folder, so a change after thumbnails are written points TempPath
    /// at a new folder.
    /// </summary>
    public Guid ID { get; set; }

    [JsonConverter(typeof(ConcreteListTypeConverter<IDynamicPath, DynamicPath>))]
    public IList<IDynamicPath> DynamicPaths { get; set; }

    /// <summary>
    /// This value represents the the Last SUCCESSFUL content that was PUBLISHED for a particular Avail Channel
    /// Each SourceToScan has an entry which indicates what the last publish ID was.
    /// For cancelled jobs this can be used to determine if continuation is possible
    ///
    /// For content sources that are included in an index job, a supplied sequence id indicates the
    /// last version of content for which we know the metadata.  Subsequent runs, should only be picking up
    /// new content that is greater than the specified sequence ID (assuming checks were previously successful.
    /// Checks occur on every run as the guarantee that content won't be aggregated from a content directory twice.
    /// </summary>
    public Guid SequenceId { get; set; }

    /// <summary>
    /// Identifier of the Avail Channel to to publish content to
    /// </summary>
    public string ContentAvaid { get; set; }


    /// <summary>
    /// This is the core content-on-which the job is operating
    /// For jobs that have a source-id, this is populated from the local or cloud cache
    /// For source-less jobs, this is populated based on the contents of the source directory(ies) provided
    /// </summary>
    [JsonConverter(typeof(ConcreteListTypeConverter<IIndexContent, IndexContent>))]
    public IList<IIndexContent> Content { get; set; }


    /// <summary>
    /// Used to determine when the job was created for logging purposes.
    /// </summary>
    public DateTime DateCreated { get; set; }

    /// <summary>
    /// For example a job id gives TEMP\avail-thumbnails\&lt;id&gt;; all jobs with the same id share
    /// it.
    /// </summary>
    public string TempPath
    {
      get { return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "avail-thumbnails", ID.ToString()); }
    }

    /// <summary>
    /// Collections start empty so a job deserialized without them holds no nulls. SourceToScan and
    /// DestinationChannel are left null. DateCreated is in UTC.
    /// </summary>
    public IndexJob()
    {
      // GlobalTags is read-only, so this is the only place the dictionary can be replaced after
      // its initializer.
      GlobalTags = new Dictionary<string, List<string>>();
      DynamicPaths = new List<IDynamicPath>();
      ExtensionExclusions = new List<string>();
      InclusionFilterGroups = new List<IContentFilterGroup>();
      ExclusionFilterGroups = new List<IContentFilterGroup>();
      Content = new List<IIndexContent>();
      DateCreated = DateTime.UtcNow;
    }
  }
}
