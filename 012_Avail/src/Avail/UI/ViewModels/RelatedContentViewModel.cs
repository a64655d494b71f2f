using System;
using AVAIL.Infrastructure.Models;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// A content item related to the one shown.
    /// </summary>
    public class RelatedContentViewModel : ViewModelBase
    {
        public RelatedContentViewModel(RelatedContent relatedContent)
        {
            RelatedContent = relatedContent;
        }

        public RelatedContent RelatedContent { get; }

        /// <summary>
        /// Id of the relationship.
        /// </summary>
        public Guid Id => RelatedContent.Id;

        public Guid ContentId => RelatedContent.ContentId;

        public string DisplayTitle => RelatedContent.DisplayTitle;
    }
}
