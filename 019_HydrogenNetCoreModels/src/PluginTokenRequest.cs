/*
 * Asks for a token for the plugin with this id.
 */
using System;

namespace Hydrogen.Net.Core.Models
{
	public class PluginTokenRequest
	{
		public Guid PluginId { get; set; }
	}
}
