/*
 * Holds a queued job whose JSON payload is stored with its type name for later rebuilding.
 */
using Newtonsoft.Json;
using System;

namespace Hydrogen.Net.Core.Models
{
    public class Job
    {
        public Guid JobId { get; set; }

        public string PayloadType { get; set; }

        public string Payload { get; set; }

        /// <summary>
        /// Type.GetType returns null for a name it cannot resolve, and CreateInstance then throws.
        /// A type outside the calling assembly and mscorlib needs an assembly-qualified name.
        /// </summary>
        public object GetObject()
        {
            // Assume it has a parameterless ctor
            var obj = Activator.CreateInstance(Type.GetType(this.PayloadType));
            // The created instance only supplies the runtime type; Json.NET builds a fresh object
            // from Payload.
            obj = JsonConvert.DeserializeObject(Payload, obj.GetType());
            return obj;
        }
    }
}
