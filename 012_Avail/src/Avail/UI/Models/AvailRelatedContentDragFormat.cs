using System;
using System.Collections.Generic;

namespace Avail.UI.Models
{
    /// <summary>
    /// What a drag of content onto the related content area carries: the dragged content ids.
    /// </summary>
    [Serializable]
    public class AvailRelatedContentDragFormat
    {
        public List<Guid> ContentIds { get; set; } = new List<Guid>();
    }
}
