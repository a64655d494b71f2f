using System.Collections.Generic;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// This class is used to compare a list of <see cref="ParameterViewModel"/> including their sort order.  
    /// </summary>
    /// <remarks>
    /// Within an Except or Intersect call to LINQ, all other criteria is going to be ignored
    /// and just the Key, the Value and the SortOrder properties are going to be compared.
    /// </remarks>
    public class ParameterViewModelSortComparer : IEqualityComparer<ParameterViewModel>
    {
        /// <summary>
        /// Key and Value must be non-null, or Equals and GetHashCode throw.
        /// </summary>
        public bool Equals(ParameterViewModel x, ParameterViewModel y)
        {
            if (x == null && y == null) return true;

            if (x == null || y == null) return false;

            // Items that match on Key and Value but differ in SortOrder count as different.
            if (x.Key.Equals(y.Key) && x.Value.Equals(y.Value))
            {
                if (x.SortOrder.Equals(y.SortOrder))
                    return true;
            }

            return false;
        }

        public int GetHashCode(ParameterViewModel obj)
        {
            // XOR ignores the order of the fields, so Key "a" with Value "b" hashes the same as
            // Key "b" with Value "a"; Equals still tells them apart.
            var hashCode = obj.Key.GetHashCode()
                    ^ obj.Value.GetHashCode()
                    ^ obj.SortOrder.GetHashCode();
            return hashCode;
        }
    }
    /// <summary>
    /// This class is used to compare a list of <see cref="ParameterViewModel"/> without any concern for order.  
    /// </summary>
    /// <remarks>
    /// Within an Except or Intersect call to LINQ, all other criteria is going to be ignored
    /// and just the Key and the Value properties are going to be compared.
    /// </remarks>
    public class ParameterViewModelComparer : IEqualityComparer<ParameterViewModel>
    {
        public bool Equals(ParameterViewModel x, ParameterViewModel y)
        {
            if (x == null && y == null) return true;

            if (x == null || y == null) return false;

            if (x.Key.Equals(y.Key) && x.Value.Equals(y.Value))
                return true;

            return false;
        }

        public int GetHashCode(ParameterViewModel obj)
        {
            // Key and Value must be non-null, or this throws.
            var hashCode = obj.Key.GetHashCode() ^ obj.Value.GetHashCode();
            return hashCode;
        }
    }
}
