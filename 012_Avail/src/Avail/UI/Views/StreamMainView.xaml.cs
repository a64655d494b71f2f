using System;
using System.Windows;
using System.Windows.Controls;
using Avail.UI.Commands;
using Avail.UI.ViewModels;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for StreamMainView.xaml
    /// </summary>
    public partial class StreamMainView : UserControl, IView
    {
        private Predicate<object> _baseFilter;
        private Predicate<object> _searchFilter;

        public StreamMainView()
        {
            InitializeComponent();
        }

        private void DefinitionsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StreamMainCommands.StreamDefinitionSelected.TryExecute(((ListView)sender).SelectedItem);
        }

        /// <summary>
        /// The slider has written the ratio to the view model when the drag ends.
        /// </summary>
        private void IconSlider_DragCompleted(object sender, RoutedEventArgs e)
        {
            StreamMainCommands.IconSliderChangedCommand.TryExecute();
        }

        /// <summary>
        /// Shows only the definitions whose name, description or target channel contains the
        /// terms (any case), on top of the filter the view model set; empty terms show them all
        /// again.
        /// </summary>
        public void SearchStreamDefinitions(string terms)
        {
            var collectionView = (DataContext as StreamMainViewModel)?.DefinitionsCollectionView;
            if (collectionView == null)
            {
                return;
            }

            if (collectionView.Filter != _searchFilter)
            {
                _baseFilter = collectionView.Filter;
            }

            _searchFilter = string.IsNullOrEmpty(terms)
                ? null
                : new Predicate<object>(item => (_baseFilter?.Invoke(item) ?? true) && Matches(item as StreamDefinitionViewModel, terms));
            collectionView.Filter = _searchFilter ?? _baseFilter;
        }

        private static bool Matches(StreamDefinitionViewModel definition, string terms)
        {
            return definition != null
                && (Contains(definition.Name, terms) || Contains(definition.Description, terms) || Contains(definition.TargetChannel?.Name, terms));
        }

        private static bool Contains(string text, string terms)
        {
            return text != null && text.IndexOf(terms, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
