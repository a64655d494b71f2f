/*
 * Wraps an IParameterDefinition for binding, reading and writing Name and IsReserved straight
 * through to the wrapped object, and can build a fresh String-typed definition from the current
 * name.
 */
using System;
using Hydrogen.Net.Core.Models;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.ViewModels
{
    public class ParameterDefinitionViewModel : ViewModelBase
    {
        public string Name
        {
            get => _parameterDefinition.Name;
            set
            {
                _parameterDefinition.Name = value;

                NotifyPropertyChanged(nameof(Name));
            }
        }

        public string OriginalName { get; set; }

        public bool IsReserved
        {
            get => _parameterDefinition.IsReserved;
            set
            {
                _parameterDefinition.IsReserved = value;

                NotifyPropertyChanged(nameof(IsReserved));
            }
        }

        /// <summary>
        /// The private setter raises notifications for Name and IsReserved, since both read from
        /// the wrapped object.
        /// </summary>
        public IParameterDefinition ParameterDefinition
        {
            get => _parameterDefinition;
            private set
            {
                _parameterDefinition = value;

                NotifyPropertyChanged(nameof(Name));
                NotifyPropertyChanged(nameof(IsReserved));
            }
        }

        private IParameterDefinition _parameterDefinition;
        public ParameterDefinitionViewModel()
        {
            _parameterDefinition = new ParameterDefinition();
        }

        /// <summary>
        /// Keeps the passed instance rather than copying it, so edits through Name and IsReserved
        /// change it; a null argument makes those properties throw when read.
        /// </summary>
        public ParameterDefinitionViewModel(IParameterDefinition pd)
        {
            _parameterDefinition = pd;
        }

        /// <summary>
        /// Returns a new definition with a fresh Id, the current Name, both dates set to the UTC
        /// now, Datatype "String" and IsReserved false whatever the wrapped definition holds.
        /// </summary>
        public ParameterDefinition CreateParameterDefinition()
        {
            var param = new ParameterDefinition
            {
                Id = Guid.NewGuid(),
                Name = Name,
                DateCreated = DateTime.UtcNow,
                DateModified = DateTime.UtcNow,
                Datatype = "String",
                IsReserved = false,
            };

            return param;
        }

        public IParameterDefinition GetParameterDefintion()
        {
            return _parameterDefinition;
        }
    }
}
