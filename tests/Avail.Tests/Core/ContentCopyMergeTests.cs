using System;
using System.Linq;
using Hydrogen.Net.Core.Models;
using Xunit;

namespace Avail.Tests.Core
{
    public class ContentCopyMergeTests
    {
        [Fact]
        public void CopyIsIndependentAndMergeRefreshesTheSameInstance()
        {
            var content = new Content { Id = Guid.NewGuid(), Avaid = "avaid-1", Title = "Door", DisplayTitle = "Door 1" };
            content.Thumbnail.SmallPreview = "small.png";
            content.Thumbnail.LargePreview = "large.png";
            content.Locations.Add(new Location(content, @"C:\lib\door.rfa"));
            content.Parameters.Add(new Parameter { Key = "Category", Value = "Doors", Content = content });
            content.Metadata.Add("Width", 900);

            // The plug-in message overrides the previews of a copy (ChannelPresenter.SendPluginMessage).
            var copy = content.Copy();
            copy.Thumbnail.SmallPreview = "loaded-small.png";
            copy.Parameters[0].Value = "Windows";

            Assert.Equal("small.png", content.Thumbnail.SmallPreview);
            Assert.Equal("Doors", content.Parameters[0].Value);
            Assert.Equal(content.Id, copy.Id);
            Assert.Equal("avaid-1", copy.Avaid);
            Assert.Equal("Door 1", copy.DisplayTitle);
            Assert.Equal("large.png", copy.Thumbnail.LargePreview);
            Assert.Same(copy, copy.Locations.Single().Content);
            Assert.Equal(@"C:\lib\door.rfa", copy.Locations.Single().Value);
            Assert.Equal(900, copy.Metadata.Get<int>("Width"));

            // A refreshed copy from the server is merged into the instance the view model holds
            // (ContentViewModel.SetContent).
            var refreshed = new Content { Id = content.Id, Title = "Door (new)", DisplayTitle = "Door 2" };
            refreshed.Thumbnail.SmallPreview = "small-2.png";
            refreshed.Locations.Add(new Location(refreshed, @"C:\lib\door.rfa"));
            refreshed.Locations.Add(new Location(refreshed, @"D:\door.rfa"));
            refreshed.Parameters.Add(new Parameter { Key = "category", Value = "doors" });
            refreshed.Parameters.Add(new Parameter { Key = "Fire", Value = "60" });
            refreshed.Metadata.Add("Height", 2100);

            content.Merge(refreshed);

            Assert.Equal("Door (new)", content.Title);
            Assert.Equal("Door 2", content.DisplayTitle);
            Assert.Equal("avaid-1", content.Avaid);
            Assert.Equal("small-2.png", content.Thumbnail.SmallPreview);
            Assert.Equal(new[] { @"C:\lib\door.rfa", @"D:\door.rfa" }, content.Locations.Select(x => x.Value));
            Assert.All(content.Locations, x => Assert.Same(content, x.Content));
            Assert.Equal(new[] { "Category", "Fire" }, content.Parameters.Select(x => x.Key));
            Assert.Same(content, content.Parameters[1].Content);
            Assert.Equal(900, content.Metadata.Get<int>("Width"));
            Assert.Equal(2100, content.Metadata.Get<int>("Height"));
        }
    }
}
