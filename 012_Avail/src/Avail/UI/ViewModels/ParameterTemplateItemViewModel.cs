/*
 * Wraps a parameter template item (key, sort order and shared flag) for data binding, together
 * with a list of string values. Both constructors run Init first, which creates the backing item
 * and the value collections. A hash set mirrors the observable list so that adding and removing
 * values can check membership cheaply. The list is exposed only through a read-only wrapper. A
 * string indexer reports a validation error for a blank key, and CreateParameterDefinition builds
 * a new string-typed definition from the key.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Hydrogen.Net.Core.Models;

namespace Avail.UI.ViewModels
{
    public class ParameterTemplateItemViewModel : ViewModelBase
    {
        private ParameterTemplateItem _parameterTemplateItem;
        private ReadOnlyObservableCollection<string> _paramValuesReadonly;
        private ObservableCollection<string> _paramValues;
        private HashSet<string> _paramValueLookup;

        public ParameterTemplateItemViewModel()
        {
            Init();
        }

        /// <summary>
        /// The call to this() runs Init before this body, so the collections exist when the values
        /// are added. The item that Init created is then replaced. The values are added without a
        /// duplicate check, so a repeated entry in the list appears twice in Values but only once
        /// in the set.
        /// </summary>
        public ParameterTemplateItemViewModel(string key, List<string> values, int order, bool isShared, bool readOnly) : this()
        {
            _parameterTemplateItem = new ParameterTemplateItem
            {
                Key = key,
                SortOrder = order,
                IsShared = isShared
            };

            foreach (var value in values)
            {
                _paramValueLookup.Add(value);
                _paramValues.Add(value);
            }

            IsReserved = readOnly;
        }

        public string Key
        {
            get => _parameterTemplateItem.Key;
            set
            {
                // Blank or whitespace input is ignored silently and keeps the previous key.
                // Setting the same non-blank key again still raises a change notice.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    _parameterTemplateItem.Key = value;
                    NotifyPropertyChanged("Key");
                }
            }
        }

        /// <summary>
        /// IsActive reads and writes the item's IsShared flag.
        /// </summary>
        public bool IsActive
        {
            get => _parameterTemplateItem.IsShared;
            set
            {
                if (_parameterTemplateItem.IsShared != value)
                {
                    _parameterTemplateItem.IsShared = value;
                    NotifyPropertyChanged("IsActive");
                }
            }
        }


        public int SortOrder
        {
            get => _parameterTemplateItem.SortOrder;
            set
            {
                if (_parameterTemplateItem.SortOrder != value)
                {
                    _parameterTemplateItem.SortOrder = value;
                    NotifyPropertyChanged("SortOrder");
                }
            }
        }

        public ReadOnlyObservableCollection<string> Values => _paramValuesReadonly;

        public bool IsReserved { get; set; }

        public string OriginalKey { get; set; }

        public void AddParameterValue(string value)
        {
            // The set check means adding "a" twice leaves a single "a" and raises one notice.
            if (!_paramValueLookup.Contains(value))
            {
                _paramValueLookup.Add(value);
                _paramValues.Add(value);
                NotifyPropertyChanged("Values");
            }
        }

        public void RemoveParameterValue(string value)
        {
            if (_paramValueLookup.Contains(value))
            {
                // Collection.Remove deletes only the first matching entry.
                _paramValues.Remove(value);
                _paramValueLookup.Remove(value);
                NotifyPropertyChanged("Values");
            }
        }

        /// <summary>
        /// The new modifier hides the base indexer. Null means the column is valid, so every column
        /// other than a blank Key returns null.
        /// </summary>
        public new string this[string columnName]
        {
            get
            {
                string error = null;

                if ("Key".Equals(columnName) && string.IsNullOrWhiteSpace(Key))
                {
                    error = "Key cannot be empty";
                }

                return error;
            }
        }

        public ParameterDefinition CreateParameterDefinition()
        {
            // Each call gets a fresh Guid and fresh timestamps. The values, sort order and shared
            // flag are not copied into the definition.
            var parameterDefinition = new ParameterDefinition
            {
                Id = System.Guid.NewGuid(),
                Name = Key,
                DateCreated = System.DateTime.UtcNow,
                DateModified = System.DateTime.UtcNow,
                Datatype = "String",
                IsReserved = false
            };

            return parameterDefinition;
        }

        private void Init()
        {
            _parameterTemplateItem = new ParameterTemplateItem();
            _paramValueLookup = new HashSet<string>();
            _paramValues = new ObservableCollection<string>();
            // The wrapper is a view over _paramValues, so adds and removes show through Values.
            _paramValuesReadonly = new ReadOnlyObservableCollection<string>(_paramValues);
        }
    }
}
