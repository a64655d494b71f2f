/*
 * Holds a user Guid together with an access token and a refresh token.
 */
using System;

namespace Hydrogen.Net.Core.Models
{
    public sealed class PluginCredentials
    {
        public Guid Id { get; set; }

        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }
    }
}
