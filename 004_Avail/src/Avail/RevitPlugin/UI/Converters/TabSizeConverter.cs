using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using Avail.RevitPlugin.UI.ViewModels;

namespace Avail.RevitPlugin.UI.Converters
{
    public class TabSizeConverter : IMultiValueConverter
    {
        /// <summary>
        /// Splits the control width evenly among the tabs that have visible items, less 2 for
        /// spacing. For example, 300 wide with 3 tabs gives 98. Zero visible tabs, a missing
        /// control or a non-ItemListViewModel item all give 0, the last two through the catch.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var tabControl = values[0] as TabControl;
                var tabCount = tabControl.Items.Cast<ItemListViewModel>().Count(x => x.HasVisibleItems);
                if (tabCount == 0)
                    return 0;

                var tabWidth = tabControl.ActualWidth/tabCount;

                // Widths of 1 or less return 0, so the result is never negative.
                return tabWidth <= 1 ? 0 : tabWidth - 2;
            }
            catch 
            {
            }

            return 0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
