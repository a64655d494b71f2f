/*
 * Keeps metadata items grouped by owner name in a set that holds one group per owner, because
 * groups compare by owner alone. The typed Add, HasKey and Get calls all work on the group owned
 * by AVAIL. Add creates that group on first use and stores each value as text together with its
 * type's full name. Get turns the text back into the requested type through a TryParse method
 * found by reflection. Copying and equality reach down to the items, which compare by key, value
 * and type.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Interfaces;

public class Metadata : ICollection<OwnersMetadata>
{
    private HashSet<OwnersMetadata> _metadata { get; set; }

    /// <summary>
    /// Counts owner groups, not the items across them.
    /// </summary>
    public int Count => _metadata.Count;
    public bool IsReadOnly => false;

    public Metadata()
    {
        _metadata = new HashSet<OwnersMetadata>();
    }

    /// <summary>
    /// Makes a deep copy: every group and every item is rebuilt through its copy constructor, so
    /// changing the copy leaves the source untouched.
    /// </summary>
    public Metadata(Metadata other) : this()
    {
        foreach (var item in other)
        {
            _metadata.Add(new OwnersMetadata(item));
        }
    }

    /// <summary>
    /// A deep copy, as the copy constructor makes.
    /// </summary>
    public Metadata Copy()
    {
        return new Metadata(this);
    }

    /// <summary>
    /// Scans the groups one by one and returns null when no group has that owner.
    /// </summary>
    public OwnersMetadata ByOwner(string owner)
    {
        return _metadata.FirstOrDefault(x => x.Owner == owner);
    }

    public bool HasOwner(string owner)
    {
        var item = _metadata.FirstOrDefault(x => x.Owner == owner);
        return item is not null;
    }

    #region AVAIL.analytics plugin distribution api

    /// <summary>
    /// Add item to the metadata collection
    /// </summary>
    /// <param name="item"></param>
    public void Add(OwnersMetadata item)
    {
        // Follows set rules: if a group with the same owner already exists, this one and its items
        // are dropped, and the existing group stays unchanged.
        _metadata.Add(item);
    }

    /// <summary>
    /// Stores the number as text; for example, 42 becomes "42" tagged System.Int32, which
    /// Get&lt;int&gt; parses back.
    /// </summary>
    public void Add(string key, int value)
    {
        Add(key, Convert.ToString(value), typeof(int).FullName);
    }

    public void Add(string key, long value)
    {
        Add(key, Convert.ToString(value), typeof(long).FullName);
    }

    public void Add(string key, bool value)
    {
        Add(key, Convert.ToString(value), typeof(bool).FullName);
    }

    public bool HasKey(string key)
    {
        var availPackage = _metadata.FirstOrDefault(x => x.Owner == "AVAIL");

        if (availPackage == null)
        {
            availPackage = new OwnersMetadata
            {
                Owner = "AVAIL"
            };
        }

        var availItem = availPackage.Get(key);
        return availItem is not null;
    }

    #endregion

    /// <summary>
    /// An item with an existing key but a different value is kept alongside the old one, since
    /// items compare by key, value and type. The final set Add inserts a newly created group and is
    /// ignored when the group was already present.
    /// </summary>
    private void Add(string key, string value, string type)
    {
        var availPackage = _metadata.FirstOrDefault(x => x.Owner == "AVAIL");

        if (availPackage == null)
        {
            availPackage = new OwnersMetadata
            {
                Owner = "AVAIL"
            };
        }

        availPackage.Add(new MetadataItem
        {
            Key = key,
            Value = value,
            Type = type
        });

        _metadata.Add(availPackage);
    }

    /// <summary>
    /// Throws ArgumentException when the key is absent, including when no AVAIL group exists.
    /// Throws InvalidCastException when the text does not parse, as with Get&lt;int&gt; on "abc".
    /// When several items share the key, the first in set enumeration order is used.
    /// </summary>
    public T Get<T>(string key)
    {
        var availPackage = _metadata.FirstOrDefault(x => x.Owner == "AVAIL");

        if (availPackage == null)
        {
            availPackage = new OwnersMetadata
            {
                Owner = "AVAIL"
            };
        }

        var item = availPackage.Get(key);
        if (item is null)
        {
            // throw error if not found. Let the caller figure out how to handle it.
            throw new ArgumentException($"Key:{key} not found");
        }

        if (TryConvertValue<T>(item.Value, out var convertedValue))
        {
            return convertedValue;
        }

        throw new InvalidCastException($"Could not case Metadata.Value:{item.Value} to {typeof(T).FullName}");
    }

    /// <summary>
    /// Strings come back as stored. Any other type needs a public TryParse(string, out T) overload,
    /// as int, long, bool and Guid have; a type without one makes this return false.
    /// </summary>
    private static bool TryConvertValue<T>(string stringValue, out T convertedValue)
    {
        var type = typeof(T);

        if (type == typeof(string))
        {
            // when dealing with strings, we can avoid all of the expensive reflection code, speeding things up
            // by orders of magnitude.
            convertedValue = (T)Convert.ChangeType(stringValue, typeof(T));
            return true;
        }

        // For Nullable<T>, null or empty text yields null; otherwise parsing uses the underlying
        // type, so Get<int?> on "7" gives 7.
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
        {
            if (string.IsNullOrEmpty(stringValue))
            {
                convertedValue = default;
                return true;
            }

            type = new System.ComponentModel.NullableConverter(type).UnderlyingType;
        }

        var tryParseParamTypes = new Type[] {typeof(string), type.MakeByRefType()};
        var tryParseMethod = type.GetMethod("TryParse", tryParseParamTypes);
        if (tryParseMethod is null)
        {
            convertedValue = default;
            return false;
        }

        var tryParseParams = new object[] {stringValue, null};
        var convertSuccess = (bool) tryParseMethod.Invoke(null, tryParseParams);

        if (!convertSuccess)
        {
            convertedValue = default;
            return false;
        }

        // Reflection writes the out argument back into the array slot as a boxed value, and this
        // cast unboxes it, also into the nullable form.
        convertedValue = (T) tryParseParams[1];
        return true;
    }

    public void Clear()
    {
        _metadata.Clear();
    }

    public bool Contains(OwnersMetadata item)
    {
        return _metadata.Contains(item);
    }

    public void CopyTo(OwnersMetadata[] array, int arrayIndex)
    {
        _metadata.CopyTo(array, arrayIndex);
    }

    public bool Remove(OwnersMetadata item) => _metadata.Remove(item);

    public IEnumerator<OwnersMetadata> GetEnumerator() => _metadata.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => _metadata.GetEnumerator();

    /// <summary>
    /// Position follows the set's enumeration order, which HashSet does not define, and each access
    /// walks the set from the start.
    /// </summary>
    public OwnersMetadata this[int index] => _metadata.ElementAt(index);

    /// <summary>
    /// Owners must match first. Then each pair of same-owner groups needs equal item counts, and
    /// every item must appear in the other group, matched by key, value and type while ignoring
    /// User and dates. This is an overload and leaves object.Equals unchanged.
    /// </summary>
    public bool Equals(Metadata other) => _metadata.SetEquals(other._metadata)
        && _metadata.All(x => other.ByOwner(x.Owner) is { } o
            && x.Collection.Count() == o.Collection.Count()
            && x.Collection.All(i => o.Collection.Contains(i)));

    /// <summary>
    /// A missing owner or key makes the left side null, so in that case the result is true only
    /// when value is also null.
    /// </summary>
    public bool ContainsValue(string owner, string key, string value)
    {
        return _metadata.FirstOrDefault(x => x.Owner == owner)?.Collection.FirstOrDefault(x => x?.Key == key)?.Value == value;
    }
}
