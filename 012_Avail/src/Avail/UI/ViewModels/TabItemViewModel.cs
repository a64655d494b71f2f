using System.Windows;
using System.Windows.Controls;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// A view model shown as a tab. Its header element is built once, on first read, by
    /// CreateHeader and has this view model as its DataContext.
    /// </summary>
    public class TabItemViewModel : HeaderProviderBase
    {
        private FrameworkElement _header;

        public TabItemViewModel(string icon, string text) : base(icon, text)
        {
        }

        public FrameworkElement Header
        {
            get
            {
                if (_header == null)
                {
                    _header = CreateHeader();
                    _header.DataContext = this;
                }
                return _header;
            }
        }

        /// <summary>
        /// The default header shows the text.
        /// </summary>
        protected virtual FrameworkElement CreateHeader()
        {
            var header = new TextBlock();
            header.SetBinding(TextBlock.TextProperty, nameof(Text));
            return header;
        }
    }
}
