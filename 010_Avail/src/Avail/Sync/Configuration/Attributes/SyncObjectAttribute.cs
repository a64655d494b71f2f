using System;
using System.Reflection;

namespace Avail.Sync.Configuration.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Interface, AllowMultiple = false)]
    public class SyncObjectAttribute : Attribute
    {
        #region Constructors
        
        public SyncObjectAttribute(string agentID, string identifier)
        {
            AgentID = agentID;
            Identifier = identifier;
        }
        
        #endregion


        #region Properties
        
        public string AgentID { get; private set; }
        
        public string Identifier { get; private set; }

        /// <summary>
        /// A type that has a method to generate Id's. The method must be static, take no parameters, and return a valid Id type.
        /// Use in conjunction with 'CustomIdGeneratorMethod'.  Otherwise, the DataSync engine will try to generate the Id's.
        /// </summary>
        public Type CustomIdGeneratorClass { get; set; }

        /// <summary>
        /// The custom Id generator method name.  Use in conjunction with 'CustomIdGeneratorClass'
        /// </summary>
        public String CustomIdGeneratorMethod { get; set; }

        /// <summary>
        /// Name of the Id property where to store the custom Id.  This is only required uses an interface with a Get Property to get its Sync Object Id.
        /// </summary>
        public string CustomIdProperty { get; set; }
        #endregion Properties
        
        #region Methods
        
        /// <summary>
        /// Returns null unless both the class and the method name are set.
        /// </summary>
        public object GenerateId()
        {
            if (CustomIdGeneratorClass == null || CustomIdGeneratorMethod == null)
            {
                return null;
            }
            
            // Finds public methods only, and throws AmbiguousMatchException if the name is
            // overloaded.
            MethodInfo idGeneratorMethod = CustomIdGeneratorClass.GetMethod(CustomIdGeneratorMethod);
            if (idGeneratorMethod == null)
            {
                throw new ArgumentException(string.Format("CustomIdGeneratorMethod {0} does not exist on CustomIdGeneratorClass {1}", CustomIdGeneratorMethod, CustomIdGeneratorClass));
            }

            if (idGeneratorMethod.ReturnType == typeof(void))
            {
                throw new Exception(string.Format("CustomeIdGeneratorClass {0} CustomIdGeneratorMethod {1} return void type", CustomIdGeneratorClass, CustomIdGeneratorMethod));
            }

            // Invoked with no arguments, so a method with parameters throws. Instance methods are
            // also accepted; they need a parameterless constructor and get a new instance on every
            // call.
            if (idGeneratorMethod.IsStatic)
            {
                return idGeneratorMethod.Invoke(null, null);
            }
            else
            {
                return idGeneratorMethod.Invoke(Activator.CreateInstance(CustomIdGeneratorClass), null);
            }
        }

        #endregion
    }
}
