using AVAIL.UI.Core.ViewModels;

namespace Avail.RevitPlugin.UI.ViewModels
{
    /// <summary>
    /// A key/value parameter shown for binding; a derived view model says where the key and value
    /// come from.
    /// </summary>
    public abstract class ParameterViewModel : ViewModelBase
    {
        public abstract string Key { get; }

        public abstract string Value { get; }
    }
}
