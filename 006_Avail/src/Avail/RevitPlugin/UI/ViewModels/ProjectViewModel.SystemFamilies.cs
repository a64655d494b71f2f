/*
 * Adds an item for each system family type that GetSystemFamilies returns. Annotation types are
 * labelled "Annotation Symbols" and other types use their category name; types without a category
 * or a family name are left out.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using AVAIL.UI.Core.ViewModels;
using AVAIL.UI.Core.Extensions;

using Avail.RevitPlugin.UI.Extensions;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public partial class ProjectViewModel
    {
        void SetupSystemFamilies(UIApplication application)
        {
            try
            {
                Document document = application.ActiveUIDocument.Document;
                var systemFamilies = document.GetSystemFamilies();
                foreach (ElementType type in systemFamilies)
                {
                    ItemViewModel typeItem = BuildSystemFamilyItem(type);
                    if (typeItem != null)
                    {
                        ProjectData.Add(typeItem);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Returns null for a type with no category or an empty FamilyName; otherwise it returns an
        /// item with the chosen category label.
        /// </summary>
        static ItemViewModel BuildSystemFamilyItem(ElementType systemFamily)
        {
            ItemViewModel item = null;
            // A type with no category returns here before the label is computed.
            if (systemFamily.Category == null)
            {
                return item;
            }

            // Annotation types share the "Annotation Symbols" label, matching how family items are
            // labelled in BuildFamilyItem.
            string categoryName = systemFamily.Category?.CategoryType == CategoryType.Annotation
                ? "Annotation Symbols"
                : systemFamily.GetCategoryName();

            // Types with no family name get no item and return null. The caller skips that null
            // rather than adding it to ProjectData.
            if (!string.IsNullOrEmpty(systemFamily.FamilyName))
            {
                item = new ItemViewModel(systemFamily, categoryName);
            }

            return item;
        }
    }
}
