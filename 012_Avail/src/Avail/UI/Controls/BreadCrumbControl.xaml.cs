/*
 * Shows a trail of key cards and a channel, with the data and commands supplied by the parent
 * through dependency properties. Each CLR property only wraps GetValue/SetValue on its registered
 * field. Selecting a list item sends that item's key card to ClickCommand.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Avail.UI.ViewModels;

namespace Avail.UI.Controls
{
    public partial class BreadCrumbControl : UserControl
    {
        /// <summary>
        /// Registered under the name "Crumbs", which matches the wrapper property below. XAML
        /// bindings resolve the registered name, so the string and the wrapper must be renamed
        /// together.
        /// </summary>
        public static readonly DependencyProperty BreadcrumbProperty =
            DependencyProperty.Register("Crumbs", typeof(ICollection<KeyCardViewModel>), typeof(BreadCrumbControl));

        public static readonly DependencyProperty ClickProperty =
            DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(BreadCrumbControl));

        public static readonly DependencyProperty ClearCrumbProperty =
            DependencyProperty.Register("ClearCrumbCommand", typeof(ICommand), typeof(BreadCrumbControl));

        public static readonly DependencyProperty FavoriteCommandProperty =
            DependencyProperty.Register("FavoriteCommand", typeof(ICommand), typeof(BreadCrumbControl));

        public static readonly DependencyProperty ChannelProperty = 
            DependencyProperty.Register("Channel", typeof(ChannelViewModel), typeof(BreadCrumbControl));
        
        public static readonly DependencyProperty GetChannelLinkCommandProperty =
            DependencyProperty.Register("GetChannelLinkCommand", typeof(ICommand), typeof(BreadCrumbControl));

        /// <summary>
        /// Bindings and styles read and write the dependency property directly, not through this
        /// wrapper. Any logic added to a getter or setter here would therefore be skipped for bound
        /// values.
        /// </summary>
        public ICollection<KeyCardViewModel> Crumbs
        {
            get { return (ICollection<KeyCardViewModel>)GetValue(BreadcrumbProperty); }
            set { SetValue(BreadcrumbProperty, value); }
        }

        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickProperty); }
            set { SetValue(ClickProperty, value); }
        }

        public ICommand ClearCrumbCommand
        {
            get { return (ICommand)GetValue(ClearCrumbProperty); }
            set { SetValue(ClearCrumbProperty, value); }
        }

        public ICommand FavoriteCommand
        {
            get { return (ICommand)GetValue(FavoriteCommandProperty); }
            set { SetValue(FavoriteCommandProperty, value); }
        }

        public ChannelViewModel Channel
        {
            get { return (ChannelViewModel)GetValue(ChannelProperty); }
            set { SetValue(ChannelProperty, value); }
        }

        public ICommand GetChannelLinkCommand
        {
            get { return (ICommand)GetValue(GetChannelLinkCommandProperty); }
            set { SetValue(GetChannelLinkCommandProperty, value); }
        }

        public BreadCrumbControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender's DataContext is taken as the selected key card. If it holds some other type,
        /// the as-cast gives null and nothing runs.
        /// </summary>
        private void ListViewItem_Selected(object sender, RoutedEventArgs e)
        {
            KeyCardViewModel card = (sender as ListViewItem).DataContext as KeyCardViewModel;
            // CanExecute is checked with the same card first, so a command that rejects that card
            // turns the selection into a no-op.
            if (card != null && this.ClickCommand.CanExecute(card))
            {
                this.ClickCommand.Execute(card);
            }
        }
    }
}
