/*
 * Gives a path string for a given vendor and type, under an id.
 */
using System;

namespace Hydrogen.Net.Core.Models
{
	public class DynamicPath : AVAIL.Infrastructure.Interfaces.IDynamicPath
	{
		public Guid Id { get; set; }
		public string Vendor { get; set; }
		public string Type { get; set; }
		public string Path { get; set; }
	}
}
