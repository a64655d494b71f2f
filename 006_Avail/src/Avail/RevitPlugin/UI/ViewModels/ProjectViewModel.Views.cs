using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using AVAIL.UI.Core.ViewModels;

using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Views;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public partial class ProjectViewModel
    {
        void SetupViews(UIApplication application)
        {
            try
            {
                // Filter cannot go from ViewCategoryGroup to View
                // Could do this twice, but instead we can filter the group type from the FilteredCollector
                FilteredElementCollector views = new FilteredElementCollector(application.ActiveUIDocument.Document);

                // Multiple Class Filter Example - Find 3D, floor plan and elevation views
                ElementMulticlassFilter classFilter = new ElementMulticlassFilter(new List<Type>
                {
                    typeof(View3D),
                    typeof(ViewPlan),
                    typeof(ViewSection)
                });

                // Only non-template views of the three view classes pass. Drafting views and
                // legends are collected elsewhere.
                views.WherePasses(classFilter).WhereElementIsViewIndependent();

                List<View> viewElements = views.OfType<View>().ToList();
                if (viewElements.Count() == 0)
                {
                    return;
                }

                foreach (View viewElement in viewElements)
                {
                    ItemViewModel item = BuildViewItem(viewElement);
                    if (item != null)
                    {
                        ProjectData.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }
    }
}
