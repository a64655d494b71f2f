/*
 * Reports one item's OperationStatus together with its request id and content id.
 */
using System;

namespace AVAIL.Infrastructure.Models.Requests
{
    public class ElementStatus
    {
        public int RequestId { get; set; }
        public OperationStatus Status { get; set; }
        public Guid ContentId { get; set; }
    }
}
