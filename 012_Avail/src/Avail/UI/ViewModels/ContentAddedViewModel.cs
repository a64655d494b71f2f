using System.Collections.Generic;

using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.ViewModels
{
    /// <seealso cref="Avail.UI.ViewModels.ViewModelBase" />
    public class ContentAddedViewModel : ViewModelBase
    {
        #region Public Properties

        #region List Properties

        /// <summary>
        /// Gets or sets the successful content.
        /// </summary>
        /// <value>
        /// The successful content.
        /// </value>
        public IList<ICreateContentResult> SuccessfulContent { get; set; }

        /// <summary>
        /// Gets or sets the duplicate content.
        /// </summary>
        /// <value>
        /// The duplicate content.
        /// </value>
        public IList<ICreateContentResult> DuplicateContent { get; set; }

        /// <summary>
        /// Gets or sets the locked content.
        /// </summary>
        /// <value>
        /// The locked content.
        /// </value>
        public IList<ICreateContentResult> LockedContent { get; set; }

        /// <summary>
        /// Gets or sets the failed content.
        /// </summary>
        /// <value>
        /// The failed content.
        /// </value>
        public IList<ICreateContentResult> FailedContent { get; set; }

        /// <summary>
        /// Gets or sets the Generic Directory Check Failed content.
        /// </summary>
        /// <value>
        /// The failed content.
        /// </value>
        public IList<ICreateContentResult> DirectoryAccessFailed { get; set; }

        #endregion List Properties

        #region Non-List Properties

        /// <summary>
        /// Gets or sets the excluded content.
        /// </summary>
        /// <value>
        /// The excluded content.
        /// </value>
        public ICreateContentResult UserExcludedContent { get; set; }

        /// <summary>
        /// Gets or sets the limited by plan content.
        /// </summary>
        /// <value>
        /// The limited by plan content.
        /// </value>
        public ICreateContentResult LimitedByPlanContent { get; set; }

        #endregion Non-List Properties

        #region Count Properties

        /// <summary>
        /// Gets or sets the read content count.
        /// </summary>
        /// <value>
        /// The read content count.
        /// </value>
        public int ReadContentCount { get; set; }

        /// <summary>
        /// Gets or sets the successful content count.
        /// </summary>
        /// <value>
        /// The successful content count.
        /// </value>
        public int SuccessfulContentCount { get; set; }

        /// <summary>
        /// Gets or sets the excluded content count.
        /// </summary>
        /// <value>
        /// The excluded content count.
        /// </value>
        public int ExcludedContentCount { get; set; }

        /// <summary>
        /// Gets or sets the failed content count.
        /// </summary>
        /// <value>
        /// The failed content count.
        /// </value>
        public int FailedContentCount { get; set; }

        /// <summary>
        /// Gets or sets the user excluded content count.
        /// </summary>
        /// <value>
        /// The user excluded content count.
        /// </value>
        public int UserExcludedContentCount { get; set; }

        /// <summary>
        /// Gets or sets the limited by plan content count.
        /// </summary>
        /// <value>
        /// The limited by plan content count.
        /// </value>
        public int LimitedByPlanContentCount { get; set; }

        #endregion Count Properties

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentAddedViewModel"/> class.
        /// </summary>
        public ContentAddedViewModel()
        {
        }

        #endregion Constructors
    }
}
