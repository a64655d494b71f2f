using System;

namespace Avail.Sync.DataStore.RefData
{
    /// <summary>
    /// One changed property: its name and its new value as text. Two changes are equal when both
    /// name and value are; comparing by name alone is done with the key-based set helpers.
    /// </summary>
    public class Change
    {
        public Change(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; private set; }

        public string Value { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as Change;
            return other != null && string.Equals(Key, other.Key) && string.Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            return (Key ?? String.Empty).GetHashCode() ^ (Value ?? String.Empty).GetHashCode();
        }
    }
}
