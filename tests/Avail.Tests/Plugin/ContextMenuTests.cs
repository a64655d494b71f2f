using System.Collections.Generic;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Events.AvailEvents;
using Avail.RevitPlugin.UI.RevitCommands;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace Avail.Tests.Plugin
{
    /// <summary>
    /// The "Show Instance Navigator" context-menu command, run by the host on the selected element.
    /// </summary>
    public class ContextMenuTests
    {
        [Fact]
        public void ShowInstancesAsksTheNavigatorForTheSelectedElement()
        {
            var application = new Autodesk.Revit.ApplicationServices.Application();
            var document = new Document(application) { Title = "Tower", PathName = "Tower.rvt" };
            var symbol = document.AddElement(new FamilySymbol { Name = "Chair" });
            var instance = document.AddElement(new FamilyInstance { Symbol = symbol, Name = "Chair" });
            var uiApplication = new UIApplication(application);
            var uiDocument = uiApplication.Activate(document);

            var command = new ShowSelectionInstances();
            Assert.False(command.IsCommandAvailable(uiApplication, new CategorySet()));

            uiDocument.Selection.SetElementIds(new List<ElementId> { instance.Id });
            Assert.True(command.IsCommandAvailable(uiApplication, new CategorySet()));

            ShowInstanceNavigatorEventArgs received = null;
            var token = EventAggregator.GetEvent<ShowInstanceNavigator>().Subscribe(args => received = args);
            try
            {
                var message = string.Empty;
                Assert.Equal(Result.Succeeded, command.Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet()));
            }
            finally
            {
                EventAggregator.GetEvent<ShowInstanceNavigator>().Unsubscribe(token);
            }

            Assert.NotNull(received);
            Assert.Equal(instance.Id, received.ElementId);
            Assert.Same(uiApplication, received.UIApplication);
        }
    }
}
