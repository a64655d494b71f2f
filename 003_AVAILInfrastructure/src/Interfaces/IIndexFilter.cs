namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// One step in a filter chain; PreviousAssociation and PreviousFunction say how it joins the
    /// filter before it.
    /// </summary>
    public interface IIndexFilter
    {
        /// <summary>
        /// Gets or sets the type for this filter.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        FilterType Type { get; set; }

        /// <summary>
        /// Gets or sets what this filter should be applied to.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        FilterAppliesTo AppliesTo { get; set; }

        /// <summary>
        /// Gets or sets the filter function for this filter.
        /// </summary>
        /// <value>
        /// The function.
        /// </value>
        FilterFunction Function { get; set; }

        /// <summary>
        /// Gets or sets the association of the previous filter.
        /// </summary>
        /// <value>
        /// The previous association.
        /// </value>
        FilterAssociation PreviousAssociation { get; set; }

        /// <summary>
        /// Gets or sets the previous function.
        /// </summary>
        /// <value>
        /// The previous function.
        /// </value>
        FilterFunction PreviousFunction { get; set; }

        /// <summary>
        /// Gets or sets the filter value.
        /// </summary>
        /// <value>
        /// The parameter.
        /// </value>
        string Parameter { get; set; }
    }
}
