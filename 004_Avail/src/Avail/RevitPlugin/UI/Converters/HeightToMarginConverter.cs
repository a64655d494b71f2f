/*
 * Multi-value converter that computes a top margin filling the space above the last child: the
 * parent height, minus the heights of all the other children, minus 112, floored at 0.
 * ProvideValue returns the instance itself so it can be written inline in XAML.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Common.Logging;

namespace Avail.RevitPlugin.UI.Converters
{
    public class HeightToMarginConverter : MarkupExtension, IMultiValueConverter
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");

        /// <summary>
        /// Supplies the left, right and bottom values; Top is overwritten on every conversion.
        /// </summary>
        public Thickness Margin = new Thickness(0);

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var modalControls = values[0] as UIElementCollection;
            if(modalControls == null)
                return null;
            if (!(values[1] is double))
                return null;

            var parentHeight = (double) values[1];

            var expanderHeight = 0d;
            
            for (var i = 0; i < modalControls.Count - 1; i++)
            {
                expanderHeight += ((Control) modalControls[i]).ActualHeight;
            }

            // Example: a parent of 600 with two earlier children of 100 and 150 gives 600 - 250 -
            // 112 = 238.
            var top = parentHeight - expanderHeight - 112;

            if (top < 0)
                top = 0;

            Margin.Top = top;
            return Margin;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
