/*
 * Dialog for choosing a target channel for content, recording whether the user picked copy or move
 * on the supplied view model. A search box filters the channel list by name, case-insensitively,
 * through the list source's default collection view. Both action buttons need the view model
 * passed to the second constructor.
 */
using Avail.UI.Commands;
using Avail.UI.Controls;
using Avail.UI.ViewModels;
using Hydrogen.Net.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for CopyMoveToChannelView.xaml
    /// </summary>
    public partial class CopyMoveToChannelView : DialogBase
    {
        /// <summary>
        /// Stays null with the parameterless constructor, so the copy and move handlers would throw
        /// in that case.
        /// </summary>
        CopyMoveContentViewModel mVm;

        public CopyMoveToChannelView()
        {
            InitializeComponent();
        }

        public CopyMoveToChannelView(CopyMoveContentViewModel vm)
        {
            InitializeComponent();
            mVm = vm;
            this.DataContext = mVm;
        }

        private static void LoadPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }



        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before the dialog closes so the caller can read which action was
            // chosen once the dialog returns true.
            mVm.CopySelected = true;
            DialogResult = true;
            this.Close();
        }
        private void MoveButton_Click(object sender, RoutedEventArgs e)
        {
            mVm.MoveSelected = true;
            DialogResult = true;
            this.Close();
        }
        /// <summary>
        /// Blank or whitespace-only search text passes every channel; otherwise a name passes if it
        /// contains the text anywhere, ignoring case, so "news" matches "Daily News".
        /// </summary>
        private bool ListFilter(object item)
        {
            if (String.IsNullOrWhiteSpace(xSearchTextBox.Text))
            {
                return (true);
            }
            else
            {
                bool resultName = ((item as ChannelViewModel).Name.IndexOf(
                    xSearchTextBox.Text, StringComparison.OrdinalIgnoreCase) >= 0);
              
                return resultName;
            }
        }
        /// <summary>
        /// Each keystroke reassigns the predicate and then refreshes, so the list always matches
        /// the current search text.
        /// </summary>
        private void xSearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((CollectionView)CollectionViewSource.GetDefaultView(listViewChannels.ItemsSource)).Filter =
                                    new Predicate<object>(ListFilter);
            CollectionViewSource.GetDefaultView(listViewChannels.ItemsSource).Refresh();
        }

        private void xButton_Click(object sender, RoutedEventArgs e)
        {
            // Emptying the box raises TextChanged, which re-filters and brings every channel back.
            xSearchTextBox.Text = "";
        }
    }
}
