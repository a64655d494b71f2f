/*
 * Adds one item to ProjectData for each assembly type in the active document, and fills each
 * item's instance ids, count and status from the document's assembly instances.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using AVAIL.UI.Core.ViewModels;

using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Views;
using Avail.RevitPlugin.UI.Helpers;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public partial class ProjectViewModel
    {
        /// <summary>
        /// An exception stops the loop and is logged, so assemblies added before the failure stay
        /// in ProjectData and the rest are skipped.
        /// </summary>
        void SetupAssemblies(UIApplication application)
        {
            try
            {
                var assemblies = application.ActiveUIDocument.Document.GetAssemblies();
                foreach (AssemblyType assembly in assemblies)
                {
                    ItemViewModel item = BuildAssemblyItem(assembly);
                    ProjectData.Add(item);
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        ItemViewModel BuildAssemblyItem(AssemblyType assembly)
        {
            var item = new ItemViewModel(assembly);

            // Passing false fills only InstanceIds, InstanceCount and ItemStatus. Instance rows
            // are built later, when the navigator or BuildInstancesList asks for them.
            BuildSelectedAssemblyInstances(RevitApp.UIApplication, item, false);

            return item;
        }
    }
}
