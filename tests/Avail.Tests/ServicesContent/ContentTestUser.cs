using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Avail.Tests.WebApi;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Xunit;

namespace Avail.Tests.ServicesContent
{
    /// <summary>
    /// A user signed in at the stand-in web API and made the desktop's current user, with a
    /// channel of their own to put content in (through the real ChannelService).
    /// </summary>
    internal sealed class ContentTestUser
    {
        private ContentTestUser(ClaimsIdentity identity)
        {
            Credentials = new LocalCredentials(identity);
            LoginService = new TestLoginService(identity);
            Channels = new ChannelService(LoginService);
        }

        public LocalCredentials Credentials { get; }

        public ILoginService LoginService { get; }

        public ChannelService Channels { get; }

        public static async Task<ContentTestUser> SignInAsync(WebApiFixture api, string email)
        {
            var user = new ContentTestUser(await api.LoginAsync(email));
            ApplicationContext.LocalCredentials = user.Credentials;
            return user;
        }

        public async Task<IChannel> CreateChannelAsync(string name)
        {
            var channel = Channels.ChannelFactory.CreateChannel(name, name + " description", false, Credentials.AvailUserId, Credentials.Email);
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
