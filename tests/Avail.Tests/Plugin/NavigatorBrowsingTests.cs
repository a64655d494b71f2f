using System.Linq;
using Avail.RevitPlugin.UI.Extensions;
using Autodesk.Revit.DB;
using Xunit;

namespace Avail.Tests.Plugin
{
    /// <summary>
    /// The project navigator lists the document's elements through DocumentExtensions.
    /// </summary>
    public class NavigatorBrowsingTests
    {
        [Fact]
        public void NavigatorFindsSheetsGroupsAndFamiliesOfTheDocument()
        {
            var document = new Document { Title = "Tower" };
            var sheet = ViewSheet.Create(document, ElementId.InvalidElementId);
            sheet.Name = "Ground Floor";
            var modelGroup = document.AddElement(new GroupType { Name = "Desk Cluster", Category = new Category(BuiltInCategory.OST_IOSModelGroups) });
            var detailGroup = document.AddElement(new GroupType { Name = "Note Block", Category = new Category(BuiltInCategory.OST_IOSDetailGroups) });
            var family = document.AddElement(new Family { Name = "Door", FamilyCategory = new Category(BuiltInCategory.OST_Walls) });
            document.AddElement(new FamilySymbol { Name = "900 x 2100", Family = family });

            Assert.Equal(new[] { sheet.Id }, document.GetSheets().Select(x => x.Id));
            Assert.Equal(new[] { modelGroup.Id, detailGroup.Id }.OrderBy(x => x.Value), document.GetGroups().Select(x => x.Id).OrderBy(x => x.Value));
            Assert.Equal(new[] { detailGroup.Id }, document.GetDetailGroups().Select(x => x.Id));
            Assert.Equal(new[] { family.Id }, document.GetModelFamilies().Select(x => x.Id));
            // A dragged family file is matched with the loaded family of the same name.
            Assert.Same(family, document.GetExistingFamilyInProjectByFilename(@"C:\lib\Door.rfa"));
            Assert.Null(document.GetExistingFamilyInProjectByFilename(@"C:\lib\Window.rfa"));
        }
    }
}
