using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// View model to represent an edit tag item
    /// </summary>
    public class EditTagItemViewModel : ViewModelBase
    {
        private Parameter _originalParameter;
        private Parameter _newParameter;
        private bool _isNew;
        private bool _isRemoved;
        private IParameterDefinition _selectedKey;

        /// <summary>
        /// Constructor
        /// </summary>
        public EditTagItemViewModel()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parameter">give parameter object</param>
        public EditTagItemViewModel(Parameter parameter) : this()
        {
            OriginalParameter = parameter;
        }

        /// <summary>
        /// Gets or sets the selected key
        /// </summary>
        public IParameterDefinition SelectedKey
        {
            get => _selectedKey;
            set => Set(ref _selectedKey, value, "SelectedKey");
        }

        /// <summary>
        /// Gets or sets the original parameter
        /// </summary>
        public Parameter OriginalParameter
        {
            get => _originalParameter;
            set => Set(ref _originalParameter, value, "OriginalParameter");
        }

        /// <summary>
        /// Gets or sets the new parameter
        /// </summary>
        public Parameter NewParameter
        {
            get => _newParameter;
            set => Set(ref _newParameter, value, "NewParameter");
        }

        /// <summary>
        /// Gets if the parameter was updated
        /// </summary>
        public bool IsUpdated
        {
            // Throws until both OriginalParameter and NewParameter are set. Key and Value are
            // compared with the != operator, so it depends on how those types define it.
            get => _originalParameter.Key != _newParameter.Key || _originalParameter.Value != _newParameter.Value;
        }

        /// <summary>
        /// Gets or sets whether or not this parameter is new
        /// </summary>
        public bool IsNew
        {
            get => _isNew;
            set => Set(ref _isNew, value, "IsNew");
        }

        /// <summary>
        /// Gets or sets whether this parameter was removed
        /// </summary>
        public bool IsRemoved
        {
            get => _isRemoved;
            set => Set(ref _isRemoved, value, "IsRemoved");
        }
    }
}
