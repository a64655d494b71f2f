/*
 * Keeps the list of active and finished downloads that the UI binds to, exposed read-only through
 * Downloads while every change goes through the private collection. The AddDownload overloads
 * insert an item once per Avaid, UpdateProgress copies progress from events onto the matching
 * item, DownloadFinished marks it done, and ClearDownloads drops finished items. A
 * ReaderWriterLockSlim guards the private list: adds, removals and finishes take the write lock,
 * and progress updates take the read lock. Init must run before any other member, because the lock
 * and collections are null until it does, so the constructor calls it.
 */
using AVAIL.Infrastructure.Interfaces;
using static Hydrogen.Net.Core.Events.ContentEvents;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Avail.UI.ViewModels
{
    public class DownloadsViewModel : ViewModelBase
    {
        /// <summary>
        /// The only collection that is changed; Downloads wraps it for readers.
        /// </summary>
        private ObservableCollection<IDownloadProvider> _downloadsPrivate;
        private ReadOnlyObservableCollection<IDownloadProvider> _downloads;
        private ReaderWriterLockSlim _downloadLocker;

        public ReadOnlyObservableCollection<IDownloadProvider> Downloads => _downloads;

        public bool IsDownloading => Downloads.Count > 0;

        public DownloadsViewModel()
        {
            Init();
        }

        public void AddDownload(ContentViewModel contentVM, DownloadStartEventArgs args)
        {
            try
            {
                _downloadLocker.EnterWriteLock();
                // The passed view model is reused only when its Avaid matches the event's content;
                // a null or mismatched one is replaced by a view model built from args.Content.
                var contentVmToUse = contentVM?.Avaid == args.Content.Avaid ? contentVM : ContentViewModel.CreateContentViewModel(args.Content);
                var newDlItem = contentVmToUse;
                newDlItem.DownloadLocation = args.DownloadLocation;
                // An item whose Avaid is already listed is not added again, though the chosen item
                // still gets the new download location.
                if (newDlItem != null &&
                    _downloadsPrivate.FirstOrDefault(x => x.Avaid == args.Content.Avaid) == null)
                {
                    newDlItem.IsIndeterminate = true;
                    newDlItem.IsDownloading = true;
                    _downloadsPrivate.Add(newDlItem);
                }
            }
            finally
            {
                _downloadLocker.ExitWriteLock();
            }
        }

        /// <summary>
        /// Same steps as the ContentViewModel overload, but accepts any IDownloadProvider.
        /// </summary>
        public void AddDownload(IDownloadProvider downloadItem, DownloadStartEventArgs args)
        {
            try
            {
                _downloadLocker.EnterWriteLock();
                var currentDlItem = downloadItem?.Avaid == args.Content.Avaid ? downloadItem : ContentViewModel.CreateContentViewModel(args.Content); ;
                var newDlItem = currentDlItem;
                newDlItem.DownloadLocation = args.DownloadLocation;
                if (newDlItem != null &&
                    _downloadsPrivate.FirstOrDefault(x => x.Avaid == args.Content.Avaid) == null)
                {
                    newDlItem.IsIndeterminate = true;
                    newDlItem.IsDownloading = true;
                    _downloadsPrivate.Add(newDlItem);
                }
            }
            finally
            {
                _downloadLocker.ExitWriteLock();
            }
        }

        public void UpdateProgress(DownloadProgressChangeEventArgs e)
        {
            // Runs on a thread-pool task, so the caller returns at once and updates from several
            // events may finish in any order.
            Task.Run(() =>
            {
                try
                {
                    // The read lock lets progress updates run side by side while blocking adds,
                    // finishes, removals and clears.
                    _downloadLocker.EnterReadLock();
                    var currentDlItem = _downloadsPrivate.FirstOrDefault(x => x.Avaid == e.Content.Avaid);
                    if (currentDlItem != null)
                    {
                        currentDlItem.DownloadLocation = e.DownloadLocation;
                        // The cast truncates the percentage, so 42.9 becomes 42.
                        currentDlItem.CurrentProgress = (int)e.ProgressPercentage;

                        currentDlItem.Minimum = 0;
                        currentDlItem.Maximum = 100;

                        // A total of -1 marks an unknown size, so the bar switches to
                        // indeterminate; any known total switches it back.
                        currentDlItem.IsIndeterminate = e.TotalBytesToReceive == -1;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and not rethrown, since nothing awaits the task.
                    LOG.Error($"UpdateProgress Exception for Content ID {e.Content.Avaid}: {ex}");
                }
                finally
                {
                    _downloadLocker.ExitReadLock();
                }
            });
        }

        public void DownloadFinished(DownloadFinishedEventArgs e)
        {
            try
            {
                _downloadLocker.EnterWriteLock();
                // Finished downloads are matched by Id compared as a string with RequestId, not by
                // Avaid as in UpdateProgress.
                var currentDlItem = _downloadsPrivate.FirstOrDefault(x => x.Id.ToString() == e.RequestId);
                if (currentDlItem != null)
                {
                    // A cancelled download collapses its range to 0..0; a completed one shows 100
                    // within the 0..100 range that UpdateProgress sets.
                    if (e.Cancelled)
                    {
                        currentDlItem.CurrentProgress = 0;
                        currentDlItem.Maximum = 0;
                        currentDlItem.Minimum = 0;
                        currentDlItem.IsIndeterminate = false;
                    }
                    else
                    {
                        currentDlItem.CurrentProgress = 100;
                        currentDlItem.IsIndeterminate = false;
                    }
                    currentDlItem.DownloadLocation = e.DownloadLocation;
                    currentDlItem.IsDownloading = false;
                    // Cancelled and completed items are both flagged complete, so ClearDownloads
                    // removes either kind.
                    currentDlItem.IsDownloadComplete = true;
                }
            }
            finally
            {
                _downloadLocker.ExitWriteLock();
            }
        }

        /// <summary>
        /// Files downloaded in this session, each listed once.
        /// </summary>
        public ObservableCollection<string> Files { get; } = new ObservableCollection<string>();

        public void AddFile(string file)
        {
            // Contains scans the whole list, so each call is linear in the number of files.
            if (!Files.Contains(file))
            {
                Files.Add(file);
            }
        }

        public void RemoveDownload(IDownloadProvider download)
        {
            try
            {
                _downloadLocker.EnterWriteLock();
                _downloadsPrivate.Remove(download);
            }
            finally
            {
                _downloadLocker.ExitWriteLock();
            }
        }

        public void ClearDownloads()
        {
            try
            {
                _downloadLocker.EnterWriteLock();
                var count = _downloadsPrivate.Count() - 1;
                // Walking backward keeps RemoveAt from shifting indices not yet visited: with
                // three items, removing index 2 leaves 0 and 1 in place. On an empty list count is
                // -1 and the loop is skipped.
                for(int i = count; i >= 0; i-- )
                {
                    if(_downloadsPrivate[i].IsDownloadComplete)
                    {
                        _downloadsPrivate.RemoveAt(i);
                    }
                }
                // IsDownloading is computed from Downloads.Count, so bindings are told to re-read
                // it after the removals.
                NotifyPropertyChanged(nameof(IsDownloading));
            }
            finally
            {
                _downloadLocker.ExitWriteLock();
            }
        }

        private void Init()
        {
            _downloadLocker = new ReaderWriterLockSlim();
            _downloadsPrivate = new ObservableCollection<IDownloadProvider>();
            // The wrapper shares the private collection, so its changes appear through Downloads
            // while consumers cannot modify it.
            _downloads = new ReadOnlyObservableCollection<IDownloadProvider>(_downloadsPrivate);
        }
    }
}
