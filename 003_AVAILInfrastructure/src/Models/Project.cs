/*
 * Plain settings record for one project, carrying account, naming, display, unit and connection
 * values.
 */
using System;
using System.Runtime.Serialization;
namespace AVAIL.Infrastructure.Models
{
    #region Classes
    /// <summary>
    /// Each property has a distinct DataMember order from 1 to 16. A new member should take the
    /// next unused number so the existing positions keep their place.
    /// </summary>
    public class Project
    {
        /// <summary>
        /// The account id is an int here, unlike the Guid account ids that Permissions formats.
        /// </summary>
        [DataMember(Order = 1)]
        public int AccountId { get; set; }
        [DataMember(Order = 2)]
        public string Name { get; set; }
        [DataMember(Order = 3)]
        public String Description { get; set; }
        [DataMember(Order = 4)]
        public DateTime DateModified { get; set; }
        [DataMember(Order = 5)]
        public string Identifier { get; set; }
        [DataMember(Order = 6)]
        public int Units { get; set; }
        [DataMember(Order = 7)]
        public string ElevationScene { get; set; }
        [DataMember(Order = 8)]
        public string UnitSystem { get; set; }
        [DataMember(Order = 9)]
        public bool WrapPresentations { get; set; }
        [DataMember(Order = 10)]
        public bool AutoScaleImages { get; set; }
        [DataMember(Order = 11)]
        public bool HideUnitIcons { get; set; }

        [DataMember(Order = 12)]
        public Guid PluginId { get; set; }

        [DataMember(Order = 13)]
        public int Port { get; set; }

        [DataMember(Order = 14)]
        public string HostAddress { get; set; }

        [DataMember(Order = 15)]
        public bool AllowMultipleClients { get; set; }

        [DataMember(Order = 16)]
        public string Revision { get; set; }
    }
    #endregion
}
