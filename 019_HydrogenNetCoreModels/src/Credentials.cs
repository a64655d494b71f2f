/*
 * Holds an email and password pair as two settable properties.
 */
using System.Security.Principal;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
    public class Credentials
    {
        public string email { get; set; }
        public string password { get; set; }
    }
}
