using System;
using System.Collections.Concurrent;
using AVAIL.Infrastructure.Interfaces;

namespace AVAIL.Infrastructure.Models.Indexing
{
    /// <summary>
    /// A file or directory passing through indexing, with its hash, tags and outcome.
    /// </summary>
    public interface IPipelineItem<TType, TDir>
    {
        TType FileInfo { get; set; }
        TDir RootDirectory { get; set; }
        bool IsDirectory { get; set; }
        bool IsExcluded { get; set; }
        string Hash { get; set; }
        ConcurrentBag<Tuple<string, string>> Tags { get; set; }
        bool HasError { get; }
        string ErrorMessage { get; }
        CreateContentStatus Status { get; set; }
    }
}
