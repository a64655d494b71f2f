using System;
using System.IO;
using Avail.UI.Interfaces;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// HeaderProviderBase MenuItem as a view model
    /// </summary>
    /// <seealso cref="Avail.UI.ViewModels.ViewModelBase" />
    /// <seealso cref="Avail.UI.Interfaces.IHeaderProvider" />
    public class HeaderProviderBase : ViewModelBase, IHeaderProvider
    {
        #region Members

        private Uri _icon;

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public Uri Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                Set(ref _icon, value, nameof(Icon));
            }
        }

        private string _text;

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                Set(ref _text, value, nameof(Text));
            }
        }

        private HeaderState _state;
        public HeaderState State
        {
            get
            {
                return _state;
            }
            set
            {
                Set(ref _state, value, nameof(State));
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="HeaderProviderBase" /> class.
        /// </summary>
        /// <param name="icon">The icon.</param>
        /// <param name="text">The text.</param>
        public HeaderProviderBase(string icon, string text)
        {
            // A relative icon path is resolved against the process's current directory, so
            // changing that directory changes where the icon is looked for. For example,
            // "img\a.png" becomes a file URI under the current directory. GetFullPath throws on a
            // null or empty path.
            Icon = new Uri(Path.GetFullPath(icon));
            Text = text;
        }
    }
}
