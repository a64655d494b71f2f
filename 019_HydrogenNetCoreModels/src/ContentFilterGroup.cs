/*
 * Groups a list of index filters with an include or exclude type and an association to the group
 * before it, and gives groups value equality. Equality needs the same association and type, and
 * filters that ItemsEqual accepts as equal. GetHashCode combines the filters, the association and
 * the type. Both operators handle null on either side before calling Equals. The interface view of
 * Filters returns the same list, typed as IEnumerable<IIndexFilter>.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hydrogen.Net.Core.Models
{
  public class ContentFilterGroup : IContentFilterGroup
  {


    [JsonIgnore]
    IEnumerable<IIndexFilter> IContentFilterGroup.Filters { get => Filters; }
    
    public List<IndexFilter> Filters { get; set; }
    
    public FilterAssociation PreviousGroupAssociation { get; set; }


    public FilterType Type { get; set; }

    /// <summary>
    /// Checks if the filter is empty
    /// Use this if you don't want an empty filter adding additional processing
    /// </summary>
    public bool IsEmpty { get { return !Filters.Any(); } }

    /// <summary>
    /// Appends rather than replaces: each filter is copied into a new IndexFilter and added to the
    /// current list, so two calls with the same input double the entries. A null argument throws
    /// when the loop starts.
    /// </summary>
    public void SetFilters(IEnumerable<IIndexFilter> filters)
    {
      foreach (var filter in filters) {
        Filters.Add(new IndexFilter(filter));
      }
    }

    /// <summary>
    /// A new group has no filters, so IsEmpty is true, no association with a previous group, and
    /// type Include.
    /// </summary>
    public ContentFilterGroup ()
    {
      this.Filters = new List<IndexFilter>();
      this.PreviousGroupAssociation = FilterAssociation.None;
      this.Type = FilterType.Include;
    }

    public virtual bool Equals(ContentFilterGroup other)
    {
      if (other == null)
        return false;

      if (PreviousGroupAssociation == other.PreviousGroupAssociation
          && Type == other.Type
          && Filters.ItemsEqual(other.Filters))
      {
        return true;
      }

      return false;
    }

    public override bool Equals(Object obj)
    {
      if (obj == null)
        return false;

      ContentFilterGroup filterGroupObj = obj as ContentFilterGroup;
      if (filterGroupObj == null)
        return false;

      return Equals(filterGroupObj);
    }

    public override int GetHashCode()
    {
      int hashCode = -1145315958;
      // The filters are hashed by their distinct items regardless of order, so two equal groups
      // with different list instances get the same hash code.
      hashCode = hashCode * -1521134295 + (Filters ?? new List<IndexFilter>()).Distinct().Aggregate(0, (h, f) => h ^ (f?.GetHashCode() ?? 0));
      hashCode = hashCode * -1521134295 + PreviousGroupAssociation.GetHashCode();
      hashCode = hashCode * -1521134295 + Type.GetHashCode();
      return hashCode;
    }

    public static bool operator ==(ContentFilterGroup param1, ContentFilterGroup param2)
    {
      // When either side is null, Object.Equals is true only if both are null, so null == null is
      // true and null == group is false without calling Equals on a null reference.
      if ((object)param1 == null || (object)param2 == null)
        return Object.Equals(param1, param2);

      return param1.Equals(param2);
    }

    public static bool operator !=(ContentFilterGroup param1, ContentFilterGroup param2)
    {
      if ((object)param1 == null || (object)param2 == null)
        return !Object.Equals(param1, param2);

      return !(param1.Equals(param2));
    }
  }
}
