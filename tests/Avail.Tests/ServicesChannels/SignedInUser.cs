using System.Security.Claims;
using System.Threading.Tasks;
using Avail.Tests.WebApi;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;

namespace Avail.Tests.ServicesChannels
{
    /// <summary>
    /// Signs a user in at the stand-in web API and makes them the desktop's current user
    /// (ApplicationContext.LocalCredentials), as the login does before any service is used.
    /// </summary>
    internal sealed class SignedInUser
    {
        private SignedInUser(ClaimsIdentity identity)
        {
            Identity = identity;
            Credentials = new LocalCredentials(identity);
            LoginService = new TestLoginService(identity);
        }

        public ClaimsIdentity Identity { get; }

        public LocalCredentials Credentials { get; }

        public ILoginService LoginService { get; }

        public static async Task<SignedInUser> SignInAsync(WebApiFixture api, string email)
        {
            var user = new SignedInUser(await api.LoginAsync(email));
            user.MakeCurrent();
            return user;
        }

        public void MakeCurrent()
        {
            ApplicationContext.LocalCredentials = Credentials;
        }
    }
}
