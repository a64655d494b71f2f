/*
 * A progress dialog, centred on its owner, whose closing is controlled by the shared
 * ProgressBarHandler instance.
 */
using AVAIL.UI.Core.Controls;
using System.ComponentModel;
using System.Windows;

namespace Avail.RevitPlugin.UI.Views
{
    public partial class ProgressBar: DialogBase
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ProgressBar()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// On Form loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e) {}

        /// <summary>
        /// Event handler on closing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // While the work is incomplete, closing first asks the handler to cancel. If Cancel
            // returns false, the close is vetoed and the window stays open. If the run is complete
            // or the cancel succeeds, the window closes.
            if (!Handlers.ProgressBarHandler.Instance.IsComplete)
            {
                if (!Handlers.ProgressBarHandler.Instance.Cancel())
                {
                    e.Cancel = true;
                }
            }
        }
        #endregion EventHandlers
    }
}
