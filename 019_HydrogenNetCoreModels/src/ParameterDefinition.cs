/*
 * Entity for a named parameter with a datatype and a reserved flag. It keeps a lower-cased copy of
 * the name in step with Name.
 */
using System;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
    public class ParameterDefinition : DomainModel<Guid>, IParameterDefinition
    {
        public virtual string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
                // Name must not be set to null, since ToLowerInvariant is called on it. Setting
                // "Color" stores "color" in Name_Lowered.
                m_nameLowered = value.ToLowerInvariant();
            }
        }

        public virtual string Name_Lowered
        {
            get { return m_nameLowered; }
            // A subclass can set the lowered value directly, which does not change Name.
            protected set { m_nameLowered = value; }
        }

        public virtual string Datatype { get; set; }

        public virtual bool IsReserved { get; set; }
        
        public ParameterDefinition() : base() { }

        private string m_name;
        private string m_nameLowered;
    }

}
