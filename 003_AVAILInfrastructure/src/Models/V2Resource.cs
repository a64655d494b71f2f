using System;

namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// Abstract base giving each resource an id, optional created and modified times, and an Href
    /// that every subclass must compute.
    /// </summary>
    public abstract class V2Resource
    {
        public Guid Id { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        public abstract string Href { get; }
    }
}
