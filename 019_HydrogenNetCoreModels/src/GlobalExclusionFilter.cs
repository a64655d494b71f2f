/*
 * Describes an exclusion filter together with its id, its author and a description, stored in
 * private fields. A new instance starts with a default IndexFilter, a fresh FilterId, Guid.Empty
 * as author id, DateTime.MinValue as creation date and an empty description, while AuthName and
 * AuthEmail start null. Equality checks the filter, the id, the author id and the description, and
 * leaves out name, email and date.
 */
using System;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
  public class GlobalExclusionFilter : IGlobalExclusionFilter
  {
    #region Members

    IIndexFilter mFilter;
    Guid mFilterId;
    Guid mAuthor;
    string mAuthName;
    string mAuthEmail;
    DateTime mDateCreated;
    string mDescription;

    #endregion

    #region Constructors
    public GlobalExclusionFilter()
    {
      mFilter = new IndexFilter();
      mFilterId = Guid.NewGuid();
      mAuthor = Guid.Empty;
      mDateCreated = DateTime.MinValue;
      mDescription = string.Empty;
    }

    #endregion

    #region Properties

    public IIndexFilter Filter
    {
      get { return mFilter; }
      set { mFilter = value; }
    }

    public Guid FilterId
    {
      get { return mFilterId; }
      set { mFilterId = value; }
    }

    public Guid AuthId
    {
      get { return mAuthor; }
      set { mAuthor = value; }
    }

    public string AuthName
    {
      get { return mAuthName; }
      set { mAuthName = value; }
    }

    public string AuthEmail
    {
      get { return mAuthEmail; }
      set { mAuthEmail = value; }
    }

    public DateTime DateCreated
    {
      get { return mDateCreated; }
      set { mDateCreated = value; }
    }

    public string Description
    {
      get { return mDescription; }
      set { mDescription = value; }
    }

    #endregion

    #region Methods

    public virtual bool Equals(GlobalExclusionFilter other)
    {
      if (other == null)
        return false;

      // Filter is typed as IIndexFilter, so == here compares references, and IndexFilter's own
      // operator is not used. Two instances holding equal but separate filters therefore compare
      // unequal.
      if (this.Filter == other.Filter
          && this.FilterId == other.FilterId
          && this.AuthId == other.AuthId
          && this.Description.Equals(other.Description))
      {
        return true;
      }

      return false;
    }

    public override bool Equals(Object obj)
    {
      if (obj == null)
        return false;

      GlobalExclusionFilter filterGroupObj = obj as GlobalExclusionFilter;
      if (filterGroupObj == null)
        return false;

      return Equals(filterGroupObj);
    }

    public override int GetHashCode()
    {
      // XOR of the FilterId and AuthId hashes. Both fields take part in Equals, so equal instances
      // always hash alike.
      return this.FilterId.GetHashCode() ^ this.AuthId.GetHashCode();
    }

    #endregion

    #region Operators
    public static bool operator ==(GlobalExclusionFilter param1, GlobalExclusionFilter param2)
    {
      // When either side is null, Object.Equals is true only if both are null. This avoids calling
      // Equals on a null reference.
      if ((object)param1 == null || (object)param2 == null)
        return Object.Equals(param1, param2);

      return param1.Equals(param2);
    }

    public static bool operator !=(GlobalExclusionFilter param1, GlobalExclusionFilter param2)
    {
      if ((object)param1 == null || (object)param2 == null)
        return !Object.Equals(param1, param2);

      return !(param1.Equals(param2));
    }
    #endregion
  }
}
