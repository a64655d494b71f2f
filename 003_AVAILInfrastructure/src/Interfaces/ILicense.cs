namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    /// <summary>
    /// A license; IsLicensed is stored as its own value and is not derived from StartDate and
    /// StopDate.
    /// </summary>
    public interface ILicense
    {
        /// <summary>
        /// Gets or sets the unique license id.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the license's start date.
        /// </summary>
        /// <value>
        /// The start date.
        /// </value>
        DateTime StartDate { get; set; }

        /// <summary>
        /// Gets or sets the license's stop date.
        /// </summary>
        /// <value>
        /// The stop date.
        /// </value>
        DateTime StopDate { get; set; }

        /// <summary>
        /// Gets or sets the license Id in the Data Key.
        /// </summary>
        /// <value>
        /// The license id.
        /// </value>
        int LicenseId { get; set; }

        /// <summary>
        /// Gets or sets the TypeId in the Data key.
        /// </summary>
        /// <value>
        /// The type id.
        /// </value>
        int TypeId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is licensed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is licensed; otherwise, <c>false</c>.
        /// </value>
        bool IsLicensed { get; set; }
        
    }
}
