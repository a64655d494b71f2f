using System;

namespace Avail.Sync.Configuration.Attributes
{
    /// <summary>
    /// This Attribute is used to specify the Serializer used when serializing a property of a SyncObject.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class SyncObjectPropertyAttribute : Attribute
    {
        #region Constructors
        
        /// <summary>
        /// Custom attribute to specify the serializer type for a Sync Object Property. 
        /// </summary>
        /// <param name="serializerType">Valid serializer type or null if no special serializer needed.</param>
        public SyncObjectPropertyAttribute(Type serializerType)
        {
            // The interface is matched by simple name, so any interface called ISerializer passes,
            // whatever its namespace.
            if (null != serializerType && null == serializerType.GetInterface("ISerializer"))
            {
                throw new ArgumentException(string.Format("Type: {0} does not implement ISerializer", serializerType.FullName));
            }
            SerializerType = serializerType;
        }
        
        #endregion
        
        #region Properties

        public Type SerializerType { get; private set; }

        /// <summary>
        /// Returns an instance of the serializer.  
        /// </summary>
        public ISerializer Serializer()
        {
            // A new instance on every call, which needs a public parameterless constructor. The
            // result is null if the created object is not this ISerializer.
            ISerializer result = Activator.CreateInstance(SerializerType) as ISerializer;
            
            return result;
        }

        #endregion Properties
    }
}
