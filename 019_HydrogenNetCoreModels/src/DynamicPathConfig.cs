/*
 * Says whether dynamic paths are enabled for one vendor.
 */
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
	public class DynamicPathConfig : IDynamicPathConfig
	{
		public string Vendor { get; set; }
		public bool IsEnabled { get; set; } 
	}
}
