/*
 * Presents one parameter key/value pair for binding, built from an IParameter, an
 * IChannelParameter or an IFlagConfiguration. Key and Value read and write through the wrapped
 * Parameter, with Name and PDefinition both feeding Key. Count holds an optional content count
 * that reads as DependencyProperty.UnsetValue when cleared, and OriginalParameter lets
 * ResetParameter restore the starting key and value.
 */
using System;
using System.Windows;
using Hydrogen.Net.Core.Models;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.ViewModels
{
    public class ParameterViewModel : ViewModelBase
    {
        public ParameterViewModel() :
            this(new Parameter())
        {
        }

        #region Methods

        public static ParameterViewModel CreateParameterViewModel(IParameter parameter)
        {
            return new ParameterViewModel(parameter);
        }

        public static ParameterViewModel CreateParameterViewModel(IChannelParameter parameter)
        {
            return new ParameterViewModel(parameter);
        }

        public static ParameterViewModel CreateParameterViewModel(IFlagConfiguration flagConfiguration)
        {
            return new ParameterViewModel(flagConfiguration);
        }

        /// <summary>
        /// Order matters: Key and Value are restored from OriginalParameter first, then a non-null
        /// definition overwrites Key with its Name; a null definition is ignored and the original
        /// key stays. None of the constructors set OriginalParameter, so it must be assigned before
        /// calling this.
        /// </summary>
        public void ResetParameter(IParameterDefinition parameterDefinition)
        {
            Key = OriginalParameter.Key;
            Value = OriginalParameter.Value;
            PDefinition = parameterDefinition;
        }
        #endregion

        #region Properties

        public Func<IParameter, int> CountCallback { get; set; }

        /// <summary>
        /// Stored as object so it can be empty: a null count reads as
        /// DependencyProperty.UnsetValue, which a WPF binding treats as no value, while any other
        /// stored value is cast to int on read.
        /// </summary>
        public object Count
        {
            get
            {
                return (_count == null) ? DependencyProperty.UnsetValue : (int)_count;
            }
            set
            {
                _count = value;
                NotifyPropertyChanged(nameof(Count));
            }
        }

        private int _originalCount;
        public int OriginalCount
        {
            get { return _originalCount; }
            set { _originalCount = value; }
        }

        public string Status => "Loading";

        public DateTime DateCreated
        {
            get => Parameter.DateCreated;
            set
            {
                Parameter.DateCreated = value;
                NotifyPropertyChanged(nameof(DateCreated));
            }
        }

        public DateTime DateModified
        {
            get => Parameter.DateModified;
            set
            {
                Parameter.DateModified = value;
                NotifyPropertyChanged(nameof(DateModified));
            }
        }

        /// <summary>
        /// OnSelectedPropertyChanged is raised on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                Set(ref _isSelected, value);

                OnSelectedPropertyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsAutoSelected
        {
            get => _isAutoSelected;
            set => Set(ref _isAutoSelected, value);
        }

        public bool IsFlag
        {
            get => _isFlag;
            set => Set(ref _isFlag, value);
        }

        public bool IsIndexLocation
        {
            get => _isIndexLocation;
            set => Set(ref _isIndexLocation, value);
        }

        private string _color = "#DCDCDC";
        public string Color
        {
            get => _color;
            set => Set(ref _color, value);
        }

        /// <summary>
        /// An alias for Key; setting it notifies both Key and Name.
        /// </summary>
        public string Name
        {
            get => Key;
            set
            {
                Key = value;

                NotifyPropertyChanged(nameof(Name));
            }
        }

        private IParameterDefinition _pDefinition = new ParameterDefinition();
        /// <summary>
        /// Null is ignored; a non-null definition also replaces Key with the definition's Name.
        /// </summary>
        public IParameterDefinition PDefinition
        {
            get => _pDefinition;
            set
            {
                if (value != null)
                {
                    _pDefinition = value;
                    Key = _pDefinition.Name;
                    NotifyPropertyChanged(nameof(PDefinition));
                }
            }
        }

        public string Key
        {
            get => Parameter.Key;
            set
            {
                Parameter.Key = value;

                NotifyPropertyChanged(nameof(Key));
            }
        }

        private IParameter _parameter;
        /// <summary>
        /// Also notifies Key and Value, since both read from the parameter object.
        /// </summary>
        public IParameter Parameter
        {
            get => _parameter;
            protected set
            {
                _parameter = value;

                NotifyPropertyChanged(nameof(Parameter));
                NotifyPropertyChanged(nameof(Key));
                NotifyPropertyChanged(nameof(Value));
            }
        }

        private IParameter _originalParameter;
        public IParameter OriginalParameter
        {
            get { return _originalParameter; }
            set { _originalParameter = value; }
        }

        private IFlagConfiguration _flagConfiguration;
        public IFlagConfiguration FlagConfiguration
        {
            get { return _flagConfiguration; }
            set { _flagConfiguration = value; }
        }

        private bool _isSelected;
        private bool _isAutoSelected;
        private bool _isFlag;
        private bool _isIndexLocation;
        /// <summary>
        /// New instances count as user-defined until told otherwise.
        /// </summary>
        private bool _isUserDefined = true;

        public virtual int? SortOrder { get; set; }

        public string Value
        {
            get => _parameter.Value;
            set
            {
                _parameter.Value = value;

                NotifyPropertyChanged(nameof(Value));
            }
        }

        private Visibility _visibility;
        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                if (_visibility != value)
                {
                    _visibility = value;
                    NotifyPropertyChanged(nameof(Visibility));
                }
            }
        }

        public IContent Content { get; set; }

        public bool IsUserDefined
        {
            get => _isUserDefined;
            set => Set(ref _isUserDefined, value);
        }

        private object _count;
        #endregion

        #region Constructors

        /// <summary>
        /// Wraps the given parameter itself, so edits through Key and Value change it; Count and
        /// OriginalCount both start from its ContentCount.
        /// </summary>
        public ParameterViewModel(IParameter parameter)
        {
            Parameter = parameter;
            Count = parameter.ContentCount;
            OriginalCount = parameter.ContentCount;
        }

        /// <summary>
        /// Copies Key and Value into a new Parameter, so later edits do not reach the
        /// IChannelParameter; Count and OriginalCount start from its Count.
        /// </summary>
        public ParameterViewModel(IChannelParameter parameter)
        {
            Parameter = new Parameter
            {
                Key = parameter.Key,
                Value = parameter.Value,
            };

            Count = parameter.Count;
            OriginalCount = parameter.Count;
        }

        /// <summary>
        /// Also copies into a new Parameter; Count is never set, so it reads as UnsetValue, and the
        /// flag's Color and configuration are kept with IsFlag true.
        /// </summary>
        public ParameterViewModel(IFlagConfiguration flagConfiguration)
        {
            Parameter = new Parameter
            {
                Key = flagConfiguration.Key,
                Value = flagConfiguration.Value
            };

            Color = flagConfiguration.Color;
            FlagConfiguration = flagConfiguration;
            IsFlag = true;
        }

        #endregion
        
        /// <summary>
        /// Compares references: true only when the given object is the same instance held in
        /// Parameter. It does not override object.Equals.
        /// </summary>
        public virtual bool Equals(IParameter parameter)
        {
            return Parameter == parameter;
        }

        /// <summary>
        /// Invalidate is an empty virtual hook run after the swap; subclasses overriding it see the
        /// new parameter.
        /// </summary>
        public virtual void SetParameter(IParameter parameter)
        {
            Parameter = parameter;
            Invalidate();
        }

        /// <summary>
        /// Writes the value without the Value change notification that the Value setter raises.
        /// </summary>
        public virtual void SetParameterValue(string value)
        {
            Parameter.Value = value;
        }

        public event EventHandler OnSelectedPropertyChanged;

        /// <summary>
        /// Clears the count so Count reads as DependencyProperty.UnsetValue until set again;
        /// OriginalCount is kept.
        /// </summary>
        public void InvalidateCount()
        {
            _count = null;
            NotifyPropertyChanged(nameof(Count));
        }

        public virtual void Invalidate() { }
    }
}
