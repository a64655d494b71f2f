using System.Collections.Generic;
using Hydrogen.Net.Core.Models;
using Xunit;

namespace Avail.Tests.Models
{
    public class ModelEqualityTests
    {
        [Fact]
        public void IconsSharingImageDataAreOneEntryInAHashedCache()
        {
            var data = new byte[] { 1, 2, 3 };
            var cache = new HashSet<Icon> { new Icon { Url = "https://a.example/door.png", ImageData = data } };

            Assert.False(cache.Add(new Icon { Url = "https://b.example/door.png", ImageData = data }));
        }

        [Fact]
        public void ATemplateEqualsItsCopyAndHashesAlike()
        {
            var template = new ParameterTemplate();
            template.ParameterTemplateItems.Add(new ParameterTemplateItem { Key = "Width", SortOrder = 1, IsShared = true });
            var copy = new ParameterTemplate(template);

            Assert.Equal(template, copy);
            Assert.Equal(template.GetHashCode(), copy.GetHashCode());
        }
    }
}
