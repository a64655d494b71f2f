using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using System;

namespace Hydrogen.Net.Core.Models
{
  /// <summary>
  /// One filter rule: what field it applies to, the function, its parameter, and how it links to
  /// the filter before it.
  /// </summary>
  public class IndexFilter : IIndexFilter, IEquatable<IndexFilter>
  {
    /// <summary>
    /// Copies every field; a null source throws.
    /// </summary>
    public IndexFilter(IIndexFilter filter)
    {
      mType = filter.Type;
      mAppliesTo = filter.AppliesTo;
      mFunction = filter.Function;
      mParameter = filter.Parameter;
      PreviousAssociation = filter.PreviousAssociation;
      PreviousFunction = filter.PreviousFunction;
    }

    /// <summary>
    /// Defaults to excluding file names containing an empty parameter, no association, and Not as
    /// the previous function.
    /// </summary>
    public IndexFilter()
    {
      mType = FilterType.Exclude;
      mAppliesTo = FilterAppliesTo.Filenames;
      mFunction = FilterFunction.Containing;
      mParameter = string.Empty;
      PreviousAssociation = FilterAssociation.None;
      PreviousFunction = FilterFunction.Not;
    }

    #region Members

    FilterType mType;
    FilterAppliesTo mAppliesTo;
    FilterFunction mFunction;
    String mParameter;
    FilterAssociation mPreviousAssociation;
    FilterFunction mPreviousFunction;

    #endregion

    #region Properties

    /// <summary>
    /// If we are a filter that allows values to be included or excluded
    /// </summary>
    public FilterType Type
    {
      get { return mType; }
      set { mType = value; }
    }

    /// <summary>
    /// What part or field on the Content we are selecting on
    /// Everything, Name, Or IndexPath
    /// </summary>
    public FilterAppliesTo AppliesTo
    {
      get { return mAppliesTo; }
      set { mAppliesTo = value; }
    }

    /// <summary>
    /// The type of filter operation we are performing
    /// </summary>
    public FilterFunction Function
    {
      get { return mFunction; }
      set { mFunction = value; }
    }

    /// <summary>
    /// A value to be used as a parameter inside a filter action such as regex pattern
    /// </summary>
    public String Parameter
    {
      get { return mParameter; }
      set { mParameter = value; }
    }

    /// <summary>
    /// The operation to perform on the previous filter
    /// </summary>
    public FilterAssociation PreviousAssociation
    {
      get { return mPreviousAssociation; }
      set { mPreviousAssociation = value; }
    }

    /// <summary>
    /// The previous function used in a series of filter
    /// </summary>
    public FilterFunction PreviousFunction
    {
      get { return mPreviousFunction; }
      set { mPreviousFunction = value; }
    }
    #endregion

    #region Methods

    public virtual bool Equals(IndexFilter other)
    {
      if (other == null)
        return false;

      // PreviousFunction is not compared, so filters that differ only in it are equal.
      if (this.AppliesTo == other.AppliesTo
          && this.Function == other.Function
          && this.Parameter == other.Parameter
          && this.Type == other.Type
          && this.PreviousAssociation == other.PreviousAssociation)
      {
        return true;
      }

      return false;

    }

    public override bool Equals(Object obj)
    {
      if (obj == null)
        return false;

      IndexFilter filterObj = obj as IndexFilter;
      if (filterObj == null)
        return false;

      return Equals(filterObj);
    }

    public override int GetHashCode()
    {
      // Parameter set to null throws here. PreviousAssociation is compared in Equals but not
      // hashed, which still keeps equal filters on one hash.
      return this.AppliesTo.GetHashCode() ^ this.Function.GetHashCode() ^ this.Parameter.GetHashCode() ^ Type.GetHashCode();
    }

    public static bool operator ==(IndexFilter param1, IndexFilter param2)
    {
      // Casting to object avoids recursing into this operator; two nulls compare equal, one null
      // does not.
      if ((object)param1 == null || (object)param2 == null)
        return Object.Equals(param1, param2);

      return param1.Equals(param2);
    }

    public static bool operator !=(IndexFilter param1, IndexFilter param2)
    {
      if ((object)param1 == null || (object)param2 == null)
        return !Object.Equals(param1, param2);

      return !(param1.Equals(param2));
    }

    #endregion
  }
}
