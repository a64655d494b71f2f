/*
 * Code-behind for a palette list that opens palettes on double-click and keeps card sizes matched
 * to the control's width. Column count and card size live on PalettesMainViewModel. In large-icon
 * mode, the Loaded and SizeChanged handlers pick a column count so each card falls between
 * MIN_CARD_WIDTH and MAX_CARD_WIDTH. Ctrl+wheel steps the count by one when CanIncreaseColumns or
 * CanDecreaseColumns allows it. Every path sets card width to column width minus 32 and card
 * height to 9/16 of that width.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AVAIL.Infrastructure.Models;
using Avail.UI.Commands;
using Avail.UI.Controls;
using Avail.UI.Converters;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;

namespace Avail.UI.Views
{
    public partial class PalettesMainView : UserControl, IView
    {
        #region Fields
        /// <summary>
        /// Card width bounds in device-independent pixels, compared against ActualWidth divided by
        /// the column count.
        /// </summary>
        private const int MIN_CARD_WIDTH = 372;
        private const int MAX_CARD_WIDTH = 512;
        #endregion
        public PalettesMainView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Assigns the view model before InitializeComponent, so it is already the DataContext when
        /// the XAML content is created.
        /// </summary>
        public PalettesMainView(PalettesMainViewModel vm)
        {
            DataContext = vm;
            this.InitializeComponent();
        }

        /// <summary>
        /// Ctrl+double-click opens the palette in a new window, and a plain double-click navigates
        /// to it in place. Each command runs only if its CanExecute allows it, and the event is
        /// marked handled even when the item holds no Palette.
        /// </summary>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //foreach this item navigate to its palette page and set as selected in palettes page
            bool openNew = ((Keyboard.Modifiers & ModifierKeys.Control) > 0);
            var listViewItem = sender as ListViewItem;
            if (listViewItem.DataContext is Palette selectedPalette)
            {
                if (openNew)
                {
                    if (PaletteCommands.OpenNewWindowPaletteCommand.CanExecute(selectedPalette))
                        PaletteCommands.OpenNewWindowPaletteCommand.Execute(selectedPalette);
                }
                else if (PaletteCommands.NavigateToSinglePaletteCommand.CanExecute(selectedPalette))
                    PaletteCommands.NavigateToSinglePaletteCommand.Execute(selectedPalette);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Ctrl+wheel zooms the grid: wheel up (positive Delta) removes a column and wheel down
        /// adds one. With ActualWidth 1500 and 3 columns, wheel down checks 1500/4 = 375 &gt; 372,
        /// so Columns becomes 4 and cards become 343 by 9*343/16 = 192. Wheel up checks 1500/2 =
        /// 750, which is not below 512, so nothing changes.
        /// </summary>
        private void PaletteListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
            {
                bool canResize = false;
                if (this.DataContext is PalettesMainViewModel vm)
                {
                    // Never drops below one column; a Delta of zero changes nothing.
                    if ((e.Delta > 0) && (vm.Columns > 1))
                    {
                        canResize = CanDecreaseColumns(vm.Columns - 1);
                        if (canResize)
                        {
                            vm.Columns--;
                        }

                    }
                    else if (e.Delta < 0)
                    {
                        canResize = CanIncreaseColumns(vm.Columns + 1);
                        if (canResize)
                        {
                            vm.Columns++;
                        }

                    }
                    if (canResize)
                    {
                        //when this changes we need to resize the thumbnails
                        var newWidth = (int)this.ActualWidth / vm.Columns - 32;
                        var newHeight = 9 * newWidth / 16; // 16 by 9 Aspect Ration
                        vm.IconItemHeight = newHeight;
                        vm.IconItemWidth = newWidth;
                    }
                }
                // Only Ctrl+wheel is swallowed, so an unmodified wheel still scrolls the list.
                e.Handled = true;
            }
        }

        /// <summary>
        /// On load in large-icon mode, moves the column count at most one step each way. It first
        /// adds a column if cards would exceed 512, then removes one if they would fall under 372.
        /// With ActualWidth 1200 and 2 columns, 600 &gt; 512 gives 3 columns of 400, which stays,
        /// so cards become 368 by 207.
        /// </summary>
        private void PaletteListView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is PalettesMainViewModel vm && vm.ViewMode == ViewMode.LargeIcon)
            {
                var cols = vm.Columns;
                // The cast applies to ActualWidth before dividing, so this is integer division and
                // truncates.
                var itemWidth = (int)this.ActualWidth / cols;
                if (itemWidth > MAX_CARD_WIDTH)
                {
                    itemWidth = (int)this.ActualWidth / ++cols;
                }
                // This can undo the previous step: width 700 with 1 column goes to 2 columns (350
                // < 372) and back to 1, leaving a 700-wide column above the maximum.
                if (itemWidth < MIN_CARD_WIDTH && cols > 1)
                {
                    itemWidth = (int)this.ActualWidth / --cols;
                }
                vm.Columns = cols;
                var newWidth = itemWidth - 32;
                var newHeight = 9 * newWidth / 16; // 16 by 9 Aspect Ration
                vm.IconItemHeight = newHeight;
                vm.IconItemWidth = newWidth;
            }
        }

        /// <summary>
        /// True only when columns at numCol would be strictly wider than MIN_CARD_WIDTH; the caller
        /// passes Columns + 1.
        /// </summary>
        private bool CanIncreaseColumns(int numCol)
        {
            var newSize = (int)this.ActualWidth / numCol;
            return newSize > MIN_CARD_WIDTH;
        }

        /// <summary>
        /// True only when columns at numCol would be strictly narrower than MAX_CARD_WIDTH; the
        /// caller passes Columns - 1 only while Columns exceeds one.
        /// </summary>
        private bool CanDecreaseColumns(int numCol)
        {
            var newSize = (int)this.ActualWidth / numCol;
            return newSize < MAX_CARD_WIDTH;
        }

        /// <summary>
        /// Repeats the Loaded sizing on every resize; because each call moves at most one column
        /// each way, a large jump in width can leave cards outside the bounds.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.DataContext is PalettesMainViewModel vm && vm.ViewMode == ViewMode.LargeIcon)
            {

                var cols = vm.Columns;
                var itemWidth = (int)this.ActualWidth / cols;
                if (itemWidth > MAX_CARD_WIDTH)
                {
                    itemWidth = (int)this.ActualWidth / ++cols;
                }
                if (itemWidth < MIN_CARD_WIDTH && cols > 1)
                {
                    itemWidth = (int)this.ActualWidth / --cols;
                }
                vm.Columns = cols;

                //when this changes we need to resize the thumbnails
                var newWidth = itemWidth - 32;
                var newHeight = 9 * newWidth / 16; // 16 by 9 Aspect Ration
                vm.IconItemHeight = newHeight;
                vm.IconItemWidth = newWidth;
            }
        }
    }
}
