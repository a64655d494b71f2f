/*
 * Row of the DcsJob table keyed by ID; the status and type columns are bare Guids with no
 * navigation properties tying them to other tables.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Avail.Sync.DataStore
{
    [Table("DcsJob")]
    public class DcsJob
    {
        [Key]
        public Guid ID { get; set; }
        public Guid BITSJobID { get; set; }
        public DateTime CreateTimeStamp { get; set; }
        public Guid StatusID { get; set; }
        public Guid TypeID { get; set; }
    }
}
