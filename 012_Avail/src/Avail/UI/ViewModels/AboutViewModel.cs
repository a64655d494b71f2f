/*
 * Holds the version string and link shown in an about view. Both properties raise change
 * notifications through the base Set helper, while the two-argument constructor writes the fields
 * directly, so building the object raises no notifications.
 */
using System;
using System.Windows;

namespace Avail.UI.ViewModels
{
    public class AboutViewModel : ViewModelBase
    {
        private string _availVersion;
        private string _uri;

        public string Version
        { 
            get { return _availVersion; }
            set { Set(ref _availVersion, value); }
        }

        public string Uri
        { 
            get { return _uri; }
            set { Set(ref _uri, value); }
        }

        
        public AboutViewModel() 
        { 

        }

        public AboutViewModel(string version, string uri) : this()
        {
            _availVersion = version;
            _uri = uri;
        }
    }
}
