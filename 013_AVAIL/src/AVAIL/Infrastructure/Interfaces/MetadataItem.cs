using System;

namespace AVAIL.Infrastructure.Interfaces;

/// <summary>
/// Equality uses Key, Value and Type only. All three must be non-null, or Equals and GetHashCode
/// throw.
/// </summary>
public class MetadataItem : IEquatable<MetadataItem>
{
    public string Key { get; set; }
    public string DisplayKey { get; set; }
    public string Type { get; set; }
    public string Value { get; set; }
    public DateTime DateCreated { get; set; }
    public DateTime DateModified { get; set; }
    public bool IsVisible { get; set; }
    public Guid User { get; set; }

    public MetadataItem()
    {
    }

    public MetadataItem(MetadataItem other) : this()
    {
        Key = other.Key;
        DisplayKey = other.DisplayKey;
        Type = other.Type;
        Value = other.Value;
        DateCreated = other.DateCreated;
        DateModified = other.DateModified;
        IsVisible = other.IsVisible;
        User = other.User;
    }

    public virtual bool Equals(MetadataItem other)
    {
        if (other is null)
        {
            return false;
        }

        // purposely exclude the `User` property from the definition of equals. There may be cases where the
        // user is different, but it's the same MetadataItem in terms of key, value, and type.
        if (Key.Equals(other.Key) && Value.Equals(other.Value) && Type.Equals(other.Type))
        {
            return true;
        }

        return false;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (obj is not MetadataItem item)
        {
            return false;
        }

        return Equals(item);
    }

    public override int GetHashCode()
    {
        // it's extremely unlikely for the individual hash codes to be exactly the same number, and therefore, even if two users
        // have different hash codes and those hashes are different here, there will still be equality.
        int hashCode = Key.GetHashCode() ^ Value.GetHashCode() ^ Type.GetHashCode();
        // Agrees with Equals. Equal items share key, value and type, so the XOR is the same, and
        // User and the dates never take part.
        return hashCode;
    }

    public static bool operator ==(MetadataItem item1, MetadataItem item2)
    {
        // The casts to object keep this from calling itself. Two nulls are equal, one null is not.
        if ((object) item1 == null || (object) item2 == null)
        {
            return Object.Equals(item1, item2);
        }

        return item1.Equals(item2);
    }

    public static bool operator !=(MetadataItem item1, MetadataItem item2)
    {
        if ((object) item1 == null || (object) item2 == null)
        {
            return !Object.Equals(item1, item2);
        }

        return !item1.Equals(item2);
    }
}
