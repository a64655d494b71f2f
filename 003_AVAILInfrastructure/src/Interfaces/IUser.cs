namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    /// <summary>
    /// A user of an account (plan).
    /// </summary>
    public interface IUser : IDomainModel<Guid>
    {
        string Email { get; set; }

        string FirstName { get; set; }

        string LastName { get; set; }

        string DisplayName { get; set; }

        string Role { get; set; }

        IPlan Plan { get; set; }
    }
}
