/*
 * Holds one file type's name, its item count and a selection flag that starts as true. Each
 * assignment to the flag raises OnFileTypeSelected, which ChooseFileTypesViewModel handles by
 * recomputing its selected total.
 */
using System;

namespace Avail.UI.ViewModels
{
    public class FileTypeViewModel : ViewModelBase
    {
        /// <summary>
        /// Starting as true means every file type counts toward the selected total until the user
        /// deselects it.
        /// </summary>
        private bool _isFileTypeSelected = true;
        private string _fileTypeName = string.Empty;
        private int _count;

        public FileTypeViewModel()
        {

        }

        public event EventHandler OnFileTypeSelected;

        public bool IsFileTypeSelected
        {
            get
            {
                return _isFileTypeSelected;
            }
            set
            {
                Set(ref _isFileTypeSelected, value, "IsFileTypeSelected");
                // Raised after Set even when the value did not change, and only if there are
                // subscribers.
                OnFileTypeSelected?.Invoke(this, EventArgs.Empty);
            }
        }

        public string FileTypeName
        {
            get
            {
                return _fileTypeName;
            }
            set
            {
                Set(ref _fileTypeName, value, "FileTypeName");
            }
        }

        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                Set(ref _count, value, "Count");
            }
        }
    }
}
