/*
 * Names the content items whose virtualized thumbnails are to be deleted. Each item is tied to a
 * process, an account and a user.
 */
using System;
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Models
{
    public class DeleteVirtualizedThumbnailsJob
    {
		public DeleteVirtualizedThumbnailsJob(Guid processId, Guid accountId, Guid availUserId, List<Guid> contentIds)
		{
			ProcessId = processId;
			AccountId = accountId;
			AvailUserId = availUserId;
			// The list is stored by reference, so later changes made by the caller are seen here.
			ContentIds = contentIds;
        }

		public Guid ProcessId { get; set; }
		public Guid AccountId { get; set; }
		public Guid AvailUserId { get; set; }
		public List<Guid> ContentIds { get; set; }
	}
}
