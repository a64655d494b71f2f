/*
 * Row of the RegisteredApplications table keyed by RegisterID, pairing an application ID with
 * string user ID and password columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Avail.Sync.DataStore
{
    [Table("RegisteredApplications")]
    public class RegisteredApplication
    {
        [Key]
        public Guid RegisterID { get; set; }
        public Guid ApplicationID { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
    }
}
