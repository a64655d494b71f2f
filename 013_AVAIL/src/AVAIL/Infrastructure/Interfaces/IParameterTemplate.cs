using System.Collections;
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the behavior of a template used for defining search parameters.
    /// </summary>
    public interface IParameterTemplate
    {
        /// <summary>
        /// Gets or sets the ordered list of allowed search parameter keys.
        /// </summary>
        IList<IParameterTemplateItem> ParameterTemplateItems { get; set; }

        /// <summary>
        /// Gets or sets a value indicating wheather this `SearchParameterTemplate` should be used by all the search providers.
        /// </summary>
        bool IsAll { get; set; }

        /// <summary>
        /// Returns a new template holding copies of the items.
        /// </summary>
        IParameterTemplate Copy();
    }
}
