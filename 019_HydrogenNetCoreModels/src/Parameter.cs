using AVAIL.Infrastructure.Interfaces;
using System;
using Newtonsoft.Json;
using Avail.Sync.Configuration.Attributes;

namespace Hydrogen.Net.Core.Models
{
    /// <summary>
    /// Equality and hashing use Key and Value, case-insensitively, and ignore Id, so two records
    /// with different Ids compare equal.
    /// </summary>
    [SyncObject("Parameter", "Id")]
    public class Parameter : DomainModel<Guid>, IParameter, IComparable<Parameter>, IEquatable<Parameter>
    {
        #region Constructors

        public Parameter()
        {

        }

        /// <summary>
        /// Creates a <see cref="Parameter"/> out of a <see cref="IParameter"/> interface reference.
        /// </summary>
        /// <param name="other">The <see cref="IParameter"/> reference to create a copy of.</param>
        public Parameter(IParameter other)
        {
            // Content, IsGlobal and Namespace are not copied here; Copy sets Namespace itself.
            DateCreated = other.DateCreated;
            DateModified = other.DateModified;
            Id = other.Id;
            Key = other.Key;
            Value = other.Value;
            ContentCount = other.ContentCount;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the associated <see cref="IContent"/> reference.
        /// </summary>
        [SyncObject("Content", "Id")]
        public virtual IContent Content { get; set; }

        /// <summary>
        /// Gets or sets the key (i.e. name) associated with the <see cref="IParameter"/>.
        /// </summary>
        public virtual string Key { get; set; }

        /// <summary>
        /// Gets or sets the value associated with the <see cref="IParameter"/>.
        /// </summary>
        public virtual string Value { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the <see cref="IParameter"/> will be associated with application settings.
        /// </summary>
        public virtual bool IsGlobal { get; set; }

        /// <summary>
        /// Gets or sets an object count associated with the <see cref="IParameter"/>.
        /// </summary>
        public virtual int ContentCount { get; set; }


        /// <summary>
        /// Gets the associated <see cref="IParameterNamespace"/>.
        /// </summary>
        [SyncObject("ParameterNamespace", "Id")]
        public virtual IParameterNamespace Namespace { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether this instance and another specified <see cref="Parameter" /> object have the same value.
        /// </summary>
        /// <param name="other">The <see cref="Parameter" /> to compare.</param>
        /// <returns><c>true</c> if the value of the <paramref name="other" /> parameter is the same as the value of this instance; otherwise, <c>false</c>.</returns>
        /// <remarks>Individually compares the <see cref="Key" /> and <see cref="Value" />;
        /// case insensitive</remarks>
        public virtual bool Equals(Parameter other)
        {
            // The comparison calls the overloaded operator, which falls through to object.Equals
            // for nulls and so avoids recursion.
            if (other == null)
            {
                return false;
            }

            // A null Key or Value matches only a null on the other side.
            if (Key?.ToLowerInvariant() == other.Key?.ToLowerInvariant() &&
                Value?.ToLowerInvariant() == other.Value?.ToLowerInvariant())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Override function that compares to object and determines whether or not they are the same
        /// value.
        /// </summary>
        /// <param name="obj">The parameter to compare.</param>
        /// <returns>A boolean value indicating whether the two objects are the same.</returns>
        /// <remarks>Converts the object into a <see cref="Parameter" /> object; otherwise, false.</remarks>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var parameter = obj as Parameter;
            if (parameter == null)
            {
                return false;
            }

            return Equals(parameter);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        /// <remarks>Overridden from the <see cref="DomainModel" /> class to return the hash code based on the
        /// <see cref="Parameter.Key" /> and <see cref="Parameter.Value" /> properties.</remarks>
        public override int GetHashCode()
        {
            // Lowercasing keeps the hash consistent with the case-insensitive Equals; XOR makes
            // ("a","b") and ("b","a") collide.
            return (Key?.ToLowerInvariant().GetHashCode() ?? 0) ^ (Value?.ToLowerInvariant().GetHashCode() ?? 0); 
        }

        /// <summary>
        /// Compares to <see cref="Parameter" /> objects for equality.
        /// </summary>
        /// <param name="param1">The first object to compare.</param>
        /// <param name="param2">The second object to compare.</param>
        /// <returns><c>true</c> if the values are equal; otherwise, <c>false</c>.</returns>
        public static bool operator ==(Parameter param1, Parameter param2)
        {
            // At least one side is null, so object.Equals is true only when both are null.
            if (((object)param1 == null) || ((object)param2 == null))
            {
                return object.Equals(param1, param2);
            }

            return param1.Equals(param2);
        }

        /// <summary>
        /// Compares to <see cref="Parameter" /> objects for inequality.
        /// </summary>
        /// <param name="param1">The first object to compare.</param>
        /// <param name="param2">The second object to compare.</param>
        /// <returns><c>true</c> if the values are not equal; otherwise, <c>false</c>.</returns>
        public static bool operator !=(Parameter param1, Parameter param2)
        {
            if (((object)param1 == null) || ((object)param2 == null))
            {
                return !object.Equals(param1, param2);
            }

            return !(param1.Equals(param2));
        }

        /// <summary>
        /// Shares Content and Namespace references with the original.
        /// </summary>
        public virtual IParameter ShallowCopy()
        {
            return (IParameter)MemberwiseClone();
        }

        #region IComparable implementation

        /// <summary>
        /// Compares two objects.
        /// </summary>
        /// <param name="other">The <see cref="Parameter" /> to compare against.</param>
        /// <returns>-1 if is less than the <see cref="Parameter" />, 0 if the same, or 1 if greater.</returns>
        /// <remarks>Sorts the associated values.</remarks>
        public virtual int CompareTo(Parameter other)
        {
            // Null sorts first. Unlike Equals, the ordering is case-sensitive and culture-based,
            // so CompareTo can be nonzero for equal parameters.
            if (other == null)
            {
                return 1;
            }

            if (Key != other.Key)
                return Key.CompareTo(other.Key);
            else
                return Value.CompareTo(other.Value);
        }

        #endregion

        public override string ToString()
        {
            return string.Format("Namespace: '{0}' | Key: '{1}' | Value: '{2}'", Namespace?.Id, Key, Value);
        }

        /// <summary>
        /// Namespace gets its own copy, while Content is left unset.
        /// </summary>
        public IParameter Copy()
        {
            return new Parameter(this) {Namespace = this.Namespace?.Copy()};
        }

        #endregion
    }
}
