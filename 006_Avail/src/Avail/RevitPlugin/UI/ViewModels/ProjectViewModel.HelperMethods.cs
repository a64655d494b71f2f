/*
 * Fills an item's instance data from the active document: InstanceIds, InstanceCount, ItemStatus
 * and, when asked, one InstanceItemViewModel child per instance. Each BuildSelected method clears
 * Children, finds the instances of the item's type, and sets Selected when at least one exists,
 * Unselected otherwise. The Build...InstanceListItem methods create those child rows and drop rows
 * with blank names or blank subtitles. Family types follow three routes by category: non-tag
 * annotation symbols (title blocks with their own finder), tags, and model or generic annotation
 * instances. Setup code passes false so only counts are filled, while the navigator and
 * BuildInstancesList pass true to build rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

using AVAIL.UI.Core.ViewModels;
using AVAIL.UI.Core.Extensions;
using Avail.RevitPlugin.UI.Enums;

using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;

namespace Avail.RevitPlugin.UI.ViewModels
{
    public partial class ProjectViewModel
    {
        /// <summary>
        /// Sets status, ids and count for a family type without building rows or touching Children.
        /// If the item's Id does not resolve to a FamilySymbol, the item is left unchanged.
        /// </summary>
        static void SetInstanceCountOnly(UIApplication application, ItemViewModel item)
        {
            Document document = application.ActiveUIDocument.Document;
            if (document.GetElement(item.Id) is FamilySymbol symbol)
            {
                Category category = symbol.Family.FamilyCategory;
                BuiltInCategory builtInCategory = category.BuiltInCategory;
                // Tags, and annotation categories other than generic annotation, are looked up as
                // annotation elements. Everything else, generic annotations included, is searched
                // as family instances in the else branch.
                if (category.IsTagCategory || (category.CategoryType == CategoryType.Annotation &&
                    builtInCategory != BuiltInCategory.OST_GenericAnnotation))
                {
                    // Categories listed in Constants.NON_TAG_ANNOTATION_SYMBOLS are treated as
                    // non-tag symbols. Title blocks among them use their own finder, and its
                    // result is cast to Element so both sources give one list type.
                    if (Constants.NON_TAG_ANNOTATION_SYMBOLS.Contains(builtInCategory))
                    {
                        List<Element> nonTags = builtInCategory == BuiltInCategory.OST_TitleBlocks
                            ? document.FindTitleBlockInstances(symbol.Id).Cast<Element>().ToList()
                            : document.FindNonTagAnnotationInstancesBySymbolId(symbol.Id).ToList();

                        // Example: a symbol placed three times gets Selected, three ids and
                        // InstanceCount 3. With no placements it gets Unselected, an empty id list
                        // and 0.
                        item.ItemStatus = nonTags.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
                        item.InstanceIds = nonTags.Select(x => x.Id).ToList();
                        item.InstanceCount = nonTags.Count;
                    }
                    else
                    {
                        // Tag categories count IndependentTag elements that use this symbol.
                        List<IndependentTag> tags = document.FindTagsBySymbolId(symbol.Id).ToList();
                        item.ItemStatus = tags.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
                        item.InstanceIds = tags.Select(x => x.Id).ToList();
                        item.InstanceCount = tags.Count;
                    }
                }
                //Model categories and generic annotation families
                else
                {
                    // Model families and generic annotations count FamilyInstance elements of this
                    // symbol.
                    var instances = document.FindFamilyInstancesBySymbolId(symbol.Id).ToList();
                    item.ItemStatus = instances.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
                    item.InstanceIds = instances.Select(x => x.Id).ToList();
                    item.InstanceCount = instances.Count;
                }
            }
        }

        /// <summary>
        /// Uses the same category routing as SetInstanceCountOnly, but also builds a child row per
        /// instance. Here the count comes from Children, not from the id list.
        /// </summary>
        static void BuildSelectedFamilyTypeInstances(UIApplication application, ItemViewModel item)
        {
            item.Children.Clear();

            Document document = application.ActiveUIDocument.Document;
            if (document.GetElement(item.Id) is FamilySymbol symbol)
            {
                Category category = symbol.Family.FamilyCategory;
                BuiltInCategory builtInCategory = category.BuiltInCategory;
                if (category.IsTagCategory || (category.CategoryType == CategoryType.Annotation &&
                    builtInCategory != BuiltInCategory.OST_GenericAnnotation))
                {
                    if (Constants.NON_TAG_ANNOTATION_SYMBOLS.Contains(builtInCategory))
                    {
                        var nonTags = builtInCategory == BuiltInCategory.OST_TitleBlocks ?
                            document.FindTitleBlockInstances(symbol.Id).Cast<Element>().ToList() :
                            document.FindNonTagAnnotationInstancesBySymbolId(symbol.Id).ToList();
                        item.ItemStatus = nonTags.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
                        item.InstanceIds = nonTags.Select(x => x.Id).ToList();
                        // Rows are built from the same list that filled InstanceIds, so ids and
                        // rows refer to the same elements apart from dropped blank rows.
                        foreach (Element nTag in nonTags)
                        {
                            BuildFamilyInstanceListItem(nTag, item);
                        }
                    }
                    else
                    {
                        List<IndependentTag> tags = document.FindTagsBySymbolId(symbol.Id).ToList();
                        item.ItemStatus = tags.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
                        item.InstanceIds = tags.Select(x => x.Id).ToList();
                        foreach (IndependentTag tag in tags)
                        {
                            BuildFamilyInstanceListItem(tag, item);
                        }
                    }
                }
                else
                {
                    var instances = document.FindFamilyInstancesBySymbolId(symbol.Id).ToList();
                    item.ItemStatus = instances.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
                    item.InstanceIds = instances.Select(x => x.Id).ToList();
                    foreach (FamilyInstance instance in instances)
                    {
                        BuildFamilyInstanceListItem(instance, item);
                    }
                }

                // Rows dropped for blank names or subtitles lower this count below
                // InstanceIds.Count. For example, four instances with one blank subtitle give four
                // ids but InstanceCount 3.
                item.InstanceCount = item.Children.Count;
            }
        }

        /// <summary>
        /// Takes the instance list the caller already found, such as the dictionary lookup in
        /// BuildGroupItem, instead of querying the document. InstanceCount is the id count whether
        /// or not rows are built.
        /// </summary>
        static void BuildSelectedGroupInstances(UIApplication application, ItemViewModel item, List<Group> instances, bool buildInstancesList = false)
        {
            item.Children.Clear();
            Document document = application.ActiveUIDocument.Document;
            item.ItemStatus = instances.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
            item.InstanceIds = instances.Select(x => x.Id).ToList();
            if (buildInstancesList)
            {
                foreach (Group instance in instances)
                {
                    BuildGroupInstanceListItem(instance, item);
                }
            }

            item.InstanceCount = item.InstanceIds.Count;
        }

        /// <summary>
        /// Queries the document for groups of this type, so the result reflects the model at call
        /// time. The navigator and BuildInstancesList use it to rebuild rows each time.
        /// </summary>
        static void BuildSelectedGroupInstances(UIApplication application, ItemViewModel item, bool buildInstancesList = false)
        {
            item.Children.Clear();
            var instances = application.ActiveUIDocument.Document.FindGroupsByGroupTypeId(item.Id).ToList();
            item.ItemStatus = instances.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
            item.InstanceIds = instances.Select(x => x.Id).ToList();
            if (buildInstancesList)
            {
                foreach (Group instance in instances)
                {
                    BuildGroupInstanceListItem(instance, item);
                }
            }

            item.InstanceCount = item.InstanceIds.Count;
        }

        /// <summary>
        /// The schedule overload is fed by the ScheduleId dictionary built in SetupSchedules, so an
        /// unplaced schedule arrives with an empty list.
        /// </summary>
        static void BuildSelectedScheduleInstances(UIApplication application, ItemViewModel item, List<ScheduleSheetInstance> instances, bool buildInstancesList = false)
        {
            item.Children.Clear();
            Document document = application.ActiveUIDocument.Document;
            item.ItemStatus = instances.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
            item.InstanceIds = instances.Select(x => x.Id).ToList();
            if (buildInstancesList)
            {
                foreach (ScheduleSheetInstance instance in instances)
                {
                    BuildScheduleInstanceListItem(instance, item);
                }
            }

            item.InstanceCount = item.InstanceIds.Count;
        }

        static void BuildSelectedScheduleInstances(UIApplication application, ItemViewModel item, bool buildInstancesList = false)
        {
            item.Children.Clear();
            // A sheet instance belongs to this item when its ScheduleId equals the item's Id.
            var instances = application.ActiveUIDocument.Document.GetSheetScheduleSheetInstances(x => x.ScheduleId == item.Id).ToList();
            item.ItemStatus = instances.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
            item.InstanceIds = instances.Select(x => x.Id).ToList();
            if (buildInstancesList)
            {
                foreach (ScheduleSheetInstance instance in instances)
                {
                    BuildScheduleInstanceListItem(instance, item);
                }
            }

            item.InstanceCount = item.InstanceIds.Count;
        }

        static void BuildSelectedAssemblyInstances(UIApplication application, ItemViewModel item, bool buildInstancesList = false)
        {
            item.Children.Clear();
            // Assembly instances match when their type Id equals the item's Id.
            var instances = application.ActiveUIDocument.Document.GetAssemblyInstances(x => x.GetTypeId() == item.Id).ToList();
            item.ItemStatus = instances.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
            item.InstanceIds = instances.Select(x => x.Id).ToList();
            if (buildInstancesList)
            {
                foreach (AssemblyInstance instance in instances)
                {
                    BuildAssemblyInstanceListItem(instance, item);
                }
            }

            item.InstanceCount = item.InstanceIds.Count;
        }

        /// <summary>
        /// Filters a caller-supplied list of all image instances by type. This lets SetupLinks
        /// query the document for images once for every image type.
        /// </summary>
        static void BuildSelectedImageInstances(UIApplication application, ItemViewModel item, List<ImageInstance> imageInstances, bool buildInstancesList = false)
        {
            item.Children.Clear();
            Document document = application.ActiveUIDocument.Document;
            var instances = imageInstances.Where(x => x.GetTypeId() == item.Id).ToList();
            item.ItemStatus = instances.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
            item.InstanceIds = instances.Select(x => x.Id).ToList();
            if (buildInstancesList)
            {
                foreach (ImageInstance instance in instances)
                {
                    BuildImageInstanceListItem(instance, item);
                }
            }

            item.InstanceCount = item.InstanceIds.Count;
        }

        /// <summary>
        /// Serves link items. When the item's Id resolves to an ImageType, it counts image
        /// instances of that type; otherwise it counts import instances of the type. SetupLinks
        /// calls it for CAD link types, and the navigator and BuildInstancesList call it for any
        /// Links item.
        /// </summary>
        static void BuildSelectedCadLinkInstances(UIApplication application, ItemViewModel item, bool buildInstancesList = false)
        {
            item.Children.Clear();
            Document document = application.ActiveUIDocument.Document;
            if (application.ActiveUIDocument.Document.GetElement(item.Id) is ImageType)
            {
                var instances = document.GetImageInstances(x => x.GetTypeId() == item.Id).ToList();
                item.ItemStatus = instances.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
                item.InstanceIds = instances.Select(x => x.Id).ToList();
                if (buildInstancesList)
                {
                    foreach (ImageInstance instance in instances)
                    {
                        BuildImageInstanceListItem(instance, item);
                    }
                }

                item.InstanceCount = item.InstanceIds.Count;
            }
            else
            {
                // Non-image link types are matched through ImportInstance elements whose type Id
                // equals the item's Id.
                var instances = document.GetImportInstances(x => x.GetTypeId() == item.Id).ToList();
                item.ItemStatus = instances.Count > 0 ? ItemStatus.Selected : ItemStatus.Unselected;
                item.InstanceIds = instances.Select(x => x.Id).ToList();
                if (buildInstancesList)
                {
                    foreach (ImportInstance instance in instances)
                    {
                        BuildImportInstanceListItem(instance, item);
                    }
                }

                item.InstanceCount = item.InstanceIds.Count;
            }
        }

        // Builds a list item for a family instance, tag or annotation.
        static void BuildFamilyInstanceListItem(Element instance, ItemViewModel parentListItem)
        {
            // Any exception from reading Name or building the row is logged, and no row is added
            // for that instance.
            try
            {
                // An instance whose name is blank after trimming gets no row.
                if (!instance.Name.Trim().Equals(string.Empty))
                {
                    InstanceItemViewModel item = null;
                    // FamilyInstance and IndependentTag take their own constructor overloads.
                    // Other elements passed as Element from the non-tag annotation branch use the
                    // general one.
                    if (instance is FamilyInstance familyInstance)
                    {
                        item = new InstanceItemViewModel(familyInstance, parentListItem);
                    }
                    else if (instance is IndependentTag independentTag)
                    {
                        item = new InstanceItemViewModel(independentTag, parentListItem);
                    }
                    else
                    {
                        item = new InstanceItemViewModel(instance, parentListItem);
                    }

                    // Trying to prevent blank entries when the API fails
                    if (item != null && !string.IsNullOrWhiteSpace(item.ItemSubTitle))
                    {
                        parentListItem.Children.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add FamilyInstance to list - ERROR ", e);
            }
        }

        /// <summary>
        /// The group, image, import, assembly and schedule row builders below follow one pattern:
        /// skip blank names, build the row, add it only when its subtitle is not blank, and log any
        /// exception without adding a row.
        /// </summary>
        static void BuildGroupInstanceListItem(Group instance, ItemViewModel parentListItem)
        {
            try
            {
                if (!instance.Name.Trim().Equals(string.Empty))
                {
                    InstanceItemViewModel item = new InstanceItemViewModel(instance, parentListItem);

                    // Trying to prevent blank entries when the API fails
                    if (!string.IsNullOrWhiteSpace(item.ItemSubTitle))
                    {
                        parentListItem.Children.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add Group to list - ERROR ", e);
            }
        }

        /// <summary>
        /// Called for image instances by both BuildSelectedImageInstances and
        /// BuildSelectedCadLinkInstances.
        /// </summary>
        static void BuildImageInstanceListItem(ImageInstance instance, ItemViewModel parentListItem)
        {
            try
            {
                if (!instance.Name.Trim().Equals(string.Empty))
                {
                    InstanceItemViewModel item = new InstanceItemViewModel(instance, parentListItem);

                    // Trying to prevent blank entries when the API fails
                    if (!string.IsNullOrWhiteSpace(item.ItemSubTitle))
                    {
                        parentListItem.Children.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add ImageInstance item to list - ERROR ", e);
            }
        }

        static void BuildImportInstanceListItem(ImportInstance instance, ItemViewModel parentListItem)
        {
            try
            {
                if (!instance.Name.Trim().Equals(string.Empty))
                {
                    InstanceItemViewModel item = new InstanceItemViewModel(instance, parentListItem);

                    // Trying to prevent blank entries when the API fails
                    if (!string.IsNullOrWhiteSpace(item.ItemSubTitle))
                    {
                        parentListItem.Children.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add ImportInstance to list - ERROR ", e);
            }
        }

        static void BuildAssemblyInstanceListItem(AssemblyInstance instance, ItemViewModel parentListItem)
        {
            try
            {
                if (!instance.Name.Trim().Equals(string.Empty))
                {
                    InstanceItemViewModel item = new InstanceItemViewModel(instance, parentListItem);

                    // Trying to prevent blank entries when the API fails
                    if (!string.IsNullOrWhiteSpace(item.ItemSubTitle))
                    {
                        parentListItem.Children.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add AssemblyInstance to list - ERROR ", e);
            }
        }

        /// <summary>
        /// BuildItem calls this after recomputing the schedule's ids, so a new placement adds a row
        /// to whatever Children already holds.
        /// </summary>
        static void BuildScheduleInstanceListItem(ScheduleSheetInstance instance, ItemViewModel parentListItem)
        {
            try
            {
                if (!instance.Name.Trim().Equals(string.Empty))
                {
                    InstanceItemViewModel item = new InstanceItemViewModel(instance, parentListItem);

                    // Trying to prevent blank entries when the API fails
                    if (!string.IsNullOrWhiteSpace(item.ItemSubTitle))
                    {
                        parentListItem.Children.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add ScheduleSheetInstance to list - ERROR ", e);
            }
        }
    }
}
