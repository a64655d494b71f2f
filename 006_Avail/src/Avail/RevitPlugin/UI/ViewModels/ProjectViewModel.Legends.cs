/*
 * Adds an item to ProjectData for each legend the document's GetLegends returns, with no instance
 * data or children.
 */
using System;

using Autodesk.Revit.UI;

using AVAIL.UI.Core.ViewModels;

using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Views;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public partial class ProjectViewModel
    {
        /// <summary>
        /// An exception stops the loop and is logged, and legends already added remain in
        /// ProjectData.
        /// </summary>
        void SetupLegends(UIApplication application)
        {
            try
            {
                var legends = application.ActiveUIDocument.Document.GetLegends();
                foreach (var legend in legends)
                {
                    ItemViewModel lItem = new ItemViewModel(legend);
                    ProjectData.Add(lItem);
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }
    }
}
