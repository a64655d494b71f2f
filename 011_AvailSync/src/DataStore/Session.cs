/*
 * Row of the Session table recording a user's last activity time; by convention ID is its key.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace Avail.Sync.DataStore
{
    [Table("Session")]
    public class Session
    {
        public Guid ID { get; set; }
        public DateTime LastTouch { get; set; }
        public string UserID { get; set; }
    }
}
