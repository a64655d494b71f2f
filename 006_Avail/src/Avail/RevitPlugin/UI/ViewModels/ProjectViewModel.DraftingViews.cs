/*
 * Turns the document's drafting views into items for ProjectData through BuildViewItem. SetupViews
 * and BuildItem use the same helper for 3D, plan, section and other views. BuildViewItem returns
 * null when a view's type does not resolve to a ViewFamilyType, and callers skip that null.
 */
using System;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using AVAIL.UI.Core.ViewModels;
using AVAIL.UI.Core.Extensions;

using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public partial class ProjectViewModel
    {
        void SetupDraftingViews(UIApplication application)
        {
            try
            {
                Document document = application.ActiveUIDocument.Document;

                var draftingViews = document.GetDraftingViews();
                if (!draftingViews.Any())
                {
                    return;
                }

                foreach (ViewDrafting dView in draftingViews)
                {
                    ItemViewModel draftingView = BuildViewItem(dView);
                    // A null comes back for views whose type is not a ViewFamilyType, so those get
                    // no entry.
                    if (draftingView != null)
                    {
                        ProjectData.Add(draftingView);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// A non-template legend gets an item added to ProjectData at once. If the view's type then
        /// resolves to a ViewFamilyType, a new item built with that type becomes the return value.
        /// Null comes back only when neither case applies.
        /// </summary>
        ItemViewModel BuildViewItem(View view)
        {
            ItemViewModel item = null;
            Document document = view.Document;
            if (view.ViewType == ViewType.Legend && !view.IsTemplate)
            {
                item = new ItemViewModel(view);
                ProjectData.Add(item);
            }

            // Only add an item if the view is assigned to a ViewFamilyType.
            if (document.GetElement(view.GetTypeId()) is ViewFamilyType vfType)
            {
                // Drafting views.
                if (view is ViewDrafting drafting)
                {
                    // Drafting views take the constructor overload for ViewDrafting, and every
                    // other view with a ViewFamilyType takes the general View overload below.
                    item = new ItemViewModel(drafting, vfType);
                }
                // Legends
                else
                {
                    item = new ItemViewModel(view, vfType);
                }
            }
            return item;
        }
    }
}
