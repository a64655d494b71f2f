using System;
using System.Collections.Generic;
using System.Linq;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Models;
using Avail.RevitPlugin.UI.Services;
using Autodesk.Revit.DB;
using Category = Autodesk.Revit.DB.Category;
using Xunit;

namespace Avail.Tests.Plugin
{
    /// <summary>
    /// The project id the plug-in keeps for each document, and the navigator's element search.
    /// </summary>
    public class ProjectDataTests
    {
        [Fact]
        public void ProjectIdIsTheDocumentsOwnUnlessItIsADetachedCopy()
        {
            var document = new Document { Title = "Tower", PathName = @"C:\work\Tower.rvt" };
            Assert.True(RevitProjectStorage.Get(document, "AVAIL", out var id));
            Assert.Equal(document.CreationGUID, id);

            // A detached copy is known by its central model's path, the same for every copy.
            var central = ModelPathUtils.ConvertUserVisiblePathToModelPath(@"\\server\models\Tower.rvt");
            var firstCopy = new Document { Title = "Tower_detached", PathName = @"C:\a\Tower_detached.rvt", IsDetached = true, CentralModelPath = central };
            var secondCopy = new Document { Title = "Tower_detached", PathName = @"C:\b\Tower_detached.rvt", IsDetached = true, CentralModelPath = central };
            Assert.True(RevitProjectStorage.Get(firstCopy, "AVAIL", out var firstId));
            Assert.True(RevitProjectStorage.Get(secondCopy, "AVAIL", out var secondId));
            Assert.Equal(firstId, secondId);
            Assert.NotEqual(Guid.Empty, firstId);
            Assert.NotEqual(firstCopy.CreationGUID, firstId);
        }

        [Fact]
        public void ProjectIdOfALinkedDocumentStaysTheSame()
        {
            var link = new Document { Title = "Site", PathName = @"C:\work\Site.rvt", IsLinked = true };
            Assert.True(RevitProjectStorage.Get(link, "AVAIL", out var linkId));
            Assert.True(RevitProjectStorage.Get(link, "AVAIL", out var linkIdAgain));
            Assert.Equal(linkId, linkIdAgain);
        }

        [Fact]
        public void SearchByCategoryFindsTheElementsOfThatCategory()
        {
            var document = new Document();
            var wall = document.AddElement(new Element { Name = "Wall 1", Category = new Category(BuiltInCategory.OST_Walls) });
            document.AddElement(new Element { Name = "Floor 1", Category = new Category(BuiltInCategory.OST_Floors) });

            var found = RevitService.Search(document, new List<IRevitParameter>
            {
                new QueryableParameter(0, "Category", "Walls", new ElementCategoryFilter(BuiltInCategory.OST_Walls))
            });

            Assert.Equal(new[] { wall.Id }, found.ToList());
            // Without a filter nothing is searched.
            Assert.Empty(RevitService.Search(document, new List<IRevitParameter>()));
        }

        [Fact]
        public void SearchInViewFindsWhatTheActiveViewShowsAndNotInViewTheRest()
        {
            var document = new Document();
            var plan = document.AddElement(new ViewPlan { Name = "Level 1" });
            var otherPlan = document.AddElement(new ViewPlan { Name = "Level 2" });
            document.ActiveView = plan;
            var wall = document.AddElement(new Element { Name = "Wall 1", Category = new Category(BuiltInCategory.OST_Walls) });
            var note = document.AddElement(new Element { Name = "Note 1", Category = new Category(BuiltInCategory.OST_GenericAnnotation), OwnerViewId = plan.Id });
            var otherNote = document.AddElement(new Element { Name = "Note 2", Category = new Category(BuiltInCategory.OST_GenericAnnotation), OwnerViewId = otherPlan.Id });

            List<IRevitParameter> Query(string filterBy) => new List<IRevitParameter>
            {
                new RevitParameter(0, "Filter by", filterBy),
                new QueryableParameter(0, "Category", "Walls", new ElementCategoryFilter(BuiltInCategory.OST_Walls)),
                new QueryableParameter(0, "Category", "Generic Annotations", new ElementCategoryFilter(BuiltInCategory.OST_GenericAnnotation))
            };

            // The wall is a model element, shown in every view.
            Assert.Equal(new[] { wall.Id, note.Id }, RevitService.Search(document, Query("In View")).ToList());
            Assert.Equal(new[] { otherNote.Id }, RevitService.Search(document, Query("Not In View")).ToList());
        }
    }
}
