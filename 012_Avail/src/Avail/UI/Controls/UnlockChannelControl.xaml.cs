/*
 * Exposes two bindable dependency properties, an unlock command and a channel view model, for the
 * control's markup to bind to; the control's own code does nothing beyond initializing its
 * component.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Avail.UI.ViewModels;

namespace Avail.UI.Controls
{
    /// <summary>
    /// Interaction logic for UnlockChannelControl.xaml
    /// </summary>
    public partial class UnlockChannelControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so both the command and the channel below stay null until a
        /// binding or caller sets them.
        /// </summary>
        public static readonly DependencyProperty UnlockChannelCommandProperty =
            DependencyProperty.Register("UnlockChannelCommand", typeof (ICommand), typeof (UnlockChannelControl));

        public static readonly DependencyProperty ChannelProperty =
            DependencyProperty.Register("Channel", typeof (ChannelViewModel), typeof (UnlockChannelControl));

        public UnlockChannelControl()
        {
            InitializeComponent();
        }

        public ICommand UnlockChannelCommand
        {
            get { return (ICommand) GetValue(UnlockChannelCommandProperty); }
            set { SetValue(UnlockChannelCommandProperty, value); }
        }

        public ChannelViewModel Channel
        {
            get { return (ChannelViewModel) GetValue(ChannelProperty); }
            set { SetValue(ChannelProperty, value); }
        }
    }
}
