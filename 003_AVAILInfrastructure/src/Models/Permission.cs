/*
 * Pairs JSON "resource" strings with "actions" strings to describe what may be done where.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AVAIL.Infrastructure.Models
{
	public struct Permission
	{
		[JsonProperty("resource")]
		public ICollection<string> Resource { get; set; }

		[JsonProperty("actions")]
		public ICollection<string> Action { get; set; }
	}
}
