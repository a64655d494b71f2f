using System.Collections.Generic;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Related content items are the same when their relationship ids are.
    /// </summary>
    public class ContentRelationshipViewModelComparer : IEqualityComparer<RelatedContentViewModel>
    {
        public bool Equals(RelatedContentViewModel x, RelatedContentViewModel y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.Id == y.Id;
        }

        public int GetHashCode(RelatedContentViewModel obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
