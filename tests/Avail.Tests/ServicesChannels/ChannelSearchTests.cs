using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Avail.Tests.WebApi;
using Avail.WebAPI.SDK.Clients;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Xunit;

namespace Avail.Tests.ServicesChannels
{
    /// <summary>
    /// Viewing a channel: tag filters, text search and the results' claims and thumbnails, through
    /// the real ChannelService against the stand-in web API.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class ChannelSearchTests
    {
        private readonly WebApiFixture mApi;

        public ChannelSearchTests(WebApiFixture api)
        {
            mApi = api;
        }

        internal static IndexContent Item(string title, string key, string value)
        {
            var item = new IndexContent { Id = Guid.NewGuid(), Title = title, DisplayTitle = title };
            item.TagsToAdd.Add(new IndexTag { Key = key, Value = value });
            item.Locations.Add(new IndexLocation { Value = @"C:\Library\" + title });
            return item;
        }

        private async Task<(ChannelService Service, IChannel Channel, SignedInUser User)> ChannelWithContentAsync(string email)
        {
            var user = await SignedInUser.SignInAsync(mApi, email);
            var service = user.Channels;
            var channel = await user.CreateChannelAsync("Openings");

            Assert.True(await service.AddContentAsync(new IndexChannel { Id = channel.Id, Name = channel.Name }, new IIndexContent[]
            {
                Item("Door A.rfa", "Category", "Doors"),
                Item("Door B.rfa", "Category", "Doors"),
                Item("Door C.rfa", "Category", "Doors"),
                Item("Window A.rfa", "Category", "Windows"),
                Item("Window B.rfa", "Category", "Windows")
            }));

            return (service, channel, user);
        }

        [Fact]
        public async Task TagFiltersAndTextSearch()
        {
            var (service, channel, user) = await ChannelWithContentAsync("filters@example.com");

            var windows = await service.SearchAsync(new SearchRequest(1, 200).AddChannel(channel.Id)
                .AddTagsQuery(new IParameter[] { new Parameter { Key = "Category", Value = "Windows" } }).AddTagsAggregation());
            Assert.Equal(new[] { "Window A.rfa", "Window B.rfa" }, windows.Results.Select(c => c.Title).OrderBy(t => t));
            Assert.Equal("Windows", Assert.Single(windows.TagValues).Value);

            var text = await service.SearchAsync(new SearchRequest(1, 200).AddChannel(channel.Id).AddQuery("door b.rfa"));
            Assert.Equal("Door B.rfa", Assert.Single(text.Results).Title);

            // The channel's own search takes the text of the request too.
            var channelText = await service.SearchAsync(channel, new SearchRequest(1, 200).AddQuery("window"));
            Assert.Equal(2, channelText.ResultSize);
        }

        [Fact]
        public async Task ResultsCarryTheContentClaimsAndWebThumbnails()
        {
            var (service, channel, user) = await ChannelWithContentAsync("claims@example.com");
            user.Identity.AddClaim(new Claim("Content.Threshold", "25"));
            user.Identity.AddClaim(new Claim("Channel.Threshold", "3"));

            var first = (await service.SearchAsync(new SearchRequest(1, 200).AddChannel(channel.Id).AddQuery("Door A.rfa"))).Results.Single();
            await new AvailClient(user.LoginService, user.Identity).Content.UpdateThumbnailsAsync(first.Id.ToString(),
                new Thumbnail { LargePreview = "https://images.example/door-a-large.png", SmallPreview = "https://images.example/door-a-small.png" });

            var result = await service.SearchAsync(new SearchRequest(1, 200).AddChannel(channel.Id).AddQuery("Door A.rfa"), CancellationToken.None, Hydrogen.Net.Core.Authorization.Constants.CLAIMS_CONTENT);
            var content = Assert.Single(result.Results);

            var claim = Assert.Single(content.Claims);
            Assert.Equal("Content.Threshold", claim.Type);
            Assert.Equal("25", claim.Value);

            Assert.Equal("https://images.example/door-a-large.png", await content.ThumbnailProvider.HandleAsync(content, ThumbnailType.LargePreview, CancellationToken.None));
            Assert.Equal("https://images.example/door-a-small.png", await content.ThumbnailProvider.HandleAsync(content, ThumbnailType.SmallPreview, CancellationToken.None));
            Assert.Null(await content.ThumbnailProvider.HandleAsync(content, ThumbnailType.SkipWebProvider, CancellationToken.None));

            // Without claim groups asked for, none are added.
            Assert.Empty(Assert.Single((await service.SearchAsync(channel, new SearchRequest(1, 1))).Results).Claims);
        }
    }
}
