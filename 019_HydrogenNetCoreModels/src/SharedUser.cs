using System;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
    /// <summary>
    /// Identity is the Email alone, case-insensitive; other fields do not affect Equals.
    /// </summary>
    public class SharedUser : IEquatable<SharedUser>, ISharedUser
    {
        #region Properties

        /// <summary>
        /// Gets or sets the email address for the receiving <see cref="User" />.
        /// </summary>
        public virtual string Email { get; set; }

        /// <summary>
        /// Gets or sets the display name for the receiving <see cref="User" />.
        /// </summary>
        public virtual string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="SharedUser" /> status.
        /// </summary>
        public virtual ShareStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="SharePermissions" /> for the receiving <see cref="User" />.
        /// </summary>
        public virtual SharePermissions Permission { get; set; }
        
        /// <summary>
        /// Gets or sets the membership status of the <see cref="User"/>
        /// </summary>
        public virtual MemberType Membership { get; set; }

        /// <summary>
        /// Gets or sets whether this <see cref="User"/> is a group.
        /// </summary>
        public virtual bool IsGroup { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Permission"/> as a string value.
        /// </summary>
        /// <returns>A <see cref="string"/> representation of the <see cref="Permission"/> level.</returns>
        public virtual string PermissionStr
        {
            get { return this.Permission.ToString(); }
            // Unrecognised text becomes View rather than throwing.
            set { this.Permission = ParsePermission(value); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="SharedUser" /> class.
        /// </summary>
        public SharedUser() : this(string.Empty, false, ShareStatus.Awaiting, SharePermissions.View)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="SharedUser" /> class.
        /// </summary>
        /// <param name="email">The email address for the receiving <see cref="User" />.</param>
        /// <param name="status">The <see cref="ShareStatus" /> for the <see cref="SharedUser" />.</param>
        public SharedUser(string email, ShareStatus status) : this(email, false, status, SharePermissions.View)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="SharedUser" /> class.
        /// </summary>
        /// <param name="email">The email address for the receiving <see cref="User" />.</param>
        /// <param name="status">The <see cref="ShareStatus" /> for the <see cref="SharedUser" />.</param>
        /// <param name="permission">The <see cref="SharePermissions" /> for the <see cref="SharedUser" />.</param>
        public SharedUser(string email, ShareStatus status, SharePermissions permission) : this(email, false, status, permission)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="SharedUser" /> class.
        /// </summary>
        /// <param name="email">The email address for the receiving <see cref="User" />.</param>
        /// <param name="status">The <see cref="ShareStatus" /> for the <see cref="SharedUser" />.</param>
        public SharedUser(string email, bool isGroup, ShareStatus status) : this(email, isGroup, status, SharePermissions.View)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="SharedUser" /> class.
        /// </summary>
        /// <param name="email">The email address for the receiving <see cref="User" />.</param>
        /// <param name="status">The <see cref="ShareStatus" /> for the <see cref="SharedUser" />.</param>
        /// <param name="permission">The <see cref="SharePermissions" /> for the <see cref="SharedUser" />.</param>
        public SharedUser(string email, bool isGroup, ShareStatus status, SharePermissions permission)
        {
            Email = email;
            IsGroup = isGroup;
            Status = status;
            Permission = permission;
            // Every constructor starts the user as a Member.
            Membership = MemberType.Member;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Enum.TryParse here is case-sensitive and also accepts numeric strings.
        /// </summary>
        private SharePermissions ParsePermission(string permissionValue)
        {
            SharePermissions permission;
            if (!Enum.TryParse(permissionValue, out permission))
                permission = SharePermissions.View;

            return permission;
        }

        private MemberType ParseMember(string memberValue)
        {
            MemberType member;
            if (!Enum.TryParse(memberValue, out member))
                member = MemberType.Member;

            return member;
        }

        #region IEquatable

        /// <summary>
        /// Implementation of the <see cref="IEquatable{T}.Equals(T)" /> interface.
        /// </summary>
        /// <param name="other">The <see cref="SharedUser" /> to compare.</param>
        /// <returns><c>true</c> if the objects match completely; otherwise, <c>false</c>.</returns>
        /// <remarks>An area which is not always true is when comparing two instances with an 
        /// <see cref="SharedUser.Email" /> property an empty <see cref="string" /> value (i.e. <see cref="System.String.Empty" />).
        /// Comparing two <see cref="System.String" /> values that are empty will return a value of <c>true</c>. Therefore
        /// the only property to be evaluated is the <see cref="SharedUser.Email" />.</remarks>
        public bool Equals(SharedUser other)
        {
            // The comparison uses the overloaded operator, which handles null without recursion.
            if (other == null)
            {
                return false;
            }
            else if (string.Compare(this.Email, other.Email, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Equalities Overrides

        /// <summary>
        /// Override function that compares to object and determines whether or not they are the same
        /// value.
        /// </summary>
        /// <param name="obj">The parameter to compare.</param>
        /// <returns>A boolean value indicating whether the two objects are the same.</returns>
        /// <remarks>Converts the object into a <see cref="SharedUser" /> object; otherwise, false.
        /// Uses the <see cref="IEquatable.Equals(SharedUser)" /> function to validate.</remarks>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var item = obj as SharedUser;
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
        /// <remarks>The hash code is based on the <see cref="Email" /> property alone.</remarks>
        public override int GetHashCode()
        {
            // The hash uses the Email case-insensitively, matching Equals. A null Email hashes to zero.
            return Email == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(Email);
        }

        /// <summary>
        /// Compares to <see cref="SharedUser" /> objects for equality.
        /// </summary>
        /// <param name="sharedUser1">The first object to compare.</param>
        /// <param name="sharedUser2">The second object to compare.</param>
        /// <returns><c>true</c> if the values are equal; otherwise, <c>false</c>.</returns>
        /// <remarks>Uses the <see cref="IEquatable.Equals(SharedUser)" /> function to perform validation.</remarks>
        public static bool operator ==(SharedUser sharedUser1, SharedUser sharedUser2)
        {
            //Check for nulls before going ahead.
            if (((object)sharedUser1 == null) || ((object)sharedUser2 == null))
            {
                return object.Equals(sharedUser1, sharedUser2);
            }

            return sharedUser1.Equals(sharedUser2);
        }

        /// <summary>
        /// Compares to <see cref="SharedUser" /> objects for inequality.
        /// </summary>
        /// <param name="sharedUser1">The first object to compare.</param>
        /// <param name="sharedUser2">The second object to compare.</param>
        /// <returns><c>true</c> if the values are not equal; otherwise, <c>false</c>.</returns>
        /// <remarks>Uses the <see cref="IEquatable.Equals(SharedUser)" /> function to perform validation.</remarks>
        public static bool operator !=(SharedUser sharedUser1, SharedUser sharedUser2)
        {
            //Check for nulls before going ahead.
            if (((object)sharedUser1 == null) || ((object)sharedUser2 == null))
            {
                return !object.Equals(sharedUser1, sharedUser2);
            }

            return !(sharedUser1.Equals(sharedUser2));
        }

        #endregion

        #endregion
    }
}
