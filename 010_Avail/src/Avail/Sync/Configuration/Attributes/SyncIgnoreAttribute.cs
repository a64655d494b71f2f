using System;

namespace Avail.Sync.Configuration.Attributes
{
    /// <summary>
    /// Use to flag property as needed by module/app but should not be stored or serialized
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple=false)]
    public class SyncIgnoreAttribute : Attribute
    {
        /// <summary>
        /// Marker with no data; only its presence on a property counts.
        /// </summary>
        public SyncIgnoreAttribute()
        {
        }
    }
}
