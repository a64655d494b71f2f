/*
 * Represents a parameter namespace as a Guid-keyed domain model that sync tracks by its Id. It
 * adds no fields of its own, so copying relies entirely on the base copy constructor.
 */
using AVAIL.Infrastructure.Interfaces;
using System;
using Avail.Sync.Configuration.Attributes;

namespace Hydrogen.Net.Core.Models
{
    [SyncObject("ParameterNamespace", "Id")]
    public class ParameterNamespace : DomainModel<Guid>, IParameterNamespace
    {
        #region Constructors

        public ParameterNamespace()
        {
        }
        
        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="parameterNamespace">The <see cref="ParameterNamespace"/> to copy.</param>
        public ParameterNamespace(ParameterNamespace parameterNamespace) : base(parameterNamespace)
        {

        }

        #endregion
        #region Methods

        /// <summary>
        /// Builds the copy through the copy constructor, so it carries exactly what the base
        /// constructor copies.
        /// </summary>
        public IParameterNamespace Copy()
        {
            return new ParameterNamespace(this);
        }

        #endregion
    }
}
