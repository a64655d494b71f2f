/*
 * Adds one item per sheet, whose children are the view and schedule items already in ProjectData
 * that are placed on that sheet.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using AVAIL.UI.Core.ViewModels;

using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Views;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public partial class ProjectViewModel
    {
        void SetupSheets(UIApplication application)
        {
            try
            {
                foreach (ViewSheet sheet in application.ActiveUIDocument.Document.GetSheets())
                {
                    ItemViewModel item = BuildSheetItem(sheet);
                    ProjectData.Add(item);
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        ItemViewModel BuildSheetItem(ViewSheet sheet)
        {
            ItemViewModel item = new ItemViewModel(sheet);

            // Children are looked up in ProjectData, so only views and schedules whose items were
            // added before this call are found. SetupProject runs SetupSheets after those steps.
            BuildViewsOnSheetList(sheet, item);
            // For a sheet, InstanceCount is the number of placed views and schedules found as
            // children.
            item.InstanceCount = item.Children.Count;

            return item;
        }
    }
}
