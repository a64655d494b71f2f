using AVAIL.Infrastructure.Interfaces;
using System;

namespace Hydrogen.Net.Core.Models
{
    /// <summary>
    /// Represents the authenticated user-context for the current session.
    /// </summary>
    public class User : DomainModel<Guid>, IUser, IEquatable<User>
    {
        public User()
        {
            Email = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            DisplayName = string.Empty;
            Role = string.Empty;
        }

        /// <summary>
        /// The cast throws if the IUser is not a DomainModel&lt;Guid&gt;.
        /// </summary>
        public User(IUser user) : base((DomainModel<Guid>)user)
        {
            Email = user.Email;
            FirstName = user.FirstName;
            LastName = user.LastName;
            Role = user.Role;
            Plan = user.Plan;
            DisplayName = user.DisplayName;
        }

        /// <summary>
        /// Implementation of the <see cref="IEquatable{T}.Equals(T)" /> interface.
        /// </summary>
        /// <param name="other">The <see cref="User" /> to compare.</param>
        /// <returns><c>true</c> if the objects match completely; otherwise, <c>false</c>.</returns>
        /// <remarks>Compares the <see cref="User.Email" />, <see cref="User.FirstName" /> and
        /// <see cref="User.LastName" /> properties.</remarks>
        public virtual bool Equals(User other)
        {
            if (other == null)
            {
                return false;
            }

            // The comparison is case-sensitive while GetHashCode lowercases; that stays consistent
            // because equal strings hash equally.
            if (Email == other.Email &&
                FirstName == other.FirstName &&
                LastName == other.LastName)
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
        /// <remarks>Converts the object into a <see cref="User" /> object; otherwise, false.
        /// Uses the <see cref="IEquatable.Equals(User)" /> function to validate.</remarks>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var item = obj as User;
            if (item == null)
            {
                return false;
            }

            return Equals(item);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        /// <remarks>Overridden from the <see cref="DomainModel" /> class to return the hash code based on the
        /// <see cref="User.Email" />, <see cref="User.FirstName" />, <see cref="User.LastName" />
        /// properties.</remarks>
        public override int GetHashCode()
        {
            // Throws if any name field is null, which the parameterless constructor avoids by
            // using empty strings.
            return Email.ToLowerInvariant().GetHashCode() ^
                FirstName.ToLowerInvariant().GetHashCode() ^
                LastName.ToLowerInvariant().GetHashCode();
        }

        /// <summary>
        /// Compares to <see cref="User" /> objects for equality.
        /// </summary>
        /// <param name="param1">The first object to compare.</param>
        /// <param name="param2">The second object to compare.</param>
        /// <returns><c>true</c> if the values are equal; otherwise, <c>false</c>.</returns>
        /// <remarks>Uses the <see cref="IEquatable.Equals(User)" /> function to perform validation.</remarks>
        public static bool operator ==(User param1, User param2)
        {
            //Check for nulls before going ahead.
            if (((object)param1 == null) || ((object)param2 == null))
            {
                return object.Equals(param1, param2);
            }

            return param1.Equals(param2);
        }

        /// <summary>
        /// Compares to <see cref="User" /> objects for inequality.
        /// </summary>
        /// <param name="param1">The first object to compare.</param>
        /// <param name="param2">The second object to compare.</param>
        /// <returns><c>true</c> if the values are not equal; otherwise, <c>false</c>.</returns>
        /// <remarks>Uses the <see cref="IEquatable.Equals(User)" /> function to perform validation.</remarks>
        public static bool operator !=(User param1, User param2)
        {
            //Check for nulls before going ahead.
            if (((object)param1 == null) || ((object)param2 == null))
            {
                return !object.Equals(param1, param2);
            }

            return !(param1.Equals(param2));
        }

        /// <summary>
        /// Gets/sets the unique identifier for the user.
        /// </summary>
        public override Guid Id { get => base.Id; set => base.Id = value; }

        /// <summary>
        /// Gets or sets the account associated email address.
        /// </summary>
        public virtual string Email { get; set; }

        /// <summary>
        /// Gets or sets the first name for the user.
        /// </summary>
        public virtual string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name for the user.
        /// </summary>
        public virtual string LastName { get; set; }

        /// <summary>
        /// Gets or sets the associated <see cref="Role" /> for the user.
        /// </summary>
        public virtual string Role { get; set; }

        /// <summary>
        /// Gets/sets the user's associated <see cref="IPlan" />.
        /// </summary>
        public virtual IPlan Plan { get; set; }

        /// <summary>
        /// Gets/sets the user display name.
        /// </summary>
        public virtual string DisplayName { get; set; }
    }
}
