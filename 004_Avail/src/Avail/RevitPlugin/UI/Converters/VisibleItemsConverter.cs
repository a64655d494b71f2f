/*
 * Returns Visible only when some tab holds an item whose IsVisible is false, the second value is
 * true and the third is false; every other case, failures included, gives Collapsed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using AVAIL.UI.Core.Controls;
using Avail.RevitPlugin.UI.ViewModels;

namespace Avail.RevitPlugin.UI.Converters
{
    public class VisibleItemsConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
           var result = Visibility.Collapsed;

            // A null tabs collection or fewer than three values throws into the empty catch,
            // leaving Collapsed.
            try
            {
                var tabs = values[0] as ConcurrentObservableCollection<ItemListViewModel>;

                bool hasTabWithResults = false;

                foreach(var tab in tabs)
                {
                    // The search stops at the first tab with such an item.
                    if(tab.ListItems.FirstOrDefault(x => x.IsVisible == false) != null) 
                    {
                        hasTabWithResults = true;
                        break;
                    }
                }

                // Values that are not bool, such as UnsetValue during binding setup, count as
                // false.
                var isListBoxEmpty = values[1] is bool ? (bool) values[1] : false;
                var IsErrorMessageVisible = values[2] is bool ? (bool) values[2] : false;

                if (hasTabWithResults && 
                    isListBoxEmpty && !
                    IsErrorMessageVisible)
                {
                    result = Visibility.Visible;
                }
            }
            catch 
            {
            }

           return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
