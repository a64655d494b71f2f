/*
 * Groups metadata items under one owner name. Equality and hashing use only Owner, so two groups
 * with the same owner compare equal whatever items they hold. This is what lets a set of groups
 * keep one group per owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AVAIL.Infrastructure.Interfaces;

public class OwnersMetadata : IEquatable<OwnersMetadata>
{
    public string Owner { get; set; }
    /// <summary>
    /// Items compare by key, value and type, so an item equal to one already held is not added even
    /// when its User or dates differ.
    /// </summary>
    public HashSet<MetadataItem> Collection { get; set; } = new();

    public OwnersMetadata()
    {
    }

    public OwnersMetadata(string owner)
    {
        Owner = owner;
    }

    /// <summary>
    /// Copies each item, so the new group shares no MetadataItem with the source.
    /// </summary>
    public OwnersMetadata(OwnersMetadata other) : this()
    {
        Owner = other.Owner;

        foreach (var item in other.Collection)
        {
            Collection.Add(new MetadataItem(item));
        }
    }


    public void Add(MetadataItem item)
    {
        Collection.Add(item);
    }

    /// <summary>
    /// Returns the first item with that key in set enumeration order, or null if there is none.
    /// </summary>
    public MetadataItem Get(string key)
    {
        return Collection.FirstOrDefault(x => x.Key == key);
    }

    public int Count()
    {
        return Collection.Count();
    }

    public virtual bool Equals(OwnersMetadata other)
    {
        if (other is null)
        {
            return false;
        }

        if (Owner.Equals(other.Owner))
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

        if (obj is not OwnersMetadata metadata)
        {
            return false;
        }

        return Equals(metadata);
    }

    public override int GetHashCode()
    {
        return Owner.GetHashCode();
    }

    public static bool operator ==(OwnersMetadata item1, OwnersMetadata item2)
    {
        if ((object) item1 == null || (object) item2 == null)
        {
            return Object.Equals(item1, item2);
        }

        return item1.Equals(item2);
    }

    public static bool operator !=(OwnersMetadata item1, OwnersMetadata item2)
    {
        if ((object) item1 == null || (object) item2 == null)
        {
            return !Object.Equals(item1, item2);
        }

        return !item1.Equals(item2);
    }
}
