/*
 * Template made of parameter template items plus an IsAll flag. The copy constructor and Copy make
 * a deep copy: a new list filled with each item's Copy(), and the same IsAll.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Models
{
    public partial class ParameterTemplate : IEquatable<ParameterTemplate>, IParameterTemplate
    {
        /// <summary>
        /// JSON handling of this interface-typed list goes through ConcreteListTypeConverter, with
        /// ParameterTemplateItem as its second type argument.
        /// </summary>
        [JsonConverter(typeof(ConcreteListTypeConverter<IParameterTemplateItem, ParameterTemplateItem>))]
        public IList<IParameterTemplateItem> ParameterTemplateItems { get; set; }

        public bool IsAll { get; set; }

        public ParameterTemplate()
        {
            ParameterTemplateItems = new List<IParameterTemplateItem>();
            IsAll = false;
        }
        public ParameterTemplate(ParameterTemplate parameterTemplate)
        {
            IsAll = parameterTemplate.IsAll;
            ParameterTemplateItems = new List<IParameterTemplateItem>();
            // The source template and its item list must not be null, since they are read and
            // looped over directly.
            foreach (IParameterTemplateItem item in parameterTemplate.ParameterTemplateItems)
            {
                ParameterTemplateItems.Add(item.Copy());
            }
        }

        public IParameterTemplate Copy()
        {
            return new ParameterTemplate(this);
        }
    }
}
