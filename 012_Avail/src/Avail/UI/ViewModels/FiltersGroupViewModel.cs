/*
 * Groups filter parameters under one Key with an optional SortOrder, for display. FiltersViewModel
 * creates one instance per distinct parameter key, passing the first member's SortOrder, and fills
 * it through AddParameters.
 */
using AVAIL.Infrastructure.Collections;

namespace Avail.UI.ViewModels
{
    using System.Collections.Generic;
    public class FiltersGroupViewModel : ViewModelBase
    {
        private int? _sortOrder;

        public int? SortOrder
        {
            get
            {
                return _sortOrder;
            }
            set
            {
                Set(ref _sortOrder, value, nameof(SortOrder));
            }
        }

        private string _key;
        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                Set(ref _key, value, nameof(Key));
            }
        }

        readonly RangeObservableCollection<ParameterViewModel> _parameters = new RangeObservableCollection<ParameterViewModel>();

        public RangeObservableCollection<ParameterViewModel> Parameters
        {
            get
            {
                return _parameters;
            }
        }

        public FiltersGroupViewModel()
        {

        }

        /// <summary>
        /// Chains to the parameterless constructor, so the field initializer has already run before
        /// Key and SortOrder are assigned.
        /// </summary>
        public FiltersGroupViewModel(string key, int? sortOrder) : this()
        {
            Key = key;
            SortOrder = sortOrder;
            _parameters = new RangeObservableCollection<ParameterViewModel>();
        }

        /// <summary>
        /// Appends in one AddRange call without checking for duplicates, so calling it twice with
        /// the same items lists them twice.
        /// </summary>
        public void AddParameters(IEnumerable<ParameterViewModel> parameters)
        {
            _parameters.AddRange(parameters);
        }
    }
}
