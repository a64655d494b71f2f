/*
 * Wraps an IRevitParameter for display and exposes its Key and Value through the
 * ParameterViewModel overrides. Replacing the wrapped parameter raises change notifications for
 * Parameter, Key and Value together, because the last two are read straight from it.
 */
using AVAIL.UI.Core.ViewModels;
using Avail.RevitPlugin.UI.Models;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public class RevitParameterViewModel : ParameterViewModel
    {
        private IRevitParameter mParameter;

        #region Public Constructors

        public RevitParameterViewModel(IRevitParameter parameter)
        {
            Parameter = parameter;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Shared parameter value
        /// </summary>
        public IRevitParameter Parameter
        {
            get => mParameter;
            protected set
            {
                // Key and Value have no fields of their own, so bound views refresh them only
                // because they are notified here as well.
                mParameter = value;
                NotifyPropertyChanged(nameof(Parameter));
                NotifyPropertyChanged(nameof(Key));
                NotifyPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Null when no parameter is wrapped.
        /// </summary>
        public override string Key => mParameter?.Key;

        public override string Value => mParameter?.Value;

        #endregion Public Properties

        #region Public Methods

        public static RevitParameterViewModel CreateParameterViewModel(IRevitParameter parameter)
        {
            return new RevitParameterViewModel(parameter);
        }

        public virtual bool Equals(IRevitParameter parameter)
        {
            // Compares against the wrapped parameter object itself, not against its Key or Value.
            return Parameter == parameter;
        }

        #endregion Public Methods
    }
}
