/*
 * Filters a list of shared users and delays a search command until typing pauses. Each text change
 * applies either a name-or-email filter or a group filter to the default collection view of the
 * list's items, depending on a flag that the checkbox handlers set. Restarting the delay replaces
 * the timer with a new single-shot 800 ms timer, so the command runs once, 800 ms after the last
 * restart. The command is sent back to the UI thread before it reads the search box. Clearing the
 * box from code goes through the same text-change path.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

using Avail.UI.Controls;
using Avail.UI.ViewModels;
using static Avail.UI.Commands.ShareCommands;

using Hydrogen;

namespace Avail.UI.Views
{
    /// <summary>
    /// Interaction logic for SharedUsersFullView.xaml
    /// </summary>
    public partial class SharedUsersFullView : UserControl, IView
    {
        /// <summary>
        /// This timer is replaced on every reset, and the instance created here is never started.
        /// </summary>
        private System.Timers.Timer filterTimer = new Timer();
        /// <summary>
        /// Set by the group checkbox and read on each text change to choose the filter, so it must
        /// be set before the box is cleared.
        /// </summary>
        private bool mIsGroupSearch = false;

        /// <summary>
        /// Creates an instance of this view.
        /// </summary>
        public SharedUsersFullView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Filters the collection of users according to the search text box.
        /// </summary>
        /// <param name="item"> EditSharedUsersViewModel to filter.</param>
        /// <returns></returns>
        private bool ListFilter(object item)
        {
            // An empty or whitespace-only search shows every row.
            if (string.IsNullOrWhiteSpace(this.SearchAddUserTextBox.Text))
            {
                return true;
            }

            // Matches the text anywhere in the email or display name, ignoring case; typing "ann"
            // keeps a user named "Anna".
            return !((item as EditSharedUsersViewModel).User.Email.IndexOf(this.SearchAddUserTextBox.Text, StringComparison.OrdinalIgnoreCase) < 0)
                || !((item as EditSharedUsersViewModel).User.DisplayName.IndexOf(this.SearchAddUserTextBox.Text, StringComparison.OrdinalIgnoreCase) < 0);
        }

        /// <summary>
        /// Clears all sorting and filtering.
        /// </summary>
        /// <param name="item"> ViewModel to filter.</param>
        /// <returns></returns>
        private bool RemoveFilters(object item)
        {
            return true;
        }

        /// <summary>
        /// Filters for groups specifically.
        /// </summary>
        /// <param name="item"> ViewModel to filter.</param>
        /// <returns></returns>
        private bool GroupFilter(object item)
        {
            if (string.IsNullOrWhiteSpace(this.SearchAddUserTextBox.Text))
            {
                // With no search text, a row is kept only when its display name contains "Group"
                // in any case.
                return (item as EditSharedUsersViewModel).User.DisplayName.IndexOf("Group", StringComparison.OrdinalIgnoreCase) >= 0;
            }
            // With search text, the text is matched against the email only, not the display name.
            return (item as EditSharedUsersViewModel).User.DisplayName.IndexOf("Group", StringComparison.OrdinalIgnoreCase) >= 0
                   && !((item as EditSharedUsersViewModel).User.Email.IndexOf(this.SearchAddUserTextBox.Text, StringComparison.OrdinalIgnoreCase) < 0);
        }

        private void SearchAddUserTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;

            // The checkbox flag decides which filter this text is applied through.
            if (this.mIsGroupSearch)
            {
                this.AddGroupFilter(textBox);
            }
            else
            {
                this.AddSearchFilter(textBox);
            }
        }

        /// <summary>
        /// Filters the current list to groups.
        /// </summary>
        private void AddGroupFilter(TextBox tb)
        {
            var collectionView = (CollectionView)CollectionViewSource.GetDefaultView(this.UsersListView.ItemsSource);
            // DeferRefresh holds back the view's refresh until the block ends, so the new filter
            // is applied in one pass.
            using (collectionView?.DeferRefresh())
            {
                collectionView.Filter = this.GroupFilter;
                // Unlike the plain search, the group filter restarts the timer even when the text
                // is empty.
                this.ResetFillerTimer();
            }
        }

        /// <summary>
        /// Filters the current list
        /// </summary>
        private void AddSearchFilter(TextBox tb)
        {
            var collectionView = (CollectionView)CollectionViewSource.GetDefaultView(this.UsersListView.ItemsSource);
            using (collectionView?.DeferRefresh())
            {
                collectionView.Filter = this.ListFilter;
                // An empty box updates the filter but schedules no search command.
                if (!string.IsNullOrEmpty(tb.Text))
                {
                    this.ResetFillerTimer();
                }
            }
        }

        private void ResetFillerTimer()
        {
            if (this.filterTimer != null)
            {
                // Stopping the old timer keeps an earlier keystroke from firing the command.
                this.filterTimer.Stop();
                this.filterTimer.Elapsed -= (a, b) => { this.ExecuteSearchCommand(); };
            }

            // AutoReset false makes the timer fire once, and creating a new one on each call
            // pushes the deadline back with every keystroke.
            this.filterTimer = new Timer(800)
            {
                AutoReset = false
            };

            this.filterTimer.Elapsed += (a, b) => { this.ExecuteSearchCommand(); };

            this.filterTimer.Start();
        }

        private void ExecuteSearchCommand()
        {
            // Elapsed runs off the UI thread, so the command and the read of the box go through
            // the dispatcher, and Invoke waits for them to finish.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                SearchCommand.Execute(this.SearchAddUserTextBox.Text);
            }));
        }

        /// <summary>
        /// Clears the searchbar and all filters.
        /// </summary>
        private void xButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the box may raise TextChanged, which sets a filter before the one below
            // does.
            this.ClearTextBox();

            var view = (CollectionView)CollectionViewSource.GetDefaultView(this.UsersListView.ItemsSource);
            using (view?.DeferRefresh())
            {
                view.Filter = this.ListFilter;
                // Schedules the search command with the now empty text.
                this.ResetFillerTimer();
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Set before clearing so that the TextChanged raised by the clear applies the group
            // filter.
            this.mIsGroupSearch = true;

            var view = (CollectionView)CollectionViewSource.GetDefaultView(this.UsersListView.ItemsSource);
            using (view.DeferRefresh())
            {
                this.ClearTextBox();

                view.Filter = this.GroupFilter;
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.mIsGroupSearch = false;

            var view = (CollectionView)CollectionViewSource.GetDefaultView(this.UsersListView.ItemsSource);
            using (view.DeferRefresh())
            {
                this.ClearTextBox();

                // RemoveFilters accepts every row, so the full list is shown.
                view.Filter = this.RemoveFilters;
            }
        }

        public void ClearSearch()
        {
            this.ClearTextBox();

            var searchQueue = (this.DataContext as ShareViewModel);
            // Pending invitations are dropped, and the command then runs at once with the empty
            // text instead of waiting for the timer.
            searchQueue.Invitations.Clear();
            this.ExecuteSearchCommand();
        }

        private void ClearTextBox()
        {
            this.SearchAddUserTextBox.Text = string.Empty;
        }

        /// <summary>
        /// The membership chosen in a row's list becomes the row's membership.
        /// </summary>
        private void Membership_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (ComboBox)sender;
            // A cleared selection fails the type test, so the row keeps its membership.
            if (comboBox.DataContext is EditSharedUsersViewModel row && comboBox.SelectedItem is MemberTypeViewModel membership)
            {
                row.Membership = membership;
            }
        }
    }
}
