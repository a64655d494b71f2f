/*
 * Data holders for palettes: a Palette with its owner, users and lenses; request bodies that
 * create or update a palette or add content or a user to it; and responses wrapping lists of
 * Palette or PaletteContent under Value. PaletteUser can be built from an IUser.
 */
using System;
using System.Collections.Generic;
using AVAIL.Infrastructure.Interfaces;

namespace AVAIL.Infrastructure.Models
{
    public class Palette
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public PaletteUser Owner { get; set; }
        /// <summary>
        /// Users and Lenses start as empty lists, so a new palette can be added to without a null
        /// check.
        /// </summary>
        public List<PaletteUser> Users { get; set; } = new List<PaletteUser>();
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }

        public List<Lens> Lenses { get; set; } = new List<Lens>();
    }

    public class PaletteAddContentRequest
    {
        public string Id { get; set; }
    }

    public class PaletteAddUserRequest
    {
        public string Id { get; set; }
    }

    public class PaletteContentResponse
    {
        public List<PaletteContent> Value { get; set; } = new List<PaletteContent>();
    }

    public class PaletteCreationRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class PaletteResponse
    {
        public List<Palette> Value { get; set; } = new List<Palette>();
    }

    public class PaletteUpdateRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class PaletteUser
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }

        public PaletteUser() { }

        public PaletteUser(IUser user)
        {
            // A null user throws NullReferenceException here, and the id is stored as its string
            // form.
            Id = user.Id.ToString();
            // A null or empty display name becomes "Group". For example, DisplayName "" gives Name
            // "Group", and "Ann" stays "Ann".
            Name = !String.IsNullOrEmpty(user.DisplayName) ? user.DisplayName : "Group";
            EmailAddress = user.Email;
        }
    }
}
