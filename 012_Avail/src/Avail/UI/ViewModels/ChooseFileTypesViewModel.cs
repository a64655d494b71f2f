/*
 * Collects file-type entries, sums their Count values two ways and reports whether the selected
 * sum exceeds a threshold. The sum over all entries is taken once, at construction. The sum over
 * selected entries is taken at construction and again whenever an entry raises OnFileTypeSelected,
 * which happens on every assignment to its IsFileTypeSelected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Avail.UI.ViewModels
{
    public class ChooseFileTypesViewModel : ViewModelBase
    {
        private readonly int _contentThreshold;
        private ObservableCollection<FileTypeViewModel> _fileTypesAvailable = new ObservableCollection<FileTypeViewModel>();
        private int _foundContentCount;
        private int _totalItemsCount;

        /// <summary>
        /// fileTypes must not be null, since the foreach in InitFileTypesAvailable would throw; an
        /// empty list gives both counts 0.
        /// </summary>
        public ChooseFileTypesViewModel(IList<FileTypeViewModel> fileTypes, int contentThreshold)
        {
            InitFileTypesAvailable(fileTypes);
            InitFoundContentCount();
            GetTotalItemsCount();
            _contentThreshold = contentThreshold;
        }

        public ObservableCollection<FileTypeViewModel> FileTypesAvailable
        {
            get
            {
                return _fileTypesAvailable;
            }
            set
            {
                Set(ref _fileTypesAvailable, value, nameof(FileTypesAvailable));
            }
        }

        public int FoundContentCount
        {
            get
            {
                return _foundContentCount;
            }
            set
            {
                Set(ref _foundContentCount, value, nameof(FoundContentCount));
            }
        }

        public int TotalItemsCount
        {
            get
            {
                return _totalItemsCount;
            }
            set
            {
                Set(ref _totalItemsCount, value, nameof(TotalItemsCount));
                // IsLimitExceeded has no setter of its own and is derived from TotalItemsCount, so
                // its change notification is raised here.
                NotifyPropertyChanged(nameof(IsLimitExceeded));
            }
        }

        /// <summary>
        /// Strictly greater: with a threshold of 100, selected counts 60 and 50 give 110 and true,
        /// while a total of exactly 100 gives false.
        /// </summary>
        public bool IsLimitExceeded => TotalItemsCount > _contentThreshold;

        public int ContentThreshold => _contentThreshold;

        private void InitFileTypesAvailable(IList<FileTypeViewModel> fileTypes)
        {
            foreach (FileTypeViewModel item in fileTypes)
            {
                AddFileType(item);
            }
        }

        private void AddFileType(FileTypeViewModel fileTypeViewModel)
        {
            FileTypesAvailable.Add(fileTypeViewModel);
            // This subscription is what keeps TotalItemsCount current when the user toggles an
            // entry after construction.
            fileTypeViewModel.OnFileTypeSelected += OnFileTypeSelected;
        }

        private void OnFileTypeSelected(object sender, EventArgs e)
        {
            GetTotalItemsCount();
        }

        /// <summary>
        /// Computed only once, so later changes to an entry's Count or to the list are not
        /// reflected here.
        /// </summary>
        private void InitFoundContentCount()
        {
            FoundContentCount = FileTypesAvailable
                .Sum(item => item.Count);
        }

        /// <summary>
        /// Only selected entries count: counts 3 (selected), 5 (unselected) and 7 (selected) give
        /// 10.
        /// </summary>
        private void GetTotalItemsCount()
        {
            TotalItemsCount = FileTypesAvailable.Where(item => item.IsFileTypeSelected).Sum(item => item.Count);
        }
    }
}
