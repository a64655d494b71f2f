using System.Threading.Tasks;
using Avail.Tests.WebApi;
using AVAIL.Infrastructure.Models;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Xunit;

namespace Avail.Tests.ServicesContent
{
    /// <summary>
    /// Recent searches in the search box (RecentSearchesService) and palettes with their users
    /// (PaletteService), against the stand-in web API.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class SearchAndPaletteTests
    {
        private readonly WebApiFixture mApi;

        public SearchAndPaletteTests(WebApiFixture api)
        {
            mApi = api;
        }

        [Fact]
        public async Task ASearchIsRememberedUntilDeleted()
        {
            var user = await SignedInUser.SignInAsync(mApi, "recent@example.com");
            var searches = new RecentSearchesService(user.LoginService);

            // A search run from the search box is remembered by the web API.
            await user.Channels.SearchAsync(new SearchRequest(1, 20).AddQuery("window & frame"));
            var recent = Assert.Single(await searches.GetRecentSearchesAsync(null, "window &"));
            Assert.Equal("window & frame", recent.Query);

            await searches.DeleteRecentSearch(recent);
            Assert.Empty(await searches.GetRecentSearchesAsync(null, "window &"));
        }

        [Fact]
        public async Task PalettesAreSharedWithUsersAndHoldContent()
        {
            var colleague = await SignedInUser.SignInAsync(mApi, "colleague@example.com");
            var user = await SignedInUser.SignInAsync(mApi, "palettes@example.com");
            var channel = await user.CreateChannelAsync("Stairs");
            var contents = new ContentService(user.LoginService);
            var stair = await contents.GetAsync(await user.AddContentAsync(channel, "Stair.rfa", @"C:\Library\Stair.rfa"));
            var palettes = new PaletteService(user.LoginService);

            var palette = await palettes.CreatePaletteAsync("Circulation", "Stairs and ramps");
            Assert.Equal("Circulation", palette.Name);
            palette.Name = "Vertical circulation";
            Assert.Equal("Vertical circulation", (await palettes.UpdatePaletteAsync(palette)).Name);

            await palettes.AddContentAsync(palette, new[] { stair });
            var item = Assert.Single(await palettes.GetPaletteContentAsync(palette));
            Assert.Equal(stair.Id.ToString(), item.Id);
            Assert.Equal("Stair.rfa", item.Title);
            await palettes.RemoveContentAsync(palette, stair.Id.ToString());
            Assert.Empty(await palettes.GetPaletteContentAsync(palette));

            var member = new PaletteUser { Id = colleague.Credentials.AvailUserId.ToString(), Name = "Colleague", EmailAddress = "colleague@example.com" };
            await palettes.AddUserAsync(palette, member);
            Assert.Contains((await palettes.GetPaletteAsync(palette.Id)).Users, u => u.Id == member.Id);
            Assert.Contains(await palettes.GetPalettesAsync(), p => p.Id == palette.Id);

            await palettes.RemoveUserAsync(palette, member);
            Assert.DoesNotContain((await palettes.GetPaletteAsync(palette.Id)).Users, u => u.Id == member.Id);

            await palettes.DeletePaletteAsync(palette);
            Assert.DoesNotContain(await palettes.GetPalettesAsync(), p => p.Id == palette.Id);
        }
    }
}
