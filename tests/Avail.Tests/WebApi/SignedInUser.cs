using System;
using System.Security.Claims;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Xunit;

namespace Avail.Tests.WebApi
{
    /// <summary>
    /// Signs a user in at the stand-in web API and makes them the desktop's current user
    /// (ApplicationContext.LocalCredentials), as the login does before any service is used; the
    /// user's channels go through the real ChannelService.
    /// </summary>
    internal sealed class SignedInUser
    {
        private SignedInUser(ClaimsIdentity identity)
        {
            Identity = identity;
            Credentials = new LocalCredentials(identity);
            LoginService = new TestLoginService(identity);
            Channels = new ChannelService(LoginService);
        }

        public ClaimsIdentity Identity { get; }

        public LocalCredentials Credentials { get; }

        public ILoginService LoginService { get; }

        public ChannelService Channels { get; }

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

        public async Task<IChannel> CreateChannelAsync(string name, bool isGlobal = false)
        {
            var channel = Channels.ChannelFactory.CreateChannel(name, name + " description", isGlobal, Credentials.AvailUserId, Credentials.Email);
            Assert.True(await Channels.CreateChannelAsync(channel));
            return channel;
        }

        /// <summary>
        /// Adds an item with the given title and location to the channel and returns its id.
        /// </summary>
        public async Task<Guid> AddContentAsync(IChannel channel, string title, string location)
        {
            var item = new IndexContent { Id = Guid.NewGuid(), Title = title, DisplayTitle = title, SHA256Hash = Guid.NewGuid().ToString("N") };
            item.Locations.Add(new IndexLocation { Value = location });
            Assert.True(await Channels.AddContentAsync(new IndexChannel { Id = channel.Id, Name = channel.Name }, new IIndexContent[] { item }));
            return item.Id;
        }
    }
}
