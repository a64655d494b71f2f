/*
 * Adds a tag parameter list to a content search result: the constructor hands the source result's
 * page, page size, result size, results and paging state to the base, then stores the given list
 * reference.
 */
using System.Collections.Generic;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
    public class AdvancedContentSearchResult : ContentSearchResult, IAdvancedContentSearchResult
    {
        #region Properties

        public IList<IParameter> TagValues { get; private set; }

        #endregion

        #region Constructors

        public AdvancedContentSearchResult(ContentSearchResult searchResults, IList<IParameter> tagValues) :
            base(searchResults.Page, searchResults.PageSize, searchResults.ResultSize, searchResults.Results, searchResults.PagingState)
        {
            this.TagValues = tagValues;
        }

        #endregion
    }
}
