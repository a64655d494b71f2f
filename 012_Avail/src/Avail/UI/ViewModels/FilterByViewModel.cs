using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Collections;
using AVAIL.Infrastructure.Collections;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Filter by control view model
    /// </summary>
    public class FilterByViewModel : ViewModelBase
    {
        #region Private Fields

        private RangeObservableCollection<ParameterViewModel> _flags = new RangeObservableCollection<ParameterViewModel>();
        private string _flagFilterDisplayText;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the flags.
        /// </summary>
        /// <value>
        /// The flags.
        /// </value>
        public RangeObservableCollection<ParameterViewModel> Flags { get => _flags; }

        /// <summary>
        /// Gets the selected flags.
        /// </summary>
        /// <value>
        /// The selected flags.
        /// </value>
        public IList<ParameterViewModel> SelectedFlags { get => Flags.Where(x => x.IsSelected).ToList(); }

        /// <summary>
        /// Gets the flag fitler display text.
        /// </summary>
        /// <value>
        /// The flag fitler display text.
        /// </value>
        public string FlagFitlerDisplayText
        {
            get
            {
                // SelectedFlags builds a new list on every read, so it is read once here to keep
                // the count and the first item from the same snapshot.
                var selFlags = SelectedFlags;
                if (selFlags.Count == 1)
                    return selFlags.First().Value;

                if (selFlags.Count > 1)
                    return $"{selFlags.Count} flags selected";

                // Shown when no flag is selected, which includes an empty Flags collection.
                return "Select a flag";
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterByViewModel"/> class.
        /// </summary>
        public FilterByViewModel()
        {

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the flags.
        /// </summary>
        /// <param name="flags">The flags.</param>
        public void SetFlags(ICollection<ParameterViewModel> flags)
        {
            _flags.Clear();
            // Each incoming flag gets the handler before it is added, so toggling any of them
            // refreshes the display text.
            foreach (var item in flags)
                item.OnSelectedPropertyChanged += SelectionChangedEvent;

            _flags.AddRange(flags);
        }

        #endregion

        #region Private Methods

        private void SelectionChangedEvent(object sender, EventArgs e)
        {
            // FlagFitlerDisplayText is computed and raises nothing itself; this notification is
            // what makes a bound view read it again.
            NotifyPropertyChanged(nameof(FlagFitlerDisplayText));
        }

        #endregion
    }
}
