using System;
using System.Windows;
using System.Windows.Controls;
using Avail.UI.ViewModels;

namespace Avail.UI.Views
{

	/// <summary>
	/// Interaction logic for AddToLibraryView.xaml
	/// </summary>
	public partial class AddToLibraryView : DialogBase, IView
	{
        #region Private Member Fields

        private string mEntryBox;

        #endregion Private Member Fields

        #region Construction


        /// <summary>
        /// Initialize a new instance of AddToLibraryView
        /// </summary>
        public AddToLibraryView()
		{
			this.InitializeComponent();
        }

        #endregion Construction

        #region Private Methods

        /// <summary>
        /// Filter predicate for the channel list. An empty or whitespace-only entry keeps every
        /// item; otherwise it keeps channels whose Name contains the entry, ignoring case, so "new"
        /// matches "News".
        /// </summary>
        private bool AddListFilter(object item)
        {
            if(string.IsNullOrWhiteSpace(mEntryBox))
            {
                return true;
            }
            // Each item must be a ChannelViewModel with a non-null Name, or this throws.
            return (item as ChannelViewModel).Name.IndexOf(mEntryBox, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        #endregion Private Methods

        #region Event Handlers

        /// <summary>
        /// Stores the typed text before refreshing, because the filter reads the field rather than
        /// the box.
        /// </summary>
        private void OnAddTextBoxChange(object sender, TextChangedEventArgs e)
        {
            var txt = sender as TextBox;
            mEntryBox = txt.Text;
            var view = FindResource("channelsList") as System.Windows.Data.CollectionViewSource;
            var cv = view.View as System.Windows.Data.CollectionView;
            // Filter is reassigned on every change, so the view always ends up with this
            // predicate.
            cv.Filter = AddListFilter;
            cv.Refresh();
        }
        /// <summary>
        /// The clear button carries its TextBox in Tag; emptying the text raises TextChanged, which
        /// resets the filter.
        /// </summary>
        private void xButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as System.Windows.Controls.Button;
            var txt = button.Tag as TextBox;
            txt.Text = string.Empty;
        }

        #endregion Event Handlers

        #region Public Methods

        /// <summary>
        /// Narrows the list by filtering to entries containing the name; nothing is scrolled.
        /// </summary>
        public void ScrollToItem(string name)
        {
            mEntryBox = name;
            var view = FindResource("channelsList") as System.Windows.Data.CollectionViewSource;
            var cv = view.View as System.Windows.Data.CollectionView;
            cv.Filter = AddListFilter;
            cv.Refresh();
        }
        #endregion Public Methods
    }
}
