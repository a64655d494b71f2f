/*
 * Tracks the progress of one job for display. The JobStatus constructor records the total item
 * count and starts an empty set of pending item ids. AddJobItemToList registers pending items.
 * RemoveJobItemFromList marks one item as finished, counts errors and calls UpdatePercentComplete,
 * which sets the percentage, the status and, when the job ends with failures, a summary message.
 * Upload jobs measure progress by finished calls; other jobs measure it by the ids left in the
 * set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;
using AVAIL.Infrastructure;
using Avail.UI.Converters;
using JetBrains.Annotations;
using System.Linq;

namespace Avail.UI.ViewModels
{
    public class JobStatusViewModel : ViewModelBase
    {
        private Guid _id;
        private IndexJobStatusEnum _status;
        private string _statusMessage;
        private int _errorCount = 0;
        private int _percentComplete;
        private int _totalToComplete;
        private bool _isIndeterminate;
        private bool _canCancel;
        private bool _isUploadJob;
        private DateTime _dateCreated;
        private string _channelName;
        private string _jobType;
        private Guid _channelId;
        private ICommand _cancelCommand;
        private ICommand _openChannelCommand;
        private int _currentCount;


        public JobStatusViewModel()
        {

        }

        /// <summary>
        /// Sets only id, status, message and percentage; the total count stays 0 and JobItemsList
        /// stays null.
        /// </summary>
        public JobStatusViewModel(IIndexJobStatus jobStatus) : this()
        {
            Id = jobStatus.JobID;
            Status = jobStatus.JobStatus;
            StatusMessage = jobStatus.StatusMessage;
            PercentComplete = jobStatus.PercentComplete;
        }
        
        public JobStatusViewModel(JobStatus job) : this()
        {
            Id = job.JobStatusId;
            StatusMessage = job.StatusMessage;
            Status = job.JobStatusEnum;
            PercentComplete = 0;
            // A job with no items has no count to measure against, so it is shown as
            // indeterminate.
            IsIndeterminate = job.TotalJobs == 0;
            JobType = job.JobType;
            ChannelName = job.ChannelName;
            DateCreated = job.DateCreated;
            ChannelId = job.ChannelId;
            IsUploadJob = job.IsUploadJob;

            // The total is written to the field only; nothing raises a notification for it or
            // changes it later.
            _totalToComplete = job.TotalJobs;

            JobItemsList = new HashSet<Guid>();
        }


        public HashSet<Guid> JobItemsList { get; set; }

        public bool IsUploadJob
        {
            get { return _isUploadJob; }
            set { Set(ref _isUploadJob, value, "IsUploadJob"); }
        }
        public Guid Id
        {
            get { return _id; }
            set { Set(ref _id, value, "Id"); }
        }

        public string JobType
        {
            get { return _jobType; }
            set { Set (ref _jobType, value, "JobType"); }
        }

        public string ChannelName
        {
            get { return _channelName; }
            set { Set(ref _channelName, value, "ChannelName"); }
        }

        public DateTime DateCreated
        {
            get { return _dateCreated; }
            set { Set(ref _dateCreated, value, "DateCreated"); }
        }

        public IndexJobStatusEnum Status
        {
            get { return _status; }
            set { Set(ref _status, value, "Status"); }
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set { Set(ref _statusMessage, value, "StatusMessage"); }
        }

        public int PercentComplete
        {
            get { return _percentComplete; }
            set { Set(ref _percentComplete, value, "PercentComplete"); }
        }

        public int CurrentCount
        {
            get { return _currentCount; }
            set { Set(ref _currentCount, value, "CurrentCount"); }
        }
        
        public bool IsIndeterminate
        {
            get { return _isIndeterminate; }
            set { Set(ref _isIndeterminate, value, "IsIndeterminate"); }
        }

        public bool CanCancel
        {
            get { return _canCancel; }
            set { Set(ref _canCancel, value, "CanCancel"); }
        }

        [CanBeNull]
        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
            set {Set(ref _cancelCommand, value   , "CancelCommand");}
        }
        [CanBeNull]
        public ICommand OpenChannelCommand
        {
            get {return _openChannelCommand;}
            set { Set(ref _openChannelCommand, value   , "OpenChannelCommand"); }       
        }

        public Guid ChannelId
        {
            get { return _channelId; }
            set {Set(ref _channelId, value, "ChannelId");}
        }

        public void AddJobItemToList(JobStatus job)
        {
            if (JobItemsList == null )
            {
                JobItemsList = new HashSet<Guid>();
            }
    
            JobItemsList.Add(job.JobItemId);
        }

        /// <summary>
        /// The finished count rises on every call, even for an id that is not in the set. An upload
        /// job therefore advances on a repeated call, while another job's percentage does not
        /// change because removing an absent id does nothing.
        /// </summary>
        public void RemoveJobItemFromList(JobStatus job)
        {
            if (job.JobStatusEnum == IndexJobStatusEnum.Error)
            {
                _errorCount++;
            }

            if (JobItemsList != null)
            {
                JobItemsList.Remove(job.JobItemId);
            }

            _currentCount++;
            UpdatePercentComplete();
        }

        /// <summary>
        /// Worked example for a non-upload job with a total of 8 and 3 ids left: 5 finished, 500/8
        /// = 62.5, plus 0.5 gives 63. For an upload job with 1 of 3 finished, 33.3 plus 0.5 gives
        /// 33.
        /// </summary>
        public void UpdatePercentComplete()
        {
            var curCount = 0;

            // Created when missing so the Count and Any calls below work for instances built from
            // IIndexJobStatus.
            if (JobItemsList == null)
            {
                JobItemsList = new HashSet<Guid>();
            }

            if (IsUploadJob)
            {
                curCount = _currentCount;
            }
            else
            {
                curCount = _totalToComplete - JobItemsList.Count();
            }

            PercentComplete =  (int)(0.5f + ((100f * curCount) / _totalToComplete));
            

            // The status switches to InProcess only once the percentage is above 1.
            if(PercentComplete > 1)
            {
                Status = IndexJobStatusEnum.InProcess;
            }
            
            // Upload jobs finish when the finished count reaches the total; other jobs finish when
            // no ids remain. Any recorded error then turns the final status to Error with a
            // message such as "2 of 8 items failed".
            if ((IsUploadJob && _currentCount >= _totalToComplete) ||    // IsUploadingJob Check 
                (!IsUploadJob && !JobItemsList.Any()))                              // IndexJob Check 
            {
                PercentComplete = 100;

                if (_errorCount > 0)
                {
                    Status = IndexJobStatusEnum.Error;
                    StatusMessage = $"{_errorCount} of {_totalToComplete} items failed";
                }
                else
                {
                    Status = IndexJobStatusEnum.Complete;
                }
            }
        }
    }
}
