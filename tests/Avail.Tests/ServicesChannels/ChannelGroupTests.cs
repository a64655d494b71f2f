using System;
using System.Linq;
using System.Threading.Tasks;
using Avail.Tests.WebApi;
using AvailWebApi;
using AVAIL.Infrastructure;
using Hydrogen.Net.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Avail.Tests.ServicesChannels
{
    /// <summary>
    /// Channel groups with their channels and the add-in applications mapped to them, through the
    /// real ChannelGroupService, AddinApplicationService and ChannelService.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class ChannelGroupTests
    {
        private readonly WebApiFixture mApi;

        public ChannelGroupTests(WebApiFixture api)
        {
            mApi = api;
        }

        [Fact]
        public async Task GroupsHoldChannelsAndSubscribeThemTogether()
        {
            var user = await SignedInUser.SignInAsync(mApi, "groups@example.com");
            var channels = user.Channels;
            var groups = new ChannelGroupService(user.LoginService);
            var walls = await user.CreateChannelAsync("Walls");
            var floors = await user.CreateChannelAsync("Floors");

            var group = await groups.CreateChannelGroupAsync(new ChannelGroup { Name = "Structure", Color = "#336699" });
            Assert.NotEqual(Guid.Empty, group.Id);

            group = await groups.AddChannelAsync(group, walls);
            group = await groups.AddChannelAsync(group.Id, floors.Id);
            Assert.Equal(new[] { "Floors", "Walls" }, group.Channels.Select(c => c.Name).OrderBy(n => n));

            group.Name = "Structural";
            Assert.Equal("Structural", (await groups.UpdateChannelGroupAsync(group)).Name);
            Assert.Equal(2, (await groups.GetChannelGroupAsync(group.Id)).Channels.Count);
            Assert.Contains(await groups.GetChannelGroupsAsync(), g => g.Id == group.Id);

            // Unsubscribed from both, the group subscribes them again in one call.
            Assert.True(await channels.SetChannelIsSubscribedAsync(walls, false));
            Assert.True(await channels.SetChannelIsSubscribedAsync(floors, false));
            Assert.Empty(await channels.GetAllSubscribedAsync());
            await channels.SubscribeChannelGroupAsync(group.Id);
            Assert.Equal(2, (await channels.GetAllSubscribedAsync()).Count());

            group = await groups.RemoveChannelAsync(group, walls);
            Assert.Equal("Floors", Assert.Single(group.Channels).Name);
            group = await groups.RemoveChannelAsync(group.Id, floors.Id);
            Assert.Empty(group.Channels);

            Assert.True(await groups.DeleteChannelGroupAsync(group.Id));
            Assert.DoesNotContain(await groups.GetChannelGroupsAsync(), g => g.Id == group.Id);
        }

        [Fact]
        public async Task AddinApplicationMappings()
        {
            var user = await SignedInUser.SignInAsync(mApi, "mappings@example.com");
            var groups = new ChannelGroupService(user.LoginService);
            var applications = new AddinApplicationService(user.LoginService);
            var appId = Guid.NewGuid();
            mApi.Server.Store.Put(AvailWebApiServer.ApplicationsCollection, appId.ToString(),
                JObject.FromObject(new { Id = appId, Title = "Sheets add-in", ChannelGroups = new object[0] }));
            var first = await groups.CreateChannelGroupAsync(new ChannelGroup { Name = "Title blocks" });
            var second = await groups.CreateChannelGroupAsync(new ChannelGroup { Name = "Annotations" });

            Assert.Contains(await applications.GetAsync(), a => a.Id == appId);
            Assert.Equal("Sheets add-in", (await applications.GetAsync(appId)).Title);

            Assert.True(await applications.AddChannelGroupAsync(appId, first.Id));
            Assert.Equal(first.Id, Assert.Single(await applications.GetChannelGroupsAsync(appId)).Id);
            Assert.Equal(appId, Assert.Single(await groups.GetApplicationsAsync(first.Id)).Id);

            var application = await applications.GetAsync(appId);
            application.ChannelGroups.Clear();
            application.ChannelGroups.Add(second);
            Assert.True(await applications.UpdateChannelGroupsAsync(appId, application));
            Assert.Equal("Annotations", Assert.Single(await applications.GetChannelGroupsAsync(appId)).Name);

            Assert.True(await applications.RemoveChannelGroupAsync(appId, second.Id));
            Assert.Empty(await applications.GetChannelGroupsAsync(appId));
        }
    }
}
