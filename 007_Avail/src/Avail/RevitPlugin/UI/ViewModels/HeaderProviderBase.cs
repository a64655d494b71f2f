/*
 * Supplies a header's icon, text and state as bindable properties; the constructor resolves the
 * icon path against the current working directory into an absolute file URI, so a relative icon
 * path depends on the directory the process runs in.
 */
using System;
using System.IO;
using Avail.RevitPlugin.UI.Interfaces;
using AVAIL.UI.Core.ViewModels;
using Avail.RevitPlugin.UI.Enums;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public class HeaderProviderBase : ViewModelBase, IHeaderProvider
    {
        private Uri _icon;
        private string _text;
        private HeaderState _state;

        public HeaderProviderBase(string icon, string text)
        {
            Icon = new Uri(Path.GetFullPath(icon));
            Text = text;
        }

        public Uri Icon
        {
            get { return _icon; }
            set { Set(ref _icon, value); }
        }

        public string Text
        {
            get { return _text; }
            set { Set(ref _text, value); }
        }

        public HeaderState State
        {
            get { return _state; }
            set { Set(ref _state, value); }
        }
    }
}
