using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avail.Tests.WebApi;
using AvailWebApi;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Avail.Tests.ServicesChannels
{
    /// <summary>
    /// The channel jobs of the desktop through the real ChannelService (and AccountService) against
    /// the stand-in web API.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class ChannelServiceTests
    {
        private readonly WebApiFixture mApi;

        public ChannelServiceTests(WebApiFixture api)
        {
            mApi = api;
        }

        [Fact]
        public async Task CreateEditAndDeleteAChannel()
        {
            var user = await SignedInUser.SignInAsync(mApi, "create.channel@example.com");
            var service = user.Channels;

            var channel = service.ChannelFactory.CreateChannel("Doors", "All doors", false, user.Credentials.AvailUserId, user.Credentials.Email);
            Assert.NotEqual(Guid.Empty, channel.Id);
            Assert.True(await service.CreateChannelAsync(channel));

            var stored = await service.GetChannelAsync(channel.Id);
            Assert.Equal("Doors", stored.Name);
            Assert.Equal(user.Credentials.AvailUserId, stored.CreatorUserId);
            Assert.NotNull(stored.ThumbnailProvider);

            Assert.True(await service.UpdateAsync(stored, "Doors and frames", "Doors with their frames", @"C:\Library\Doors"));
            var model = await service.GetChannelAsync(new AVAIL.Infrastructure.Models.Channels.ChannelRequest { Id = channel.Id });
            Assert.Equal("Doors and frames", model.Channel.Name);
            Assert.Equal("Doors with their frames", model.Channel.Description);
            Assert.Equal(@"C:\Library\Doors", model.Channel.DownloadLocation);

            Assert.True(await service.DeleteChannelAsync(stored));
            Assert.DoesNotContain(await service.GetAllAsync(), c => c.Id == channel.Id);
        }

        [Fact]
        public async Task MyChannelsBrowseAndSubscribe()
        {
            var owner = await SignedInUser.SignInAsync(mApi, "publisher@example.com");
            var ownerService = owner.Channels;
            var marketChannel = await owner.CreateChannelAsync("Windows catalogue", isGlobal: true);
            Assert.Contains(await ownerService.GetAllWriteAsync(), c => c.Id == marketChannel.Id);

            var reader = await SignedInUser.SignInAsync(mApi, "reader@example.com");
            var service = reader.Channels;
            var own = await reader.CreateChannelAsync("My lights");

            var page = await service.GetGlobalChannelsResultAsync(1, 200, null);
            var listed = Assert.Single(page.Results, c => c.Id == marketChannel.Id);
            Assert.False(listed.IsSubscribed);
            Assert.NotNull(listed.ThumbnailProvider);
            Assert.DoesNotContain(await service.GetAllSubscribedAsync(), c => c.Id == marketChannel.Id);

            Assert.True(await service.SetChannelIsSubscribedAsync(listed, true));
            Assert.True(listed.IsSubscribed);
            var subscribed = await service.GetAllSubscribedAsync();
            Assert.Contains(subscribed, c => c.Id == marketChannel.Id);
            Assert.Contains(subscribed, c => c.Id == own.Id);

            // Only the channels the reader created are writable for them.
            var writable = await service.GetAllWriteAsync();
            Assert.Contains(writable, c => c.Id == own.Id);
            Assert.DoesNotContain(writable, c => c.Id == marketChannel.Id);

            var unsubscribed = await service.SetIsSubscribedGetChannelAsync(listed, false);
            Assert.False(unsubscribed.IsSubscribed);
            Assert.DoesNotContain(await service.GetAllSubscribedAsync(), c => c.Id == marketChannel.Id);
            Assert.Contains(await service.GetChannels(new AVAIL.Infrastructure.Models.Channels.ChannelsRequest()), c => c.Id == own.Id);
        }

        [Fact]
        public async Task CopyAndMoveContentToALibrary()
        {
            var user = await SignedInUser.SignInAsync(mApi, "librarian@example.com");
            var service = user.Channels;
            var source = await user.CreateChannelAsync("Incoming");
            var library = await user.CreateChannelAsync("Library");
            Assert.True(await service.AddContentAsync(new IndexChannel { Id = source.Id, Name = source.Name },
                new IIndexContent[] { ChannelSearchTests.Item("Chair.rfa", "Category", "Furniture"), ChannelSearchTests.Item("Table.rfa", "Category", "Furniture") }));

            var content = (await service.SearchAsync(source, new SearchRequest(1, 200))).Results;
            Assert.Equal(2, content.Count);

            // Copy: both channels hold the chair.
            var chair = content.Where(c => c.Title == "Chair.rfa").ToList();
            await service.CopyContentAsync(source, library, chair);
            Assert.Equal(1, await service.GetContentCount(library));
            Assert.Equal(2, await service.GetContentCount(source));

            // Move: copy, then take it out of the source.
            var table = content.Where(c => c.Title == "Table.rfa").ToList();
            await service.CopyContentAsync(source, library, table);
            await service.RemoveContentFromChannelAsync(source, table.ToArray());
            Assert.Equal(new[] { "Chair.rfa", "Table.rfa" }, (await service.SearchAsync(library, new SearchRequest(1, 200))).Results.Select(c => c.Title).OrderBy(t => t));
            Assert.Equal(new[] { "Chair.rfa" }, (await service.SearchAsync(source, new SearchRequest(1, 200))).Results.Select(c => c.Title));
        }

        [Fact]
        public async Task ShareAChannelWithPlanUsers()
        {
            var colleague = await SignedInUser.SignInAsync(mApi, "colleague@example.com");
            var user = await SignedInUser.SignInAsync(mApi, "sharer@example.com");
            var service = user.Channels;
            var accounts = new AccountService(user.LoginService);
            var channel = await user.CreateChannelAsync("Shared details");

            // The share dialog looks people up among the plan's users.
            var found = await accounts.SearchPlanUsersAsync("sharer");
            Assert.Equal("sharer@example.com", Assert.Single(found).Email);
            Assert.Empty(await accounts.SearchPlanUsersAsync("nobody-here"));

            var shared = await service.ShareChannelAsync(channel, new List<ISharedUser> { new SharedUser("colleague@example.com", ShareStatus.Awaiting) });
            Assert.Equal("colleague@example.com", Assert.Single(shared).Email);
            Assert.Equal("colleague", Assert.Single(await service.GetSharedUsersAsync(channel)).DisplayName);

            // The colleague now sees the channel among theirs.
            colleague.MakeCurrent();
            Assert.Contains(await colleague.Channels.GetAllAsync(), c => c.Id == channel.Id);

            // The share dialog saves its list as shown: a user taken off it is gone.
            user.MakeCurrent();
            await service.ShareChannelAsync(channel, new List<ISharedUser>());
            Assert.Empty(await service.GetSharedUsersAsync(channel));
        }

        [Fact]
        public async Task AccountPlanKeysAndFlags()
        {
            var user = await SignedInUser.SignInAsync(mApi, "planner@example.com");
            var accounts = new AccountService(user.LoginService);

            var plan = await accounts.GetAsync();
            Assert.Equal(user.Credentials.AccountId, plan.Id);
            Assert.Equal(user.Credentials.Email, (await accounts.GetUser(user.Credentials.AvailUserId)).Email);

            await accounts.AddKeyToPlanAsync(new List<string> { "Fire Rating", "Manufacturer" });
            Assert.Equal(new[] { "Fire Rating", "Manufacturer" }, (await accounts.GetAllPlanKeysAsync()).Select(k => k.Name).OrderBy(n => n));
            await accounts.DeleteKeyFromPlanAsync(new List<string> { "Fire Rating" });
            Assert.Equal("Manufacturer", Assert.Single(await accounts.GetAllPlanKeysAsync()).Name);

            Assert.Empty(await accounts.GetPlanGlobalExclusionsAsync());
        }

        [Fact]
        public async Task RequestAccessAndUnlock()
        {
            var user = await SignedInUser.SignInAsync(mApi, "unlock@example.com");
            var service = user.Channels;

            var vendor = service.ChannelFactory.CreateChannel("Vendor range", "Locked range", true, user.Credentials.AvailUserId, user.Credentials.Email);
            vendor.AuthorizationUrl = "https://vendor.example/request-access";
            Assert.True(await service.CreateChannelAsync(vendor));
            Assert.Equal("https://vendor.example/request-access", await service.UnlockChannelAsync(vendor));

            var connectorId = Guid.NewGuid();
            mApi.Server.Store.Put(AvailWebApiServer.ConnectorsCollection, connectorId.ToString(),
                JObject.FromObject(new { id = connectorId, title = "Drive", isAuthOnClientSideNeeded = true, mainUrl = "https://drive.example/" }));
            var connectorChannel = new Channel { Id = connectorId, ConnectorId = connectorId, Type = ChannelTypeEnum.Connector };

            var connector = await service.GetConnectorAsync(connectorChannel);
            Assert.Equal(connectorId, connector.id);
            Assert.Equal("Drive", connector.title);
            Assert.True(connector.isAuthOnClientSideNeeded);
            Assert.False(connector.isConnectedToAccount);

            Assert.True(await service.AuthorizeConnectorWithCredentialsAsync(connectorChannel, "ada@drive.example", "secret"));
            Assert.True((await service.GetConnectorAsync(connectorChannel)).isConnectedToAccount);
        }

        [Fact]
        public async Task PublishAChannelToTheMarketplace()
        {
            var user = await SignedInUser.SignInAsync(mApi, "cloud@example.com");
            var service = user.Channels;
            var local = await user.CreateChannelAsync("Local kit");
            Assert.True(await service.AddContentAsync(new IndexChannel { Id = local.Id }, new IIndexContent[] { ChannelSearchTests.Item("Kit.rfa", "Category", "Kits") }));

            var details = service.ChannelFactory.CreateChannel("Published kit", "The kit for everyone", true, user.Credentials.AvailUserId, user.Credentials.Email);
            details.Type = ChannelTypeEnum.Community;
            var published = await service.CreatePublishedChannelAsync(local, details);

            Assert.NotEqual(local.Id, published.Id);
            Assert.Equal(local.Id, published.SourceChannelId);
            Assert.Equal(published.Id, (await service.GetChannelAsync(local.Id)).CloudChannelId);
            Assert.Equal("Published kit", published.Name);
            Assert.True(published.IsGlobal);
            Assert.Equal(ChannelTypeEnum.Community, published.Type);
            Assert.Equal(1, await service.GetContentCount(published));
            Assert.Contains((await service.GetGlobalChannelsResultAsync(1, 200, null)).Results, c => c.Id == published.Id);
        }
    }
}
