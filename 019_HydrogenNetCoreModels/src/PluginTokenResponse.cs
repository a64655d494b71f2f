/*
 * Answers a token request with the plugin's id.
 */
using System;

namespace Hydrogen.Net.Core.Models
{
	public class PluginTokenResponse
	{
		public Guid PluginId { get; set; }
	}
}
