/*
 * Adds items for CAD link types, Revit link types and image types, in that order. CAD link and
 * image items get instance ids, status and counts from the document. Revit link items get no
 * instance lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using AVAIL.UI.Core.ViewModels;

using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Views;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public partial class ProjectViewModel
    {
        void SetupLinks(UIApplication application)
        {
            try
            {
                List<CADLinkType> cadTypes = application.ActiveUIDocument.Document.GetCADLinkTypes().ToList();
                List<RevitLinkType> linkTypes = application.ActiveUIDocument.Document.GetRevitLinkTypes().ToList();

                foreach (CADLinkType cType in cadTypes)
                {
                    ItemViewModel item = new ItemViewModel(cType);
                    // CAD link types count their import instances by type Id, with no rows built
                    // yet.
                    BuildSelectedCadLinkInstances(application, item, false);
                    ProjectData.Add(item);
                }

                foreach (RevitLinkType rType in linkTypes)
                {
                    // Revit link types skip any instance lookup, so their count and status are
                    // whatever the constructor sets.
                    ItemViewModel item = new ItemViewModel(rType);
                    ProjectData.Add(item);
                }

                List<ImageType> imageTypes = application.ActiveUIDocument.Document.GetImageTypes().ToList();
                // Image instances are fetched once here and filtered per type inside
                // BuildSelectedImageInstances, instead of one document query per image type.
                List<ImageInstance> imageInstances = application.ActiveUIDocument.Document.GetImageInstances().ToList();

                foreach (ImageType iType in imageTypes)
                {
                    ItemViewModel item = new ItemViewModel(iType);
                    BuildSelectedImageInstances(application, item, imageInstances, false);
                    ProjectData.Add(item);
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }
    }
}
