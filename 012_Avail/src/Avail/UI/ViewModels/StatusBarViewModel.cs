/*
 * Keeps the status bar's list of background job rows and updates it from incoming JobStatus
 * reports and from user commands. HandleJobs adds a new row for an unknown job id or merges the
 * report into the existing row, then recomputes the queued-or-running count and the sync flag.
 * Cancel and open-channel commands are passed on through static events. HandleJobs, the clear
 * command and the open-channel command change the list only while holding one write lock.
 * RemoveJob and IsJobComplete take no lock of their own.
 */
using Avail.UI.Commands;
using AVAIL.Infrastructure;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Hydrogen.Net.Core.Models;

namespace Avail.UI.ViewModels
{
    public class StatusBarViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so one subscriber receives requests from every StatusBarViewModel instance.
        /// </summary>
        public static event OnCancelJobHandler CancelJob;
        public static event OnOpenChannelHandler OpenChannel;

        #region Fields

        private string _currentMessage;
        private bool _currentIsLongRunning;
        private bool _isSyncing;
        private int _jobCount;

        private ObservableCollection<JobStatusViewModel> _activeJobStatusList;
        /// <summary>
        /// Guards _activeJobStatusList. ReaderWriterLockSlim is non-recursive by default, so code
        /// that already holds the write lock must not call OnClear, OnOpenChannel or HandleJobs
        /// again, or LockRecursionException is thrown.
        /// </summary>
        private ReaderWriterLockSlim _activeJobLocker;

        #endregion Fields

        #region Properties
        public ObservableCollection<JobStatusViewModel> Jobs => _activeJobStatusList;

        public string CurrentMessage
        {
            get => _currentMessage;
            set => Set(ref _currentMessage, value);
        }

        public int JobCount
        {
            get => _jobCount;
            set => Set(ref _jobCount, value);
        }

        /// <summary>
        /// Visible only when at least one row is done, cancelled or errored, which are the same
        /// three states that ClearCompletedJobs removes.
        /// </summary>
        public Visibility ClearListVisibilty
        {
            get
            {
                var result = _activeJobStatusList.Any(x =>
                    x.Status == IndexJobStatusEnum.DONE || x.Status == IndexJobStatusEnum.CANCELLED ||
                    x.Status == IndexJobStatusEnum.ERROR)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                return result;
            }
        }

        public bool CurrentIsLongRunning
        {
            get => _currentIsLongRunning;
            set => Set(ref _currentIsLongRunning, value);
        }

        public bool IsSyncing
        {
            get => _isSyncing;
            set => Set(ref _isSyncing, value);
        }
        #endregion Properties
        #region Commands

        /// <summary>
        /// HandleJobs copies this command and OpenChannelCommand onto each new row, so row buttons
        /// call back into this view model with the row's job id.
        /// </summary>
        public ICommand CancelCommand => new RelayCommand<Guid>(OnCancel);

        public ICommand OpenChannelCommand => new RelayCommand<Guid>(OnOpenChannel);

        public ICommand ClearCommand => new RelayCommand(OnClear);

        #endregion Commands
        public StatusBarViewModel()
        {
            Init();
        }

        private void Init()
        {
            _activeJobLocker = new ReaderWriterLockSlim();
            _activeJobStatusList = new ObservableCollection<JobStatusViewModel>();
        }

        #region Command Methods

        private void OnCancel(Guid jobId)
        {
            var args = new CancelJobEventArgs(jobId);
            CancelJob?.Invoke(this, args);
        }

        private void OnOpenChannel(Guid jobId)
        {
            // The lookup and the event run outside the lock. Only the removal of the row is
            // locked.
            var job = _activeJobStatusList.FirstOrDefault(j => j.Id == jobId);
            if (job != null)
            {
                var args = new OpenChannelEventArgs(job.ChannelId);
                OpenChannel?.Invoke(this, args);

                try
                {
                    _activeJobLocker.EnterWriteLock();
                    RemoveJob(jobId);
                }
                finally
                {
                    _activeJobLocker.ExitWriteLock();
                }
            }
        }

        private void OnClear()
        {
            try
            {
                _activeJobLocker.EnterWriteLock();
                ClearCompletedJobs();
            }
            finally
            {
                _activeJobLocker.ExitWriteLock();
            }
        }
        #endregion Command Methods
        #region Methods

        public void HandleJobs(JobStatus job)
        {
            try
            {
                _activeJobLocker.EnterWriteLock();

                var j = _activeJobStatusList.FirstOrDefault(x => x.Id == job.JobStatusId);
                if (j != null)
                {
                    // A cancelled or done report is passed to RemoveJobItemFromList. Any other
                    // report is passed to AddJobItemToList, but only if its JobItemId is not
                    // already in the row's JobItemsList, so a repeated report adds nothing.
                    if (job.JobStatusEnum == IndexJobStatusEnum.CANCELLED || job.JobStatusEnum == IndexJobStatusEnum.DONE)
                    {
                        j.RemoveJobItemFromList(job);
                    }
                    else
                    {

                        if (!j.JobItemsList.Contains(job.JobItemId))
                        {
                            j.AddJobItemToList(job);
                        }
                    }

                    // Upload reports change only the item list and never the row's progress,
                    // message or status. Once a row is ERROR, later reports no longer overwrite
                    // it, so the error stays until the row is cleared.
                    if (!job.IsUploadJob)
                    {
                        if (j.Status != IndexJobStatusEnum.ERROR)
                        {
                            j.PercentComplete = job.PercentageComplete;
                            j.StatusMessage = job.StatusMessage;
                            j.Status = job.JobStatusEnum;
                        }
                    }

                    // Checks the row status just written. For example, a DONE report on a
                    // non-upload row sets Status to DONE here, which then disables cancelling and
                    // stops the indeterminate progress display.
                    if (IsJobComplete(job.JobStatusId))
                    {
                        j.CanCancel = false;
                        j.IsIndeterminate = false;
                    }

                    IsSyncing = _activeJobStatusList.Any(x => x.Status == IndexJobStatusEnum.IN_QUEUE ||
                                                              x.Status == IndexJobStatusEnum.RUNNING);
                }
                else
                {
                    // The first report for an id creates the row, and only jobs whose JobType is
                    // "Index Content" can be cancelled. IsSyncing is set without checking the new
                    // row's status.
                    var startJob = new JobStatusViewModel(job)
                    {
                        CancelCommand = CancelCommand,
                        OpenChannelCommand = OpenChannelCommand,
                        CanCancel = job.JobType == "Index Content"
                    };

                    _activeJobStatusList.Add(startJob);

                    IsSyncing = true;
                }

                // Rows in RUNNING, IN_QUEUE and DONE give a JobCount of 2.
                JobCount = _activeJobStatusList.Count(x => x.Status == IndexJobStatusEnum.IN_QUEUE ||
                                                           x.Status == IndexJobStatusEnum.RUNNING);
            }
            finally
            {
                // NotifyChanges runs before the lock is released, including when the update
                // throws.
                NotifyChanges();

                _activeJobLocker.ExitWriteLock();
            }

        }

        /// <summary>
        /// An id with no row counts as complete. ERROR does not count as complete here, although
        /// ClearCompletedJobs and ClearListVisibilty treat it as finished.
        /// </summary>
        public bool IsJobComplete(Guid jobStatusId)
        {
            var job = _activeJobStatusList.FirstOrDefault(j => j.Id == jobStatusId);
            return job == null || (job.Status == IndexJobStatusEnum.CANCELLED ||
                                   job.Status == IndexJobStatusEnum.DONE);
        }

        private void ClearCompletedJobs()
        {
            // ToList takes a snapshot first, because removing from an ObservableCollection while
            // enumerating a lazy Where over it throws InvalidOperationException.
            var list = _activeJobStatusList.Where(
                j => j.Status == IndexJobStatusEnum.DONE ||
                     j.Status == IndexJobStatusEnum.CANCELLED ||
                     j.Status == IndexJobStatusEnum.ERROR).ToList();

            foreach (var j in list)
            {
                _activeJobStatusList.Remove(j);
            }

            JobCount = _activeJobStatusList.Count(x => x.Status == IndexJobStatusEnum.IN_QUEUE ||
                                                       x.Status == IndexJobStatusEnum.RUNNING);
        }

        /// <summary>
        /// An unknown id removes nothing, but JobCount is still recalculated. OnOpenChannel calls
        /// this while holding the write lock.
        /// </summary>
        public void RemoveJob(Guid jobStatusId)
        {
            var job = _activeJobStatusList.FirstOrDefault(j => j.Id == jobStatusId);
            if (job != null)
            {
                _activeJobStatusList.Remove(job);
            }

            JobCount = _activeJobStatusList.Count(j => j.Status == IndexJobStatusEnum.IN_QUEUE ||
                                                       j.Status == IndexJobStatusEnum.RUNNING);
        }

        #endregion Methods

        public delegate void OnCancelJobHandler(object sender, CancelJobEventArgs args);
        public delegate void OnOpenChannelHandler(object sender, OpenChannelEventArgs args);

        public class CancelJobEventArgs
        {
            public CancelJobEventArgs(Guid jobId)
            {
                JobId = jobId;
            }

            public Guid JobId { get; set; }
        }
        public class OpenChannelEventArgs
        {
            public OpenChannelEventArgs(Guid channelId)
            {
                ChannelId = channelId;
            }

            public Guid ChannelId { get; set; }
        }
    }
}
