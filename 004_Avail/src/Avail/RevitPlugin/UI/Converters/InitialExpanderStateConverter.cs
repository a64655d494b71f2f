/*
 * Decides an initial expander state as a bool. Null gives false. An ItemListViewModel that is
 * viewing types, viewing instances or searching gives true. A Families tab gives true only when
 * its first list item is a NestedFamily, and anything else gives true.
 */
using System;
using System.Windows.Data;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.ViewModels;
using Common.Logging;

namespace Avail.RevitPlugin.UI.Converters
{
    public class InitialExpanderStateConverter : IValueConverter
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return false;
                if (value is ItemListViewModel itemListVm)
                {
                    if (itemListVm.IsViewingTypes)
                    {
                        return true;
                    }
                    if (itemListVm.IsViewingInstances)
                    {
                        return true;
                    }
                    if (itemListVm.IsSearching)
                    {
                        return true;
                    }
                    if (itemListVm.TabContentType == TabContentType.Families)
                    {
                        // A null first item yields false, since null never equals NestedFamily; an
                        // exception here, such as from indexing an empty list, is logged below and
                        // also yields false.
                        return itemListVm.ListItems[0]?.ItemType == ItemType.NestedFamily;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                LOG.Error(e);

            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
