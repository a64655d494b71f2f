using Avail.Sync.Serializers;
using System;

namespace Avail.Sync
{
    /// <summary>
    /// Interface for implementing the needed Object providers for the desired objects to be sync'd
    /// </summary>
    public abstract class ObjectProvider<T> : IObjectProvider
    {
        /// <summary>
        /// Retreive the satisfying the passed identifier
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public abstract T GetEnityById(object id);

        /// <summary>
        /// Save the object entity passed
        /// </summary>
        /// <param name="object"></param>
        public abstract void SaveOrUpdateObject(T @object, object id);

        /// <summary>
        /// Subclasses implement removal of the entity with the given identifier.
        /// </summary>
        public abstract void DeleteEntityById(object id);

        /// <summary>
        /// Untyped entry point that forwards to the typed GetEnityById.
        /// </summary>
        public object GetObjectById(object id)
        {
            return GetEnityById(id);
        }

        public void SaveOrUpdateObject(object @object, object id)
        {
            // A null object fails this type check, and the message then throws
            // NullReferenceException from GetType instead of ArgumentException.
            if (!(@object is T))
                throw new ArgumentException(string.Format(
                    "Invalid argument.  Expected object of type {0}, got object of type {1}.",
                    typeof(T).FullName,
                    @object.GetType().FullName));

            SaveOrUpdateObject((T)@object, id);

        }

        /// <summary>
        /// Untyped entry point that forwards to the typed DeleteEntityById.
        /// </summary>
        public void DeleteObjectById(object id)
        {
            DeleteEntityById(id);
        }
    }
}
