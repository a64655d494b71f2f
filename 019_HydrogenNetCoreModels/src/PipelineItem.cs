/*
 * Tracks one file or directory as it moves through a content pipeline: its info, root, hash, tags
 * and outcome. Setting Status records the outcome and also recomputes HasError, while ErrorMessage
 * turns the stored status into readable text. The two read the same field, so they always agree
 * with the last status set.
 */
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models.Indexing;
using System.Collections.Concurrent;

namespace Hydrogen.Net.Core.Models
{
    public abstract class PipelineItem<TType, TDir> : IPipelineItem<TType, TDir>
    {
        private CreateContentStatus mCreateContentStatus;

        public TType FileInfo { get; set; }
        public TDir RootDirectory { get; set; }
        public bool IsDirectory { get; set; }
        public bool IsExcluded { get; set; }
        public string Hash { get; set; }
        /// <summary>
        /// A ConcurrentBag lets many workers add tags at once; it is not created here and starts
        /// null.
        /// </summary>
        public ConcurrentBag<System.Tuple<string, string>> Tags { get; set; }
        /// <summary>
        /// Only the Status setter changes this, so it cannot drift from the stored status.
        /// </summary>
        public bool HasError { get; private set; }

        public string ErrorMessage
        {
            get
            {
                // Any status without a case here, including success, reads as "No Error".
                switch(this.mCreateContentStatus)
                {
                    case CreateContentStatus.DirectoryAccessFailure:
                        return "Directory Access Failure";
                    case CreateContentStatus.Duplicate:
                        return "Duplicate";
                    case CreateContentStatus.GenericFailure:
                        return "Generic Failure";
                    case CreateContentStatus.LimitedByPlan:
                        return "Limited by Plan";
                    case CreateContentStatus.LockFailure:
                        return "Lock Failure";
                    case CreateContentStatus.Old:
                        return "Old";
                    case CreateContentStatus.UserExcluded:
                        return "User Excluded";
                    default:
                        return "No Error";
                }
            }
        }

        public CreateContentStatus Status
        {
            get { return this.mCreateContentStatus; }
            set
            {
                this.mCreateContentStatus = value;
                // Only access, generic, lock and plan-limit failures count as errors. Duplicate,
                // Old and UserExcluded still give a message but leave HasError false; for example,
                // Status = Duplicate gives ErrorMessage "Duplicate" with HasError false.
                if (value == CreateContentStatus.DirectoryAccessFailure ||
                    value == CreateContentStatus.GenericFailure ||
                    value == CreateContentStatus.LockFailure ||
                    value == CreateContentStatus.LimitedByPlan ||
                    value == CreateContentStatus.LockFailure)
                {
                    this.HasError = true;
                }
                else
                {
                    this.HasError = false;
                }
            }
        }
    }
}
