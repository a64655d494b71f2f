/*
 * Row of the Segment table. The nullable Guid and int properties map to columns that may hold
 * NULL, and every other column is non-nullable.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace Avail.Sync.DataStore
{
    [Table("Segment")]
    public class Segment
    {
        /// <summary>
        /// There is no Key attribute, so Entity Framework's naming convention takes SegmentID as
        /// the primary key.
        /// </summary>
        public Guid SegmentID { get; set; }
        public Guid? ActionTypeID { get; set; }
        public string AgentID { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string Data { get; set; }
        public Guid? DcsJobID { get; set; }
        public bool IsOutbound { get; set; }
        public Guid? ObjectKey { get; set; }
        public bool RemoveOnTransmit { get; set; }
        public Guid SegmentStatusID { get; set; }
        public Guid SegmentTypeID { get; set; }
        public int? Sequence { get; set; }
        public int? TransactionCount { get; set; }
        public Guid? TransactionID { get; set; }
        public string UserID { get; set; }
        public int? Version { get; set; }
    }
}
