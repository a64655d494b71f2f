/*
 * Key/value parameter types that compare equal when key and value match without regard to case; Id
 * is ignored. Hash code and the == and != operators follow the same rule. Sorting is by key, then
 * value. Two variants add a grouping type or a Revit ElementFilter, which equality ignores.
 * Copying is done by copy constructors or by ShallowCopy.
 */
using System;
using Avail.RevitPlugin.UI.Enums;
using Autodesk.Revit.DB;

namespace Avail.RevitPlugin.UI.Models;

public interface IRevitParameter : IEquatable<IRevitParameter>, IComparable<IRevitParameter>
{
    int Id { get; set; }
    string Key { get; set; }
    string Value { get; set; }

    IRevitParameter ShallowCopy();
}

public interface IGroupingParameter : IRevitParameter
{
    GroupingType GroupingType { get; set; }
}

public interface IQueryableParameter : IRevitParameter
{
    ElementFilter Query { get; set; }
}

public class RevitParameter : IRevitParameter
{
    public virtual int Id { get; set; }
    public virtual string Key { get; set; }
    public virtual string Value { get; set; }

    public RevitParameter()
    {

    }

    public RevitParameter(int id, string key, string value)
    {
        this.Id = id;
        this.Key = key;
        this.Value = value;
    }

    public RevitParameter(IRevitParameter other)
    {
        this.Id = other.Id;
        this.Key = other.Key;
        this.Value = other.Value;
    }

    /// <summary>
    /// Lowercases both sides, so ("Width","10") with Id 1 equals ("WIDTH","10") with Id 7.
    /// </summary>
    public virtual bool Equals(IRevitParameter other)
    {
        if (other == null) return false;
        if (Key.ToLowerInvariant() == other.Key.ToLowerInvariant()
            && Value.ToLowerInvariant() == other.Value.ToLowerInvariant())
            return true;
        else
            return false;
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return false;
        var objAsRevitParameter = obj as IRevitParameter;
        if (objAsRevitParameter == null) return false;
        else return Equals(objAsRevitParameter);
    }

    /// <summary>
    /// Built from the same lowercased strings as Equals, so equal parameters always hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return Key.ToLowerInvariant().GetHashCode() ^ Value.ToLowerInvariant().GetHashCode();
    }

    /// <summary>
    /// Casting to object avoids calling this operator recursively; Object.Equals gives true when
    /// both are null and false when only one is.
    /// </summary>
    public static bool operator ==(RevitParameter param1, RevitParameter param2)
    {
        if ((object)param1 == null || ((object)param2) == null)
            return Object.Equals(param1, param2);

        return param1.Equals(param2);
    }

    public static bool operator !=(RevitParameter param1, RevitParameter param2)
    {
        // These null tests go through the == operator above, which handles null operands itself.
        if (param1 == null || param2 == null)
            return !Object.Equals(param1, param2);

        return !(param1.Equals(param2));
    }

    /// <summary>
    /// MemberwiseClone keeps the runtime type and copies field values, so a QueryableParameter copy
    /// shares its Query object.
    /// </summary>
    public virtual IRevitParameter ShallowCopy()
    {
        return (IRevitParameter)this.MemberwiseClone();
    }

    /// <summary>
    /// A null other sorts first. Unlike Equals, this comparison is case-sensitive, so "a" and "A"
    /// are equal yet compare non-zero.
    /// </summary>
    public virtual int CompareTo(IRevitParameter other)
    {
        if (other == null) return 1;
        if (this.Key != other.Key)
            return this.Key.CompareTo(other.Key);
        else
            return this.Value.CompareTo(other.Value);
    }
}

public class GroupingParameter : RevitParameter, IGroupingParameter
{
    public virtual GroupingType GroupingType { get; set; }

    public GroupingParameter(int id, string key, string value, GroupingType groupingType) : base(id, key, value)
    {
        this.GroupingType = groupingType;
    }

    public GroupingParameter(IGroupingParameter other) : base(other)
    {
        this.GroupingType = other.GroupingType;
    }
}

public class QueryableParameter : RevitParameter, IQueryableParameter
{
    public virtual ElementFilter Query { get; set; }

    public QueryableParameter(int id, string key, string value, ElementFilter query) : base(id, key, value)
    {
        this.Query = query;
    }

    public QueryableParameter(IQueryableParameter other) : base(other)
    {
        this.Query = other.Query;
    }
}
