/*
 * Code-behind for a user control where Ctrl plus the mouse wheel steps the view model's IconRatio
 * by 0.1 within the range 1 to 2.1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Avail.UI.Controls;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;


namespace Avail.UI.Views
{
    public partial class BrowseChannelsView : UserControl, IView
    {
        public BrowseChannelsView()
        {
            InitializeComponent();
        }
        private void list_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                BrowseChannelsViewModel model = this.DataContext as BrowseChannelsViewModel;
                if (model != null)
                {
                    // Rounding to two decimals first stops repeated 0.1 steps from drifting, so a
                    // value like 1.2999999 becomes 1.3 before the bound checks.
                    model.IconRatio = Math.Round(model.IconRatio, 2);
                    if (e.Delta > 0)
                    {
                        // Wheel up adds 0.1 only while the result stays at most 2.1, so from 2.1
                        // no further step is taken.
                        if ((model.IconRatio+0.1)<=2.1)
                            model.IconRatio += (float)0.1;
                    }
                    else if (e.Delta < 0)
                    {
                        if ((model.IconRatio - 0.1) >= 1)
                            model.IconRatio -= (float)0.1;
                    }
                 }
                // The event is marked handled whenever Ctrl is held, even without a matching view
                // model, so the list does not also scroll.
                e.Handled = true;
            }
        }
    }
}
