using AVAIL.Infrastructure;
using Hydrogen.Net.Core;
using Hydrogen.Net.Core.Models;
using System.Linq;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Contnet filter group view model
    /// </summary>
    /// <seealso cref="Avail.UI.ViewModels.ViewModelBase" />
    public class ContentFilterGroupViewModel : ViewModelBase
    {
        #region Private Fields
        private AsyncObservableCollection<ContentFilterViewModel> _filters;
        private FilterAssociation _previousGroupAssociation;
        private FilterType _type;
        private bool _isAndGrouped;
        private bool _isOrGrouped;

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the filters.
        /// </summary>
        /// <value>
        /// The filters.
        /// </value>
        public AsyncObservableCollection<ContentFilterViewModel> Filters
        {
            get => _filters;
            set => Set(ref _filters, value);
        }

        /// <summary>
        /// Gets or sets the type of the previous group association.
        /// </summary>
        /// <value>
        /// The type of the previous group association.
        /// </value>
        public FilterAssociation PreviousGroupAssociation
        {
            get => _previousGroupAssociation;
            set
            {
                _previousGroupAssociation = value;

                // The flags mirror the association: AND sets only IsAndGrouped, OR sets only
                // IsOrGrouped, and anything else clears both, so at most one is ever true.
                if (_previousGroupAssociation == FilterAssociation.AND)
                {
                    IsAndGrouped = true;
                    IsOrGrouped = false;
                }
                else if (_previousGroupAssociation == FilterAssociation.OR)
                {
                    IsAndGrouped = false;
                    IsOrGrouped = true;
                }
                else
                {
                    IsAndGrouped = false;
                    IsOrGrouped = false;
                }

                // The two flag setters raise no notification, so both are raised here after both
                // flags are updated.
                NotifyPropertyChanged(nameof(IsAndGrouped));
                NotifyPropertyChanged(nameof(IsOrGrouped));
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is and grouped.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is and grouped; otherwise, <c>false</c>.
        /// </value>
        public bool IsAndGrouped
        {
            get => _isAndGrouped;
            // A plain setter: setting it directly neither notifies nor changes
            // PreviousGroupAssociation.
            set => _isAndGrouped = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is or grouped.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is or grouped; otherwise, <c>false</c>.
        /// </value>
        public bool IsOrGrouped
        {
            get => _isOrGrouped;
            set => _isOrGrouped = value;
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public FilterType Type
        {
            get => _type;
            set => _type = value;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentFilterGroupViewModel"/> class.
        /// </summary>
        public ContentFilterGroupViewModel()
        {
            Filters = new AsyncObservableCollection<ContentFilterViewModel>();
            // Starting from None leaves both grouping flags false.
            PreviousGroupAssociation = FilterAssociation.None;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentFilterGroupViewModel"/> class.
        /// </summary>
        /// <param name="association">The association.</param>
        /// <param name="type">The type.</param>
        public ContentFilterGroupViewModel(FilterAssociation association, FilterType type) : this()
        {
            PreviousGroupAssociation = association;
            Type = type;
            // Type is set before this call because AddFilter gives the group's Type to the new
            // filter. The first filter gets None because nothing precedes it.
            AddFilter(FilterAssociation.None);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentFilterGroupViewModel"/> class.
        /// </summary>
        /// <param name="other">The other.</param>
        public ContentFilterGroupViewModel(ContentFilterGroup other) : this()
        {
            // The parameterless constructor adds no filter, so the group holds exactly the copied
            // filters, in their original order.
            foreach (var filter in other.Filters)
                Filters.Add(new ContentFilterViewModel(filter));

            PreviousGroupAssociation = other.PreviousGroupAssociation;
            Type = other.Type;
        } 

        #endregion
        #region Public Methods

        /// <summary>
        /// Adds the filter.
        /// </summary>
        /// <param name="association">The association.</param>
        public void AddFilter(FilterAssociation association)
        {
            // A new filter inherits the Function of the last filter, or None when the group is
            // empty.
            var func = Filters.Any() ? Filters.Last().Function : FilterFunction.None;
            Filters.Add(new ContentFilterViewModel(Type, association, func));
        }

        /// <summary>
        /// Removes the filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        public void RemoveFilter(ContentFilterViewModel filter)
        {
            // When the first filter is removed and others remain, the second filter moves to the
            // front, so its PreviousAssociation is cleared. The first filter never carries an
            // association. Removing the only filter leaves the group empty.
            if (Filters.Count > 1 && Filters.FirstOrDefault() == filter)
            {
                Filters[1].PreviousAssociation = FilterAssociation.None;
                Filters.Remove(filter);
            }
            else
                Filters.Remove(filter);
        }


        /// <summary>
        /// Conversion to the model rebuilds each filter field by field into a new IndexFilter and a
        /// new list; no view-model object ends up in the result.
        /// </summary>
        public static implicit operator ContentFilterGroup(ContentFilterGroupViewModel other)
        {
            var ret = new ContentFilterGroup
            {
                Filters = new System.Collections.Generic.List<IndexFilter>(),
                PreviousGroupAssociation = other.PreviousGroupAssociation,
                Type = other.Type
            };

            foreach (var filter in other.Filters)
            {
                var convert = new IndexFilter
                {
                    Type = filter.Type,
                    AppliesTo = filter.AppliesTo,
                    Function = filter.Function,
                    Parameter = filter.Parameter,
                    PreviousAssociation = filter.PreviousAssociation,
                    PreviousFunction = filter.PreviousFunction,
                };
                ret.Filters.Add(convert);
            }
            return ret;
        }

        /// <summary>
        /// The parameterless constructor runs first, then the initializer replaces Filters with a
        /// fresh collection and sets the association and type through their setters, so the
        /// grouping flags follow the association.
        /// </summary>
        public static implicit operator ContentFilterGroupViewModel(ContentFilterGroup other)
        {
            var ret = new ContentFilterGroupViewModel
            {
                Filters = new AsyncObservableCollection<ContentFilterViewModel>(),
                PreviousGroupAssociation = other.PreviousGroupAssociation,
                Type = other.Type
            };

            foreach (var filter in other.Filters)
            {
                var convert = new ContentFilterViewModel
                {
                    Type = filter.Type,
                    AppliesTo = filter.AppliesTo,
                    Function = filter.Function,
                    Parameter = filter.Parameter,
                    PreviousAssociation = filter.PreviousAssociation,
                    PreviousFunction = filter.PreviousFunction,
                };
                ret.Filters.Add(convert);
            }
            return ret;
        }
        #endregion
    }
}
