using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avail.Tests.WebApi;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using AVAIL.Infrastructure.Models.Requests;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Xunit;

namespace Avail.Tests.ServicesContent
{
    /// <summary>
    /// Content details, tag editing, comments and flags, and related content, through the real
    /// ContentService and ParameterService against the stand-in web API.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class ContentServiceTests
    {
        private readonly WebApiFixture mApi;

        public ContentServiceTests(WebApiFixture api)
        {
            mApi = api;
        }

        [Fact]
        public async Task DetailsAreEditedAndTagsAddedAndRemoved()
        {
            var user = await SignedInUser.SignInAsync(mApi, "details@example.com");
            var channel = await user.CreateChannelAsync("Furniture");
            var chairId = await user.AddContentAsync(channel, "Chair.rfa", @"C:\Library\Chair.rfa");
            var tableId = await user.AddContentAsync(channel, "Table.rfa", @"C:\Library\Table.rfa");
            var contents = new ContentService(user.LoginService);
            var parameters = new ParameterService(user.LoginService);

            // Content details: the display title is saved as a patch and read back.
            var chair = await contents.GetAsync(chairId);
            Assert.Equal("Chair.rfa", chair.Title);
            var update = new ContentUpdateRequest(chairId);
            update.AddPatch(new ContentDisplayTitleJsonPatchDocument(OperationType.Replace, "Office chair"));
            await contents.UpdateContentAsync(update);
            chair = await contents.GetAsync(chairId);
            Assert.Equal("Office chair", chair.DisplayTitle);

            // Mass tag edit: one tag on both items, then removed from one.
            var table = await contents.GetAsync(tableId);
            var oak = new Parameter { Key = "Material", Value = "Oak" };
            await contents.AddParametersAsync(channel, new List<IContent> { chair, table }, new List<IParameter> { oak });
            Assert.Contains(await parameters.GetParametersAsync(channel, chairId), p => p.Key == "Material" && p.Value == "Oak");
            Assert.Contains(await parameters.GetParametersAsync(channel), p => p.Key == "Material" && p.Value == "Oak" && p.Count == 2);

            await contents.RemoveParametersAsync(channel, chair, new List<IParameter> { oak });
            Assert.DoesNotContain(await parameters.GetParametersAsync(channel, chairId), p => p.Key == "Material");
            Assert.Contains(await parameters.GetParametersAsync(channel, tableId), p => p.Key == "Material" && p.Value == "Oak");
        }

        [Fact]
        public async Task CommentsAndFlagsAreAddedAndRemoved()
        {
            var user = await SignedInUser.SignInAsync(mApi, "comments@example.com");
            var channel = await user.CreateChannelAsync("Lighting");
            var contents = new ContentService(user.LoginService);
            var lamp = await contents.GetAsync(await user.AddContentAsync(channel, "Lamp.rfa", @"C:\Library\Lamp.rfa"));

            await contents.AddCommentAsync(channel, lamp, new Comment { Text = "Check the wattage" });
            var comment = Assert.Single(await contents.GetCommentsAsync(lamp));
            Assert.Equal("Check the wattage", comment.Text);
            Assert.Same(lamp, comment.Content);

            await contents.RemoveCommentAsync(lamp, comment);
            Assert.Empty(await contents.GetCommentsAsync(lamp));

            var outdated = new FlagConfiguration { Key = "Flag", Value = "Outdated" };
            await contents.AddFlagAsync(channel, lamp, outdated, new Comment { Text = "Replaced by LED" });
            lamp = await contents.GetAsync(lamp.Id);
            Assert.True(lamp.IsFlagged);
            Assert.Contains(await contents.GetCommentsAsync(lamp), c => c.Text == "Replaced by LED");

            await contents.RemoveFlagAsync(channel, lamp, outdated);
            Assert.False((await contents.GetAsync(lamp.Id)).IsFlagged);
        }

        [Fact]
        public async Task RelatedContentWithCategories()
        {
            var user = await SignedInUser.SignInAsync(mApi, "related@example.com");
            var channel = await user.CreateChannelAsync("Kitchens");
            var contents = new ContentService(user.LoginService);
            var sink = await contents.GetAsync(await user.AddContentAsync(channel, "Sink.rfa", @"C:\Library\Sink.rfa"));
            var tapId = await user.AddContentAsync(channel, "Tap.rfa", @"C:\Library\Tap.rfa");

            var created = await contents.CreateRelatedContentCategoryAsync(new[] { new Category { Name = "Accessories" } });
            var accessories = Assert.Single(created.Value);
            Assert.Contains((await contents.GetRelatedContentCategoriesAsync()).Values, c => c.Id == accessories.Id);

            await contents.CreateRelatedContentAsync(sink, new CreateRelatedContentRequest { TargetContentId = tapId, CategoryId = accessories.Id });
            var related = Assert.Single((await contents.GetRelatedContentAsync(sink.Id)).Results);
            Assert.Equal(tapId, related.ContentId);
            Assert.Equal(tapId, Assert.Single((await contents.GetRelatedContentItemAsync(sink.Id, tapId)).Results).ContentId);
            Assert.Equal("Tap.rfa", (await contents.GetAsync(sink.Id, tapId)).Title);

            await contents.AssignRelatedContentCategoriesAsync(sink, new[] { new CreateOrUpdateContentCategoryRequest { CategoryId = accessories.Id } });
            Assert.Contains((await contents.GetRelatedContentCategoriesAsync(sink)).Values, c => c.Id == accessories.Id);

            await contents.DeleteRelatedContentAsync(sink, tapId);
            Assert.Empty((await contents.GetRelatedContentAsync(sink.Id)).Results ?? Enumerable.Empty<RelatedContent>());

            await contents.DeleteRelatedContentCategoryAsync(accessories);
            Assert.DoesNotContain((await contents.GetRelatedContentCategoriesAsync()).Values, c => c.Id == accessories.Id);
        }
    }
}
