/*
 * Keeps the filter parameters and flags offered to the user, the same parameters grouped by key, a
 * lookup from each (Key, Value) pair to its parameter, and the current tag mask. SetParameters
 * merges incoming parameters and flags into the existing lists, rebuilds the lookup and the
 * groups, and subscribes to each item's PropertyChanged so that any change raises a notification
 * for IsItemSelected. PopulateFilters marks unselected parameters that match every result as
 * auto-selected and can replace TagMask with the page's tag values. ClearSelected resets selection
 * state, and Clear empties all of it. The constructor's Initialize call makes the lists and
 * TagMask non-null before any other member runs.
 */
namespace Avail.UI.ViewModels
{
    using AVAIL.Infrastructure.Collections;
    using AVAIL.Infrastructure.Interfaces;
    using Avail.UI.Models;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// View model for filters
    /// </summary>
    public class FiltersViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so Parameters may not hold two entries with
        /// the same Key and Value when SetParameters runs.
        /// </summary>
        private readonly Dictionary<KeyValuePair<string, string>, ParameterViewModel> _parameterMapping = new Dictionary<KeyValuePair<string, string>, ParameterViewModel>();
        /// <summary>
        /// Rebuilt from scratch on every SetParameters call.
        /// </summary>
        private readonly RangeObservableCollection<FiltersGroupViewModel> _groupedParameters = new RangeObservableCollection<FiltersGroupViewModel>();

        #endregion

        #region Properties

        public RangeObservableCollection<FiltersGroupViewModel> GroupedParameters
        {
            get
            {
                return _groupedParameters;
            }
        }

        private bool _state;

        /// <summary>
        /// Gets or sets state of struct flags 
        /// </summary>
        public bool State
        {
            get
            {
                return _state;
            }
            set
            {
                Set(ref _state, value, nameof(State));
            }
        }

        private bool _flagVisibility;

        public bool FlagVisibility
        {
            get
            {
                return _flagVisibility;
            }
            set
            {
                Set(ref _flagVisibility, value, nameof(FlagVisibility));
            }
        }

        private ICollection<IParameter> _tagMask;

        public ICollection<IParameter> TagMask
        {
            get
            {
                return _tagMask;
            }
            set
            {
                Set(ref _tagMask, value, nameof(TagMask));
            }
        }

        private List<ParameterViewModel> _parameters = new List<ParameterViewModel>();
        public List<ParameterViewModel> Parameters
        {
            get
            {
                return _parameters;
            }
            set
            {
                Set(ref _parameters, value, nameof(Parameters));
            }
        }

        /// <summary>
        /// Lazily filtered, so each access enumerates Parameters again and reflects the current
        /// IsSelected values.
        /// </summary>
        public IEnumerable<ParameterViewModel> SelectedParameters
        {
            get
            {
                return Parameters.Where(x => x.IsSelected);
            }
        }

        private RangeObservableCollection<ParameterViewModel> _flags = new RangeObservableCollection<ParameterViewModel>();
        public RangeObservableCollection<ParameterViewModel> Flags
        {
            get
            {
                return _flags;
            }
        }

        /// <summary>
        /// Materialised into a new list on every access, so callers get a snapshot.
        /// </summary>
        public IList<ParameterViewModel> SelectedFlags
        {
            get
            {
                return Flags.Where(x => x.IsSelected).ToList();
            }
        }

        private bool _isFilterBusy;
        public bool IsFilterBusy
        {
            get { return _isFilterBusy; }
            set
            {
                Set(ref _isFilterBusy, value, nameof(IsFilterBusy));
            }
        }

        public bool IsItemSelected
        {
            get
            {
                return (SelectedParameters != null && SelectedParameters.Any()) || (SelectedFlags != null && SelectedFlags.Any());
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FiltersViewModel"/> class.
        /// </summary>
        public FiltersViewModel()
        {
            Initialize();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Merges rather than replaces, so parameter instances present both before and after the
        /// call are kept along with their selection state.
        /// </summary>
        public void SetParameters(ICollection<ParameterViewModel> parameters, ICollection<ParameterViewModel> flagConfigurations)
        {
            // Cleared here because the loop below re-adds an entry for every parameter after the
            // merge.
            _parameterMapping.Clear();
            if (_parameters != null && _parameters.Count > 0)
            {
                // The symmetric difference holds items in exactly one of the two sets, as judged
                // by ParameterViewModelSortComparer. Example: current {A, B} and incoming {B, C}
                // give {A, C}, so A is removed and C is added, leaving {B, C} with the existing B.
                // The Contains check uses the list's own equality, not the comparer.
                var parametersToRemove = new HashSet<ParameterViewModel>(_parameters, new ParameterViewModelSortComparer());
                var incomingParameters = new HashSet<ParameterViewModel>(parameters, new ParameterViewModelSortComparer());

                // symmetric except will only add what is in the _parameters 
                // and not the parameters and viceversa removing duplicates between the two hashsets
                parametersToRemove.SymmetricExceptWith(incomingParameters);
                foreach (var param in parametersToRemove)
                {
                    if (!_parameters.Contains(param))
                        _parameters.Add(param);
                    else
                        _parameters.Remove(param);
                }
            }
            else
            {
                // Reached only when the list is empty, or when the Parameters setter has assigned
                // null.
                if (_parameters == null)
                    _parameters = new List<ParameterViewModel>();

                _parameters.AddRange(parameters);
            }
            foreach (var parameterViewModel in Parameters)
            {
                // Unsubscribing first keeps repeated SetParameters calls from attaching the
                // handler more than once to an item that was kept.
                parameterViewModel.PropertyChanged -= FiltersViewModel_PropertyChanged;

                parameterViewModel.PropertyChanged += FiltersViewModel_PropertyChanged;
                _parameterMapping.Add(new KeyValuePair<string, string>(parameterViewModel.Key, parameterViewModel.Value), parameterViewModel);
            }

            _groupedParameters.ClearAll();
            // GroupBy keeps keys in the order they first appear, and each group has at least one
            // member, so FirstOrDefault here never yields null. The group's SortOrder comes from
            // that first member.
            var groups = _parameters.GroupBy(x => x.Key);
            foreach (var item in groups)
            {
                var firstKey = item.FirstOrDefault();
                var groupedParams = new FiltersGroupViewModel(item.Key, firstKey.SortOrder);
                groupedParams.AddParameters(item);

                _groupedParameters.Add(groupedParams);
            }

            // Flags are merged the same way as parameters, but they are not added to the (Key,
            // Value) lookup or to the groups.
            if (_flags != null && _flags.Count > 0)
            {
                var parametersToRemove = new HashSet<ParameterViewModel>(_flags, new ParameterViewModelSortComparer());
                var incomingParameters = new HashSet<ParameterViewModel>(flagConfigurations, new ParameterViewModelSortComparer());

                parametersToRemove.SymmetricExceptWith(incomingParameters);
                foreach (var param in parametersToRemove)
                {
                    if (!_flags.Contains(param))
                        _flags.Add(param);
                    else
                        _flags.Remove(param);
                }
            }
            else
            {
                if (_flags == null)
                    _flags = new RangeObservableCollection<ParameterViewModel>();

                _flags.AddRange(flagConfigurations);
            }

            foreach (var flag in _flags)
            {
                flag.PropertyChanged -= FiltersViewModel_PropertyChanged;
                flag.PropertyChanged += FiltersViewModel_PropertyChanged;
            }

            // Raised explicitly because the _flags field may have been replaced by a new
            // collection above.
            NotifyPropertyChanged(nameof(Flags));
        }

        public void Clear()
        {
            foreach (var param in _parameters)
            {
                param.PropertyChanged -= FiltersViewModel_PropertyChanged;
            }
            _groupedParameters.Clear();
            _parameters.Clear();
            // TagMask must be non-null here. After PopulateFilters it refers to the page's own
            // TagValues collection, so this clears that collection.
            TagMask.Clear();
            _flags.Clear();
            _parameterMapping.Clear();
            NotifyPropertyChanged(nameof(TagMask));
        }

        /// <summary>
        /// Restores each item's Count from OriginalCount. It also swaps in a new empty TagMask
        /// instead of clearing the existing one, so a collection taken from page data is left
        /// intact.
        /// </summary>
        public void ClearSelected()
        {
            foreach (var param in _parameters)
            {
                param.IsSelected = false;
                param.IsAutoSelected = false;
                param.Count = param.OriginalCount;
            }

            foreach (var flag in _flags)
            {
                flag.IsSelected = false;
                flag.IsAutoSelected = false;
                flag.Count = flag.OriginalCount;
            }

            TagMask = new List<IParameter>();
            NotifyPropertyChanged(nameof(TagMask));
        }

        /// <summary>
        /// Only parameters are matched, by comparing Parameter with ==. Flags are left untouched,
        /// and so are IsAutoSelected and Count.
        /// </summary>
        public void ClearSelected(ParameterViewModel pm)
        {
            foreach (var param in _parameters)
            {
                if (param.Parameter == pm.Parameter)
                {
                    param.IsSelected = false;
                }
            }
        }

        public void AddValue(ParameterViewModel parameterToAdd)
        {
            // Mutates whatever collection TagMask currently refers to, including one assigned from
            // page data.
            TagMask.Add(parameterToAdd.Parameter);
            NotifyChanges();
        }

        public void PopulateFilters(PageInformation pageData, bool setTagMask = true)
        {
            // When TagValues is null, the method returns without touching auto-selection or
            // TagMask.
            if (pageData.TagValues == null)
            {
                return;
            }

            // Existing auto-selection marks are cleared first, so marks from a previous page do
            // not linger.
            foreach (var parameterViewModel in _parameters)
            {
                parameterViewModel.IsAutoSelected = false;
            }

            if (SelectedParameters.Any())
            {
                // A tag counts only when its ContentCount equals ResultSize, meaning every result
                // carries it. With ResultSize 40, a tag at 40 whose (Key, Value) matches an
                // unselected parameter becomes auto-selected, while a tag at 39 or a pair missing
                // from the lookup is ignored.
                foreach (var parameter in pageData.TagValues.Where(x => x.ContentCount == pageData.ResultSize))
                {
                    ParameterViewModel param;
                    if (_parameterMapping.TryGetValue(new KeyValuePair<string, string>(parameter.Key, parameter.Value), out param) && !param.IsSelected)
                    {
                        param.IsAutoSelected = true;
                    }
                }
            }

            if (setTagMask)
            {
                // Assigns the reference itself, not a copy.
                TagMask = pageData.TagValues;
            }

            NotifyChanges();
        }

        /// <summary>
        /// Raised for any property change on any subscribed parameter or flag, not only IsSelected.
        /// </summary>
        private void FiltersViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(IsItemSelected));
        }

        private void Initialize()
        {
            State = true;
            // The backing fields are assigned directly, so no TagMask or Parameters change
            // notification is raised during construction.
            _tagMask = new List<IParameter>();
            _flags = new RangeObservableCollection<ParameterViewModel>();
            _parameters = new List<ParameterViewModel>();
        }
        #endregion
    }
}
