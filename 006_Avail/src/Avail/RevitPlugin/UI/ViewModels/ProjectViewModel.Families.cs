/*
 * Builds one item per loadable family in a project document, with a child for each family type
 * that has a name. BuildFamilyItem picks the category label and category. BuildFamilyTypes then
 * fills Children, mirrors them into SubItemList by Id, and sets the non-editable status and the
 * count. BuildFamilyTypeListItem reuses any child with the same Id, so calling it twice for one
 * symbol never adds a second row. BuildItem in the main file also calls it when a new type appears
 * in the model.
 */
using System;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using AVAIL.UI.Core.ViewModels;
using AVAIL.UI.Core.Extensions;

using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Enums;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public partial class ProjectViewModel
    {
        void SetupFamilies(UIApplication application)
        {
            try
            {
                Document document = application.ActiveUIDocument.Document;
                // Family documents skip this step entirely, so their ProjectData holds no family
                // items.
                if (document.IsFamilyDocument)
                {
                    return;
                }

                var modelFamilies = document.GetModelFamilies();
                foreach (Family family in modelFamilies)
                {
                    ItemViewModel modelFamily = BuildFamilyItem(family);
                    ProjectData.Add(modelFamily);
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        static ItemViewModel BuildFamilyItem(Family family)
        {
            // Every annotation family shares the label "Annotation Symbols", while other families
            // show their own category name.
            string categoryName = family.FamilyCategory.CategoryType == CategoryType.Annotation
                ? "Annotation Symbols" : family.GetCategoryName();

            // The category's Id value is cast straight to BuiltInCategory. For a built-in
            // category, the ElementId value equals its enum value.
            ItemViewModel item = new ItemViewModel(family, categoryName,
                (BuiltInCategory)family.FamilyCategory.Id.Value);

            BuildFamilyTypes(item, family);

            return item;
        }

        static void BuildFamilyTypes(ItemViewModel familyItem, Family family)
        {
            // Children is cleared so the rebuild starts from the family's current symbols.
            // SubItemList is not cleared here; the loop below merges into it by Id.
            familyItem.Children?.Clear();
            familyItem.SubItemList.IsViewingTypes = true;
            var symbols = family.GetFamilySymbols();
            foreach (FamilySymbol symbol in symbols)
            {
                BuildFamilyTypeListItem(symbol, familyItem);
            }

            // Each child replaces any SubItemList entry with the same Id by removing it and adding
            // the child again. The list therefore holds the current object once, not a stale copy
            // beside it.
            foreach (var item in familyItem.Children)
            {
                ItemViewModel itm = familyItem.SubItemList.FirstOrDefault(x => x.Id.IsEqualTo(item.Id));
                if (itm == null)
                {
                    familyItem.SubItemList.Add(item);
                }
                else
                {
                    familyItem.SubItemList.Remove(itm);
                    familyItem.SubItemList.Add(item);
                }

                familyItem.SubItemList.ParentItemTitle = familyItem.ItemTitle;
            }

            if (!family.IsEditable)
            {
                familyItem.ItemStatus = ItemStatus.NonEditable;
            }

            // For a family, InstanceCount is the number of types in SubItemList, not the number of
            // placed instances. For example, three named types give 3.
            familyItem.InstanceCount = familyItem.SubItemList.Count();
        }

        /// <summary>
        /// Returns the existing child with the symbol's Id, or a new child whose Parent is set and
        /// which is added to parentListItem.Children. A symbol whose name is blank after trimming
        /// yields null, and so does any exception, which is logged.
        /// </summary>
        static ItemViewModel BuildFamilyTypeListItem(FamilySymbol symbol, ItemViewModel parentListItem)
        {
            ItemViewModel item = null;
            try
            {
                // Revit 2022 Fix - Annotations with no name now appear as FamilySymbols
                if (!symbol.Name.Trim().Equals(string.Empty))
                {
                    ItemViewModel itm = parentListItem.Children.FirstOrDefault(x => x.Id.IsEqualTo(symbol.Id));
                    if (itm != null)
                    {
                        item = itm;
                    }
                    else
                    {
                        item = new ItemViewModel(symbol)
                        {
                            Parent = parentListItem
                        };

                        parentListItem.Children.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error("BuildFamilyTypeListItem: Failed to add family to list", e);
            }

            return item;
        }
    }
}
