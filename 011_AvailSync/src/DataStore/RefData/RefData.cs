using System;
using System.Runtime.Serialization;

namespace Avail.Sync.DataStore.RefData
{
    /// <summary>
    /// One entry of a reference list: the stored row key and its name. Two entries are equal when
    /// their keys are, so an entry read back from a queue file matches the list's own entry.
    /// </summary>
    [DataContract]
    public class RefData<T>
    {
        public RefData(Guid databaseKey, string name)
        {
            DatabaseKey = databaseKey;
            Name = name;
        }

        [DataMember]
        public Guid DatabaseKey { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as RefData<T>;
            return !ReferenceEquals(other, null) && other.DatabaseKey == DatabaseKey;
        }

        public override int GetHashCode()
        {
            return DatabaseKey.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }

        public static bool operator ==(RefData<T> left, RefData<T> right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        public static bool operator !=(RefData<T> left, RefData<T> right)
        {
            return !(left == right);
        }
    }
}
