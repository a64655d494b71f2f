/*
 * Extension methods over Revit Document, UIDocument and View that find elements by class,
 * category, id, name or a caller predicate. Most of them build a FilteredElementCollector, narrow
 * it with class, category and view-independence filters, and then apply an optional Func predicate
 * through LINQ. Path helpers strip the "_detached" marker or resolve a workshared central path,
 * and GetDocumentType classifies a document by its family flag and file extension. Many queries
 * return lazy sequences, so the collector runs when the caller enumerates the result, not when the
 * method returns. Lookup failures are mostly caught and written to one shared logger, and the
 * caller gets null, an empty collection or a fallback value instead of an exception.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using AVAIL.UI.Core.Extensions;
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Group = Autodesk.Revit.DB.Group;

namespace Avail.RevitPlugin.UI.Extensions
{
    /// <summary>
    /// Static extension class with no state except the logger, so its methods can be called in any
    /// order and need no setup beyond a valid Revit document, view or UI document.
    /// </summary>
    public static class DocumentExtensions
    {
        /// <summary>
        /// One named logger serves the whole class. Most failures are logged at Error, but
        /// FindInstancesByCategory, GetLevels and GetElementsOnLevel log only at Debug, so their
        /// failures stay quiet at normal log levels.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("Priravio.RevitPlugin.UI");

        /// <summary>
        /// Delegates to the Document overload. The outer try also covers reading document.Document,
        /// so a failure at that step gives the same Guid.Empty text as a failure in the exporter.
        /// </summary>
        public static string GetIfcGuid(this UIDocument document)
        {
            var projectId = Guid.Empty.ToString();
            try
            {
                projectId = GetIfcGuid(document.Document);
            }
            catch (Exception)
            {
                // ignore
            }

            return projectId;
        }

        /// <summary>
        /// Builds the building-level IFC GUID for the document and turns it back into a System.Guid
        /// string. FromIfcGUID comes from the PRIRAVIO core extensions. Any failure in the exporter
        /// or the conversion gives Guid.Empty as text.
        /// </summary>
        public static string GetIfcGuid(this Document document)
        {
            try
            {
                return ExporterIFCUtils.CreateProjectLevelGUID(document, IFCProjectLevelGUIDType.Building).FromIfcGUID().ToString();
            }
            catch (Exception)
            {
                return Guid.Empty.ToString();
            }
        }

        /// <summary>
        /// Returns the path a user would recognise for the model. It starts from PathName, with
        /// null replaced by an empty string. A detached copy has "_detached" removed, so
        /// "Tower_detached.rvt" becomes "Tower.rvt". A workshared document that is not detached
        /// reports its central model path instead. Any exception keeps whatever value was assigned
        /// before it.
        /// </summary>
        public static string GetFilePath(this Document document)
        {
            var filePath = document.PathName ?? string.Empty;

            try
            {
                // The two branches never both run, because the second one requires IsDetached to
                // be false.
                if (document.PathName != null && document.IsDetached)
                {
                    filePath = document.PathName.Replace("_detached", string.Empty);
                }

                if (document.IsWorkshared && !document.IsDetached)
                {
                    var modelPath = document.GetWorksharingCentralModelPath();

                    // A missing or empty central path keeps the PathName value, so a workshared
                    // document with no usable central path falls back to its own path.
                    if (modelPath != null && modelPath.Empty == false)
                    {
                        filePath = ModelPathUtils.ConvertModelPathToUserVisiblePath(modelPath);
                    }
                }
            }
            catch (Exception)
            {
                // Ignore model path errors
            }


            return filePath;
        }

        /// <summary>
        /// Same "_detached" stripping as GetFilePath, but with no central-model lookup and no null
        /// substitution, so a null PathName comes back as null.
        /// </summary>
        public static string GetPathName(this Document document)
        {
            var pathName = document.PathName;

            if (document.PathName != null && document.IsDetached)
            {
                pathName = document.PathName.Replace("_detached", string.Empty);
            }

            return pathName;
        }

        /// <summary>
        /// Replace removes every occurrence of "_detached" in the title, not only a trailing one.
        /// The title of a document that is not detached is returned unchanged.
        /// </summary>
        public static string GetTitle(this Document document)
        {
            var title = document.Title;

            if (document.IsDetached)
            {
                title = document.Title.Replace("_detached", string.Empty);
            }

            return title;
        }

        /// <summary>
        /// Copies the collector into a list inside the try, so an exception raised while iterating
        /// is caught here. The caller then gets the design options read so far, or an empty list.
        /// </summary>
        public static IEnumerable<DesignOption> GetDesignOptions(this Document document)
        {
            var retType = new List<DesignOption>();
            try
            {
                var fieldsarray = new FilteredElementCollector(document).OfClass(typeof(DesignOption)).Cast<DesignOption>();
                foreach (var design in fieldsarray)
                {
                    retType.Add(design);
                }
            }
            catch (Exception) { }
            return retType;
        }

        #region Elements

        /// <summary>
        /// Collects elements visible in the given view. The inverted ElementCategoryFilter on
        /// InvalidElementId drops elements whose category is the invalid id. The optional class and
        /// predicate then narrow the result, and the predicate form is a lazy LINQ sequence.
        /// </summary>
        public static IEnumerable<Element> GetElements(this View view, Type type = null, Func<Element, bool> predicate = null)
        {
            var result = new FilteredElementCollector(view.Document, view.Id)
                .WherePasses(new ElementCategoryFilter(ElementId.InvalidElementId, true));

            // OfClass is applied after the category filter and returns the same collector, now
            // narrowed to that class.
            if (type != null) result = result.OfClass(type);

            return predicate == null ? result : result.Where(predicate);
        }

        /// <summary>
        /// Same query as the View overload, except that the collector is built on the supplied
        /// document with the view's id, so the view id is resolved in that document.
        /// </summary>
        public static IEnumerable<Element> GetElements(this Document document, View view, Type type = null, Func<Element, bool> predicate = null)
        {
            var result = new FilteredElementCollector(document, view.Id);
            // WherePasses narrows the collector in place and returns the same collector, so the
            // filter still applies when the return value is discarded.
            result.WherePasses(new ElementCategoryFilter(ElementId.InvalidElementId, true));

            if (type != null) result = result.OfClass(type);

            return predicate == null ? result : result.Where(predicate);
        }

        /// <summary>
        /// Returns ids of elements visible in the view. When isElementType is left true, no
        /// type/instance restriction is added; passing false adds WhereElementIsNotElementType.
        /// </summary>
        public static ICollection<ElementId> GetElementIds(this View view, bool isElementType = true, Func<Element, bool> predicate = null)
        {
            var collector = new FilteredElementCollector(view.Document, view.Id);
            collector.WherePasses(new ElementCategoryFilter(ElementId.InvalidElementId, true));

            if (!isElementType)
            {
                collector.WhereElementIsNotElementType();
            }

            // With no predicate, the collector's own ToElementIds is used. With a predicate, each
            // element is tested in memory and its id is copied into a new Collection, so both
            // branches return a materialised collection.
            return predicate == null ? collector.ToElementIds() : new Collection<ElementId>(collector.Where(predicate).Select(x => x.Id).ToList());
        }

        /// <summary>
        /// Document-scoped twin of the View overload above; the view only supplies its id for the
        /// collector scope.
        /// </summary>
        public static ICollection<ElementId> GetElementIds(this Document document, View view, bool isElementType = true, Func<Element, bool> predicate = null)
        {
            var collector = new FilteredElementCollector(document, view.Id);
            collector.WherePasses(new ElementCategoryFilter(ElementId.InvalidElementId, true));

            if (!isElementType)
            {
                collector.WhereElementIsNotElementType();
            }

            return predicate == null ? collector.ToElementIds() : new Collection<ElementId>(collector.Where(predicate).Select(x => x.Id).ToList());
        }

        /// <summary>
        /// Typed variant of the view query. OfClass(typeof(T)) filters inside the collector and
        /// Cast&lt;T&gt; converts the results, so T is expected to be an Element class. Unlike most
        /// queries here, both branches call ToList, so the result is fully read before returning.
        /// </summary>
        public static ICollection<T> GetElementsOfType<T>(this Document document, View view, bool isElementType = true, Func<T, bool> predicate = null)
        {
            var collector = new FilteredElementCollector(document, view.Id);
            collector.WherePasses(new ElementCategoryFilter(ElementId.InvalidElementId, true));

            if (!isElementType)
            {
                collector.WhereElementIsNotElementType();
            }

            collector = collector.OfClass(typeof(T));

            return predicate == null ? collector.Cast<T>().ToList() : collector.Cast<T>().Where(predicate).ToList();
        }

        /// <summary>
        /// Combines the id and type queries: the class filter is optional and passed as a Type, and
        /// ids are returned. With a null type, isElementType true and no predicate, every element
        /// id in the view that passes the category filter is returned.
        /// </summary>
        public static ICollection<ElementId> GetElementIdsOfType(this Document document, View view, Type type = null, bool isElementType = true, Func<Element, bool> predicate = null)
        {
            var collector = new FilteredElementCollector(document, view.Id);
            collector.WherePasses(new ElementCategoryFilter(ElementId.InvalidElementId, true));

            if (!isElementType)
            {
                collector.WhereElementIsNotElementType();
            }

            if (type != null)
            {
                collector = collector.OfClass(type);
            }

            return predicate == null ? collector.ToElementIds() : new Collection<ElementId>(collector.Where(predicate).Select(x => x.Id).ToList());
        }

        #endregion

        #region Drafting Views

        /// <summary>
        /// Returns the first drafting view matching the predicate, or null. The multiclass filter
        /// holds a single type, WhereElementIsViewIndependent drops elements owned by a view, and
        /// OfType&lt;ViewDrafting&gt; casts what remains.
        /// </summary>
        public static ViewDrafting GetDraftingView(this Document document, Func<ViewDrafting, bool> predicate)
        {
            var unfilteredelementsFilter = new ElementMulticlassFilter(new List<Type> { typeof(ViewDrafting) });
            var viewCollector = new FilteredElementCollector(document).WherePasses(unfilteredelementsFilter).WhereElementIsViewIndependent();

            return viewCollector.OfType<ViewDrafting>().FirstOrDefault(predicate);
        }

        /// <summary>
        /// The direct cast turns an element that is not a ViewDrafting into an
        /// InvalidCastException, which is logged and gives null. A null from GetElement casts to
        /// null with no exception and no log entry.
        /// </summary>
        public static ViewDrafting GetDraftingView(this Document document, ElementId id)
        {
            ViewDrafting view = null;
            try
            {
                view = (ViewDrafting)document.GetElement(id);
            }
            catch (Exception e)
            {
                _logger.Error($"Unable to find ViewDrafting by id '{id}' - ERROR ", e);
            }
            return view;
        }

        /// <summary>
        /// Lazy sequence of drafting views, optionally filtered by the predicate after the class
        /// and view-independence filters.
        /// </summary>
        public static IEnumerable<ViewDrafting> GetDraftingViews(this Document document, Func<ViewDrafting, bool> predicate = null)
        {
            var unfilteredelementsFilter = new ElementMulticlassFilter(new List<Type> { typeof(ViewDrafting) });
            var viewCollector = new FilteredElementCollector(document).WherePasses(unfilteredelementsFilter).WhereElementIsViewIndependent();

            return predicate == null ? viewCollector.OfType<ViewDrafting>() : viewCollector.OfType<ViewDrafting>().Where(predicate);
        }
        #endregion
        #region Views

        /// <summary>
        /// Assembly sheets are removed before the predicate runs, so a predicate never sees an
        /// assembly sheet. The id overload below makes no such check.
        /// </summary>
        public static ViewSheet GetSheet(this Document document, Func<ViewSheet, bool> predicate)
        {
            var unfilteredelementsFilter = new ElementMulticlassFilter(new List<Type> { typeof(ViewSheet) });
            var sheetCollector = new FilteredElementCollector(document).WherePasses(unfilteredelementsFilter).WhereElementIsViewIndependent();

            return sheetCollector.OfType<ViewSheet>().Where(x => !x.IsAssemblyView).FirstOrDefault(predicate);
        }

        /// <summary>
        /// Uses the same cast-and-log pattern as the drafting view lookup: a wrong element type is
        /// logged and gives null, while an id with no element gives null silently.
        /// </summary>
        public static ViewSheet GetSheet(this Document document, ElementId id)
        {
            ViewSheet view = null;
            try
            {
                view = (ViewSheet)document.GetElement(id);
            }
            catch (Exception e)
            {
                _logger.Error($"Unable to find ViewSheet by id '{id}' - ERROR ", e);
            }
            return view;
        }

        /// <summary>
        /// Both branches exclude assembly views, and the predicate is applied only after that step.
        /// </summary>
        public static IEnumerable<ViewSheet> GetSheets(this Document document, Func<ViewSheet, bool> predicate = null)
        {
            var unfilteredelementsFilter = new ElementMulticlassFilter(new List<Type> { typeof(ViewSheet) });
            var sheetCollector = new FilteredElementCollector(document).WherePasses(unfilteredelementsFilter).WhereElementIsViewIndependent();

            return predicate == null ? sheetCollector.OfType<ViewSheet>().Where(x => !x.IsAssemblyView) : sheetCollector.OfType<ViewSheet>().Where(x => !x.IsAssemblyView).Where(predicate);
        }

        /// <summary>
        /// Legends are found by checking ViewType.Legend on each View in the document, with view
        /// templates excluded. Returns the first match or null.
        /// </summary>
        public static View GetLegend(this Document document, Func<View, bool> predicate)
        {
            var allLegends = new FilteredElementCollector(document)
                                .OfClass(typeof(View))
                                .Cast<View>()
                                .Where(x => x.ViewType == ViewType.Legend && x.IsTemplate == false);

            return allLegends.FirstOrDefault(predicate);
        }

        /// <summary>
        /// Unlike the cast-based lookups, an element that is not a legend is rejected by a type and
        /// ViewType check. It yields null with no exception and no log entry.
        /// </summary>
        public static View GetLegend(this Document document, ElementId id)
        {
            View view = null;
            try
            {
                var element = document.GetElement(id);
                if (element is View && ((View)element).ViewType == ViewType.Legend) view = (View)element;
            }
            catch (Exception e)
            {
                _logger.Error($"Unable to find Legend by id '{id}' - ERROR ", e);
            }
            return view;
        }

        /// <summary>
        /// Lazy sequence of legends that are not templates, optionally filtered by the predicate.
        /// </summary>
        public static IEnumerable<View> GetLegends(this Document document, Func<View, bool> predicate = null)
        {

            var allLegends = new FilteredElementCollector(document)
                                .OfClass(typeof(View))
                                .Cast<View>()
                                .Where(x => x.ViewType == ViewType.Legend && x.IsTemplate == false);

            return predicate == null ? allLegends : allLegends.Where(predicate);
        }

        #endregion

        #region Group Types

        /// <summary>
        /// Limits GroupType elements to the model-group and detail-group categories with a
        /// multicategory filter, then returns the first predicate match or null.
        /// </summary>
        public static GroupType GetGroup(this Document document, Func<GroupType, bool> predicate)
        {
            var multiCatFilter = new ElementMulticategoryFilter(new List<BuiltInCategory> { BuiltInCategory.OST_IOSModelGroups, BuiltInCategory.OST_IOSDetailGroups });
            var groupCollector = new FilteredElementCollector(document).OfClass(typeof(GroupType))
                                 .WherePasses(multiCatFilter);

            return groupCollector.OfType<GroupType>().FirstOrDefault(predicate);
        }

        /// <summary>
        /// Cast-and-log lookup: a wrong element type is logged and gives null.
        /// </summary>
        public static GroupType GetGroup(this Document document, ElementId id)
        {
            GroupType groupType = null;
            try
            {
                groupType = (GroupType)document.GetElement(id);
            }
            catch (Exception e)
            {
                _logger.Error($"Unable to find GroupType by id '{id}' - ERROR ", e);
            }
            return groupType;
        }

        /// <summary>
        /// Same category pair as GetGroup, returned as a lazy sequence with an optional predicate.
        /// </summary>
        public static IEnumerable<GroupType> GetGroups(this Document document, Func<GroupType, bool> predicate = null)
        {

            var multiCatFilter = new ElementMulticategoryFilter(new List<BuiltInCategory> { BuiltInCategory.OST_IOSModelGroups, BuiltInCategory.OST_IOSDetailGroups });
            var groupCollector = new FilteredElementCollector(document).OfClass(typeof(GroupType))
                                 .WherePasses(multiCatFilter)
                                 .OfType<GroupType>();

            return predicate == null ? groupCollector : groupCollector.Where(predicate);
        }

        /// <summary>
        /// Returns detail-group types only; the model-group category is left out of this filter.
        /// </summary>
        public static IEnumerable<GroupType> GetDetailGroups(this Document document, Func<GroupType, bool> predicate = null)
        {
            var detailGroupFilter = new ElementMulticategoryFilter(new List<BuiltInCategory> { BuiltInCategory.OST_IOSDetailGroups });

            var detailGroupCollector = new FilteredElementCollector(document).OfClass(typeof(GroupType))
                                 .WherePasses(detailGroupFilter)
                                 .OfType<GroupType>();

            return predicate == null ? detailGroupCollector : detailGroupCollector.Where(predicate);
        }
        #endregion

        #region SheetScheduleSheetInstance

        /// <summary>
        /// Cast-and-log lookup for a ScheduleSheetInstance, using the same error handling as the
        /// other id lookups.
        /// </summary>
        public static ScheduleSheetInstance GetSheetScheduleSheetInstance(this Document document, ElementId id)
        {
            ScheduleSheetInstance sch = null;
            try
            {
                sch = (ScheduleSheetInstance)document.GetElement(id);
            }
            catch (Exception e)
            {
                _logger.Error($"Unable to find ScheduleSheetInstance by id '{id}' - ERROR ", e);
            }
            return sch;
        }

        /// <summary>
        /// Returns every schedule sheet instance in the document, not limited to any one sheet,
        /// with an optional predicate.
        /// </summary>
        public static IEnumerable<ScheduleSheetInstance> GetSheetScheduleSheetInstances(this Document document, Func<ScheduleSheetInstance, bool> predicate = null)
        {
            var schSheetInstCollector = new FilteredElementCollector(document);
            var schSheetInstances = schSheetInstCollector.OfClass(typeof(ScheduleSheetInstance)).Cast<ScheduleSheetInstance>();

            return predicate == null ? schSheetInstances : schSheetInstances.Where(predicate);
        }
        #endregion
        #region View Templates

        /// <summary>
        /// Templates are found by checking IsTemplate on each View, and the predicate runs only on
        /// templates.
        /// </summary>
        public static View GetViewTemplate(this Document document, Func<View, bool> predicate)
        {
            var viewCollector = new FilteredElementCollector(document).OfClass(typeof(View));

            return viewCollector.OfType<View>().Where(x => x.IsTemplate).FirstOrDefault(predicate);
        }

        /// <summary>
        /// Returns null without logging when the id is not a View or names a view that is not a
        /// template. Only exceptions from GetElement reach the log.
        /// </summary>
        public static View GetViewTemplate(this Document document, ElementId id)
        {
            View view = null;
            try
            {
                var element = document.GetElement(id);
                var viewElement = element as View;
                if (viewElement != null && viewElement.IsTemplate) view = viewElement;
            }
            catch (Exception e)
            {
                _logger.Error($"Unable to find View Template by id '{id}' - ERROR ", e);
            }
            return view;
        }

        /// <summary>
        /// Lazy sequence of view templates, optionally filtered.
        /// </summary>
        public static IEnumerable<View> GetViewTemplates(this Document document, Func<View, bool> predicate = null)
        {
            var viewCollector = new FilteredElementCollector(document);

            var viewTemplates = viewCollector.OfClass(typeof(View)).OfType<View>().Where(x => x.IsTemplate);

            return predicate == null ? viewTemplates : viewTemplates.Where(predicate);
        }

        #endregion
        #region Views

        /// <summary>
        /// Returns the first View of any kind that matches the predicate. Templates are included,
        /// because no IsTemplate check is made.
        /// </summary>
        public static View GetView(this Document document, Func<View, bool> predicate)
        {
            var viewCollector = new FilteredElementCollector(document).OfClass(typeof(View));

            return viewCollector.OfType<View>().FirstOrDefault(predicate);
        }

        /// <summary>
        /// Follows the level's associated plan view. The result is null when the id is not a Level
        /// or when FindAssociatedPlanViewId returns InvalidElementId.
        /// </summary>
        public static View GetPlanViewByLevelId(this Document document, ElementId levelId)
        {
            var level = document.GetElement(levelId) as Level;
            View view = null;

            if (level != null)
            {
                var planViewId = level.FindAssociatedPlanViewId();

                if (planViewId != ElementId.InvalidElementId)
                {
                    view = document.GetElement(planViewId) as View;
                }
            }

            return view;
        }

        /// <summary>
        /// Prefers a 3D view that is already open in the UI. The open UI views are scanned for one
        /// whose view id matches a non-template 3D view named "{3D}". If one is found, that view is
        /// returned and the predicate is not consulted; otherwise the Document overload runs with
        /// the predicate.
        /// </summary>
        public static View3D Get3DView(this UIDocument document, Func<View3D, bool> predicate = null)
        {
            // ToList reads the 3D views once. The list is then reused for both lookups below
            // instead of re-running the collector for each open view.
            var all3dViews = Get3DViews(document.Document).ToList();
            var open3dView = document.GetOpenUIViews().FirstOrDefault(x => all3dViews.Any(y => y.Id == x.ViewId && y.Name == "{3D}"));

            if (open3dView != null)
            {
                return all3dViews.FirstOrDefault(x => x.Id == open3dView.ViewId);
            }

            return Get3DView(document.Document, predicate);
        }

        /// <summary>
        /// Lazy sequence of 3D views that are not templates, with an optional predicate.
        /// </summary>
        public static IEnumerable<View3D> Get3DViews(this Document document, Func<View3D, bool> predicate = null)
        {
            var viewCollector = new FilteredElementCollector(document);

            var viewTemplates = viewCollector.OfClass(typeof(View3D)).OfType<View3D>().Where(x => !x.IsTemplate);

            return predicate == null ? viewTemplates : viewTemplates.Where(predicate);
        }

        /// <summary>
        /// With no predicate, returns the 3D view named "{3D}". With a predicate, returns the first
        /// non-template 3D view that matches it, whatever its name. Returns null when nothing
        /// matches.
        /// </summary>
        public static View3D Get3DView(this Document document, Func<View3D, bool> predicate = null)
        {
            var viewCollector = new FilteredElementCollector(document);

            var viewTemplates = viewCollector.OfClass(typeof(View3D)).OfType<View3D>().Where(x => !x.IsTemplate);

            return predicate == null ? viewTemplates.FirstOrDefault(x => x.Name == "{3D}") : viewTemplates.FirstOrDefault(predicate);
        }

        /// <summary>
        /// Returns sheets and drafting views together, typed as Element, because the multiclass
        /// filter matches either class. Assembly sheets are not excluded here, unlike in GetSheets.
        /// </summary>
        public static IEnumerable<Element> GetSheetsAndDraftingViews(this Document document, Func<Element, bool> predicate = null)
        {
            var viewCollector = new FilteredElementCollector(document);

            var unfilteredelementsFilter = new ElementMulticlassFilter(new List<Type> { typeof(ViewDrafting), typeof(ViewSheet) });
            var views = viewCollector.WherePasses(unfilteredelementsFilter).WhereElementIsViewIndependent();

            return predicate == null ? views : views.Where(predicate);
        }

        /// <summary>
        /// Returns every View, templates and assembly views included, with an optional predicate.
        /// </summary>
        public static IEnumerable<View> GetViews(this Document document, Func<View, bool> predicate = null)
        {
            var viewCollector = new FilteredElementCollector(document);

            var views = viewCollector.OfClass(typeof(View)).OfType<View>();

            return predicate == null ? views : views.Where(predicate);
        }

        #endregion
        #region Viewports

        /// <summary>
        /// Returns the first Viewport matching the predicate, or null.
        /// </summary>
        public static Viewport GetViewport(this Document document, Func<Viewport, bool> predicate)
        {
            var viewCollector = new FilteredElementCollector(document).OfClass(typeof(Viewport)).Cast<Viewport>();

            return viewCollector.FirstOrDefault(predicate);
        }

        /// <summary>
        /// Cast-and-log lookup for a Viewport.
        /// </summary>
        public static Viewport GetViewport(this Document document, ElementId id)
        {
            Viewport viewport = null;
            try
            {
                viewport = (Viewport)document.GetElement(id);
            }
            catch (Exception e)
            {
                _logger.Error($"Unable to find Viewport by id '{id}' - ERROR ", e);
            }
            return viewport;
        }

        /// <summary>
        /// Lazy sequence of all viewports, optionally filtered.
        /// </summary>
        public static IEnumerable<Viewport> GetViewports(this Document document, Func<Viewport, bool> predicate = null)
        {
            var viewportCollector = new FilteredElementCollector(document).OfClass(typeof(Viewport)).Cast<Viewport>();

            return predicate == null ? viewportCollector : viewportCollector.Where(predicate);
        }

        #endregion
        #region Schedules

        /// <summary>
        /// Assembly schedules are excluded before the predicate runs, and
        /// WhereElementIsViewIndependent drops elements owned by a view.
        /// </summary>
        public static ViewSchedule GetSchedule(this Document document, Func<ViewSchedule, bool> predicate)
        {
            var scheduleCollector = new FilteredElementCollector(document);
            var unfilteredelementsFilter = new ElementMulticlassFilter(new List<Type> { typeof(ViewSchedule) });
            var viewCollector = scheduleCollector.WherePasses(unfilteredelementsFilter).WhereElementIsViewIndependent();

            return viewCollector.OfType<ViewSchedule>().Where(x => !x.IsAssemblyView).FirstOrDefault(predicate);
        }

        /// <summary>
        /// Cast-and-log lookup for a schedule; no assembly check is made here.
        /// </summary>
        public static ViewSchedule GetSchedule(this Document document, ElementId id)
        {
            ViewSchedule view = null;
            try
            {
                view = (ViewSchedule)document.GetElement(id);
            }
            catch (Exception e)
            {
                _logger.Error($"Unable to find schedule by id '{id}' - ERROR ", e);
            }
            return view;
        }

        /// <summary>
        /// Lazy sequence of schedules that are not assembly views, with an optional predicate.
        /// </summary>
        public static IEnumerable<ViewSchedule> GetSchedules(this Document document, Func<ViewSchedule, bool> predicate = null)
        {
            var scheduleCollector = new FilteredElementCollector(document);
            var unfilteredelementsFilter = new ElementMulticlassFilter(new List<Type> { typeof(ViewSchedule) });

            var viewCollector = scheduleCollector.WherePasses(unfilteredelementsFilter).WhereElementIsViewIndependent();
            var schedules = viewCollector.OfType<ViewSchedule>().Where(x => !x.IsAssemblyView);

            return predicate == null ? schedules : schedules.Where(predicate);
        }

        #endregion
        #region Materials

        /// <summary>
        /// Returns the first Material matching the predicate, or null.
        /// </summary>
        public static Material GetMaterial(this Document document, Func<Material, bool> predicate)
        {
            return new FilteredElementCollector(document).OfClass(typeof(Material)).OfType<Material>().FirstOrDefault(predicate);
        }

        /// <summary>
        /// Cast-and-log lookup for a Material.
        /// </summary>
        public static Material GetMaterial(this Document document, ElementId id)
        {
            Material material = null;
            try
            {
                material = (Material)document.GetElement(id);
            }
            catch (Exception e)
            {
                _logger.Error($"Unable to find material by id '{id}' - ERROR ", e);
            }
            return material;
        }

        public static IEnumerable<Material> GetMaterials(this Document document, Func<Material, bool> predicate = null)
        {
            var materials = new FilteredElementCollector(document).OfClass(typeof(Material)).OfType<Material>();
            return predicate == null ? materials : materials.Where(predicate);
        }

        #endregion
        #region Families

        /// <summary>
        /// Combines loadable Family elements with system family types into one Element sequence.
        /// The system family types are filtered as in GetSystemFamilies. LINQ Union drops items
        /// that are equal under default equality. The predicate is passed to both sources and then
        /// applied again to the union.
        /// </summary>
        public static IEnumerable<Element> GetAllFamilies(this Document document, Func<Element, bool> predicate = null)
        {
            var famCollector = GetModelFamilies(document, predicate).Cast<Element>();
            var sysFamCollector = GetSystemFamilies(document, predicate).Cast<Element>();

            var allFamilyCollector = famCollector.Union(sysFamCollector);

            return predicate == null ? allFamilyCollector : allFamilyCollector.Where(predicate);
        }

        /// <summary>
        /// Returns the first loadable Family matching the predicate, or null.
        /// </summary>
        public static Family GetModelFamily(this Document document, Func<Family, bool> predicate)
        {
            return new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>().FirstOrDefault(predicate);
        }

        /// <summary>
        /// Cast-and-log lookup for a Family.
        /// </summary>
        public static Family GetModelFamily(this Document document, ElementId id)
        {
            Family family = null;
            try
            {
                family = (Family)document.GetElement(id);
            }
            catch (Exception e)
            {
                _logger.Error($"Unable to find Family by id '{id}' - ERROR ", e);
            }
            return family;
        }

        /// <summary>
        /// Lazy sequence of all Family elements, optionally filtered.
        /// </summary>
        public static IEnumerable<Family> GetModelFamilies(this Document document, Func<Family, bool> predicate = null)
        {
            var families = new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>();
            return predicate == null ? families : families.Where(predicate);
        }

        /// <summary>
        /// Here a system family is an element type that is not a FamilySymbol, can be copied, has a
        /// category whose CategoryType is not Internal, Invalid or AnalyticalModel, and whose exact
        /// runtime type is not GroupType. Returns the first match of the predicate among these, or
        /// null.
        /// </summary>
        public static ElementType GetSystemFamily(this Document document, Func<ElementType, bool> predicate)
        {
            // Category is checked for null before CategoryType is read, so types without a
            // category are skipped rather than causing an exception.
            var sysFamCollector = new FilteredElementCollector(document)
                                  .OfClass(typeof(ElementType))
                                  .Cast<ElementType>()
                                  .Where(e => !(e is FamilySymbol) && e.CanBeCopied && e.Category != null && (e.Category.CategoryType != CategoryType.Internal && e.Category.CategoryType != CategoryType.Invalid && e.Category.CategoryType != CategoryType.AnalyticalModel) && e.GetType() != typeof(GroupType));

            return sysFamCollector.FirstOrDefault(predicate);
        }

        /// <summary>
        /// Accepts any ElementType, FamilySymbol included, because the system-family rules above
        /// are not checked in this overload.
        /// </summary>
        public static ElementType GetSystemFamily(this Document document, ElementId id)
        {
            ElementType elemType = null;
            try
            {
                elemType = (ElementType)document.GetElement(id);
            }
            catch (Exception e)
            {
                _logger.Error($"Unable to find System Family by id '{id}' - ERROR ", e);
            }
            return elemType;
        }

        /// <summary>
        /// Applies the same rules as GetSystemFamily, lazily. The OfClass call on the next line
        /// narrows the collector in place, so its return value is not needed.
        /// </summary>
        public static IEnumerable<ElementType> GetSystemFamilies(this Document document, Func<ElementType, bool> predicate = null)
        {
            var sysFamCollector = new FilteredElementCollector(document);
            sysFamCollector.OfClass(typeof(ElementType));

            var types = sysFamCollector.Cast<ElementType>().Where(e => !(e is FamilySymbol) && e.CanBeCopied && e.Category != null && (e.Category.CategoryType != CategoryType.Internal && e.Category.CategoryType != CategoryType.Invalid && e.Category.CategoryType != CategoryType.AnalyticalModel) && e.GetType() != typeof(GroupType));

            return predicate == null ? types : types.Where(predicate);
        }

        /// <summary>
        /// Returns the first AssemblyType matching the predicate, or null.
        /// </summary>
        public static AssemblyType GetAssembly(this Document document, Func<AssemblyType, bool> predicate)
        {
            return new FilteredElementCollector(document).OfClass(typeof(AssemblyType)).OfType<AssemblyType>().FirstOrDefault(predicate);
        }

        /// <summary>
        /// Cast-and-log lookup for an AssemblyType.
        /// </summary>
        public static AssemblyType GetAssembly(this Document document, ElementId id)
        {
            AssemblyType family = null;
            try
            {
                family = (AssemblyType)document.GetElement(id);
            }
            catch (Exception e)
            {
                _logger.Error($"Unable to find AssemblyType by id '{id}' - ERROR ", e);
            }
            return family;
        }

        /// <summary>
        /// Lazy sequence of assembly types, optionally filtered.
        /// </summary>
        public static IEnumerable<AssemblyType> GetAssemblies(this Document document, Func<AssemblyType, bool> predicate = null)
        {
            var assembliesCollector = new FilteredElementCollector(document);
            var assemblies = assembliesCollector.OfClass(typeof(AssemblyType)).OfType<AssemblyType>();

            return predicate == null ? assemblies : assemblies.Where(predicate);
        }

        /// <summary>
        /// Returns the first placed AssemblyInstance matching the predicate, or null.
        /// </summary>
        public static AssemblyInstance GetAssemblyInstance(this Document document, Func<AssemblyInstance, bool> predicate)
        {
            return new FilteredElementCollector(document).OfClass(typeof(AssemblyInstance)).OfType<AssemblyInstance>().FirstOrDefault(predicate);
        }

        /// <summary>
        /// Lazy sequence of assembly instances, optionally filtered.
        /// </summary>
        public static IEnumerable<AssemblyInstance> GetAssemblyInstances(this Document document, Func<AssemblyInstance, bool> predicate = null)
        {
            var assembliesCollector = new FilteredElementCollector(document);
            var assemblies = assembliesCollector.OfClass(typeof(AssemblyInstance)).OfType<AssemblyInstance>();

            return predicate == null ? assemblies : assemblies.Where(predicate);
        }

        /// <summary>
        /// Returns the first FamilySymbol matching the predicate, or null.
        /// </summary>
        public static FamilySymbol GetFamilySymbol(this Document document, Func<FamilySymbol, bool> predicate)
        {
            return new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).OfType<FamilySymbol>().FirstOrDefault(predicate);
        }

        /// <summary>
        /// Lazy sequence of all family symbols, optionally filtered.
        /// </summary>
        public static IEnumerable<FamilySymbol> GetFamilySymbols(this Document document, Func<FamilySymbol, bool> predicate = null)
        {
            var symbols = new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).OfType<FamilySymbol>();
            return predicate == null ? symbols : symbols.Where(predicate);
        }

        /// <summary>
        /// Searches every ElementType, loadable symbols and system types alike, and returns the
        /// first predicate match or null.
        /// </summary>
        public static ElementType GetElementType(this Document document, Func<ElementType, bool> predicate)
        {
            return new FilteredElementCollector(document).OfClass(typeof(ElementType)).Cast<ElementType>().FirstOrDefault(predicate);
        }

        public static IEnumerable<ElementType> GetElementTypes(this Document document, Func<ElementType, bool> predicate = null)
        {
            var elTyps = new FilteredElementCollector(document).OfClass(typeof(ElementType)).Cast<ElementType>();
            return predicate == null ? elTyps : elTyps.Where(predicate);
        }

        /// <summary>
        /// Picks viewport types by FamilyName equal to the exact, case-sensitive string "Viewport",
        /// then returns the first predicate match.
        /// </summary>
        public static ElementType GetViewportType(this Document document, Func<ElementType, bool> predicate)
        {
            var viewportEls = new FilteredElementCollector(document).OfClass(typeof(ElementType)).Cast<ElementType>().Where(x => x.FamilyName == "Viewport");
            return viewportEls.FirstOrDefault(predicate);
        }

        /// <summary>
        /// Searches sheet guide instances only, with element types excluded, and returns the first
        /// predicate match or null.
        /// </summary>
        public static Element GetSheetGuide(this Document document, Func<Element, bool> predicate)
        {
            var guideEls = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_SheetGuide).WhereElementIsNotElementType();

            return guideEls.FirstOrDefault(predicate);
        }

        /// <summary>
        /// Try-style wrapper. The guide is set to the first sheet guide whose Name equals guideName
        /// under a case-sensitive invariant-culture comparison, so "Grid A" does not match "grid
        /// a". The return value tells whether a guide was found.
        /// </summary>
        public static bool FindGuide(this Document document, string guideName, out Element guide)
        {
            guide = GetSheetGuide(document, x => string.Equals(x.Name, guideName, StringComparison.InvariantCulture));

            return guide != null;
        }

        #endregion

        #region Links

        /// <summary>
        /// Searches everything in the Revit links category. No instance/type filter is applied, so
        /// both kinds can match.
        /// </summary>
        public static Element GetRevitLink(this Document document, Func<Element, bool> predicate)
        {
            var revitLinkEls = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_RvtLinks);

            return revitLinkEls.FirstOrDefault(predicate);
        }

        /// <summary>
        /// Lazy sequence of elements in the Revit links category, optionally filtered.
        /// </summary>
        public static IEnumerable<Element> GetRevitLinks(this Document document, Func<Element, bool> predicate = null)
        {
            var revitLinkEls = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_RvtLinks);

            return predicate == null ? revitLinkEls : revitLinkEls.Where(predicate);
        }

        /// <summary>
        /// Resolves each external file reference id through GetElement and materialises the list
        /// before filtering, so the predicate sees each resolved element.
        /// </summary>
        public static IEnumerable<Element> GetExternalFileElements(this Document document, Func<Element, bool> predicate = null)
        {
            var elements = new List<Element>();

            foreach (var item in ExternalFileUtils.GetAllExternalFileReferences(document))
            {
                var element = document.GetElement(item);
                elements.Add(element);
            }
            return predicate == null ? elements : elements.Where(predicate);
        }

        /// <summary>
        /// Lazy sequence of CAD link types, optionally filtered.
        /// </summary>
        public static IEnumerable<CADLinkType> GetCADLinkTypes(this Document document, Func<CADLinkType, bool> predicate = null)
        {
            var linkCollector = new FilteredElementCollector(document);

            var linkTypes = linkCollector.OfClass(typeof(CADLinkType)).OfType<CADLinkType>();
            return predicate == null ? linkTypes : linkTypes.Where(predicate);
        }

        /// <summary>
        /// Lazy sequence of Revit link types, optionally filtered.
        /// </summary>
        public static IEnumerable<RevitLinkType> GetRevitLinkTypes(this Document document, Func<RevitLinkType, bool> predicate = null)
        {
            var linkCollector = new FilteredElementCollector(document);

            var linkTypes = linkCollector.OfClass(typeof(RevitLinkType)).OfType<RevitLinkType>();
            return predicate == null ? linkTypes : linkTypes.Where(predicate);
        }

        /// <summary>
        /// Lazy sequence of image types, optionally filtered.
        /// </summary>
        public static IEnumerable<ImageType> GetImageTypes(this Document document, Func<ImageType, bool> predicate = null)
        {
            var collector = new FilteredElementCollector(document);

            var types = collector.OfClass(typeof(ImageType)).OfType<ImageType>();
            return predicate == null ? types : types.Where(predicate);
        }

        /// <summary>
        /// Lazy sequence of placed image instances, optionally filtered.
        /// </summary>
        public static IEnumerable<ImageInstance> GetImageInstances(this Document document, Func<ImageInstance, bool> predicate = null)
        {
            var collector = new FilteredElementCollector(document);

            var types = collector.OfClass(typeof(ImageInstance)).OfType<ImageInstance>();
            return predicate == null ? types : types.Where(predicate);
        }

        /// <summary>
        /// Lazy sequence of import instances, optionally filtered.
        /// </summary>
        public static IEnumerable<ImportInstance> GetImportInstances(this Document document, Func<ImportInstance, bool> predicate = null)
        {
            var collector = new FilteredElementCollector(document);

            var instances = collector.OfClass(typeof(ImportInstance)).OfType<ImportInstance>();
            return predicate == null ? instances : instances.Where(predicate);
        }
        #endregion
        #region Other Utils

        /// <summary>
        /// Returns DirectShape instances whose TypeId equals the given type's id. type.Id is read
        /// inside the lazy filter, so the type must be non-null when the caller enumerates.
        /// </summary>
        public static IEnumerable<DirectShape> GetDirectShapes(this Document document, DirectShapeType type)
        {
            return new FilteredElementCollector(document).OfClass(typeof(DirectShape))
                                 .OfType<DirectShape>()
                                 .Where(x => x.TypeId == type.Id);
        }

        /// <summary>
        /// Searches sheets that are not placeholders, via GetSheets, so assembly sheets are also
        /// skipped. The loop stops at the first sheet whose placed views contain the view's id.
        /// </summary>
        public static IEnumerable<ViewSheet> GetSheetsWithPlacedView(this Document document, View view)
        {
            var sheets = new List<ViewSheet>();

            foreach (var sheet in document.GetSheets(x => !x.IsPlaceholder))
            {
                if (sheet.GetAllPlacedViews().Contains(view.Id))
                {
                    sheets.Add(sheet);
                    break;
                }
            }

            return sheets;
        }

        /// <summary>
        /// Returns the first sheet that is not a placeholder and has the view placed, or null.
        /// GetAllPlacedViews is read for each sheet until a match is found.
        /// </summary>
        public static ViewSheet GetSheetWithPlacedView(this Document document, View view)
        {
            ViewSheet sheet = null;
            foreach (var s in document.GetSheets(x => !x.IsPlaceholder))
            {
                if (s.GetAllPlacedViews().Contains(view.Id))
                {
                    sheet = s;
                    break;
                }
            }
            return sheet;
        }

        /// <summary>
        /// Matches by ViewType and Name only, and viewToLoad is used only for those two values.
        /// Returns the first such view in this document, or null.
        /// </summary>
        public static View FindMatchingView(this Document document, View viewToLoad)
        {
            return new FilteredElementCollector(document).OfClass(typeof(View)).OfType<View>().FirstOrDefault(x => x.ViewType == viewToLoad.ViewType && x.Name == viewToLoad.Name);
        }

        /// <summary>
        /// Returns instances whose Symbol id equals symbolId. Where is deferred, so the comparison
        /// runs when the caller enumerates, after this method's try block has been left.
        /// </summary>
        public static IEnumerable<FamilyInstance> FindFamilyInstancesBySymbolId(this Document document, ElementId symbolId)
        {
            IEnumerable<FamilyInstance> instances = new List<FamilyInstance>();

            try
            {
                instances = new FilteredElementCollector(document)
                                              .WherePasses(new ElementClassFilter(typeof(FamilyInstance)))
                                              .Cast<FamilyInstance>()
                                              .Where(e => e.Symbol.Id == symbolId);
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }

            return instances;
        }

        /// <summary>
        /// Tags are compared by GetTypeId against symbolId, with the same deferred evaluation as
        /// the family instance query above.
        /// </summary>
        public static IEnumerable<IndependentTag> FindTagsBySymbolId(this Document document, ElementId symbolId)
        {
            IEnumerable<IndependentTag> instances = new List<IndependentTag>();

            try
            {
                instances = new FilteredElementCollector(document)
                                              .WherePasses(new ElementClassFilter(typeof(IndependentTag)))
                                              .Cast<IndependentTag>()
                                              .Where(e => e.GetTypeId() == symbolId);
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }

            return instances;
        }

        /// <summary>
        /// Finds instances placed from an annotation symbol that is not a tag. It first looks among
        /// grids, elevations, spot elevations and elevation marks for an element whose "Symbol",
        /// "Elevation Tag", "Callout Tag" or "Section Tag" parameter holds symbolId. It then
        /// returns every non-type element whose type id is that element's id. If no such element
        /// exists, it searches ViewFamilyType parameters instead.
        /// </summary>
        public static IEnumerable<Element> FindNonTagAnnotationInstancesBySymbolId(this Document document, ElementId symbolId)
        {
            var docParam = document;

            var ancCategories = new List<BuiltInCategory>
            {
                BuiltInCategory.OST_Grids,
                BuiltInCategory.OST_Elev,
                BuiltInCategory.OST_SpotElevations,
                BuiltInCategory.OST_ElevationMarks
            };

            IEnumerable<Element> instances = new List<Element>();
            try
            {
                // Parameters are looked up by name, and the first element where any of the four
                // holds symbolId wins.
                var retType = new FilteredElementCollector(docParam)
                    .WherePasses(new ElementMulticategoryFilter(ancCategories))
                    .FirstOrDefault(e => e.LookupParameter("Symbol")?.AsElementId() == symbolId || e.LookupParameter("Elevation Tag")?.AsElementId() == symbolId || e.LookupParameter("Callout Tag")?.AsElementId() == symbolId || e.LookupParameter("Section Tag")?.AsElementId() == symbolId);


                if (retType != null)
                {
                    instances = new FilteredElementCollector(docParam)
                            .WhereElementIsNotElementType().Where(e => e.GetTypeId() == retType.Id);
                }
                else
                {
                    // Fallback: the first ViewFamilyType with a parameter whose AsElementId equals
                    // symbolId becomes the match. Parameters returning InvalidElementId are
                    // skipped before the comparison.
                    var elemStorage = new FilteredElementCollector(docParam).OfClass(typeof(ViewFamilyType)).OfType<ViewFamilyType>();
                    foreach (var viewType in elemStorage)
                    {
                        foreach (var param in viewType.Parameters.Cast<Parameter>().ToList())
                        {
                            var elementId = param.AsElementId();
                            if (elementId == ElementId.InvalidElementId) continue;
                            if (elementId != symbolId) continue;
                            retType = viewType;
                            break;
                        }

                        // Leaves the outer loop as well once a view family type has matched, so
                        // only the first match is used.
                        if (retType != null) break;
                    }

                    if (retType != null)
                    {
                        // Collects every non-type element whose type id is the matched view family
                        // type.
                        instances = new FilteredElementCollector(docParam)
                            .WhereElementIsNotElementType().Where(e => e.GetTypeId() == retType.Id);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }

            // ToList gives the caller a concrete list. When nothing matched, the list is the empty
            // one created before the try.
            return instances.ToList();
        }

        /// <summary>
        /// Applies both the FamilyInstance class filter and the title block category filter, then
        /// compares each instance's Symbol id with titleBlockId.
        /// </summary>
        public static IEnumerable<FamilyInstance> FindTitleBlockInstances(this Document document, ElementId titleBlockId)
        {
            IEnumerable<FamilyInstance> instances = new List<FamilyInstance>();

            try
            {
                instances = new FilteredElementCollector(document)
                                              .OfClass(typeof(FamilyInstance))
                                              .OfCategory(BuiltInCategory.OST_TitleBlocks)
                                              .Cast<FamilyInstance>()
                                              .Where(e => e.Symbol.Id == titleBlockId);
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }

            return instances;
        }

        /// <summary>
        /// Groups all Group instances by their GroupType id. A group type with no placed instance
        /// has no key, so callers need ContainsKey or TryGetValue before indexing.
        /// </summary>
        public static Dictionary<ElementId, List<Group>> GetGroupsDictionary(this Document document)
        {
            return new FilteredElementCollector(document).WherePasses(new ElementClassFilter(typeof(Group)))
                   .Cast<Group>()
                   .GroupBy(g => g.GroupType.Id)
                   .ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// Lazy sequence of groups whose GroupType id equals groupTypeId.
        /// </summary>
        public static IEnumerable<Group> FindGroupsByGroupTypeId(this Document document, ElementId groupTypeId)
        {
            return new FilteredElementCollector(document).WherePasses(new ElementClassFilter(typeof(Group)))
                                                         .Cast<Group>()
                                                         .Where(e => e.GroupType.Id == groupTypeId);
        }

        /// <summary>
        /// Returns all family instances lazily; document.PathName appears only in the log message.
        /// </summary>
        public static IEnumerable<FamilyInstance> FindFamilyInstances(this Document document)
        {
            IEnumerable<FamilyInstance> instances = new List<FamilyInstance>();

            try
            {

                instances = new FilteredElementCollector(document)
                            .WherePasses(new ElementClassFilter(typeof(FamilyInstance)))
                            .Cast<FamilyInstance>();
            }
            catch (Exception e)
            {
                _logger.Error("Unable to find Instances of Document '" + document.PathName + "' - ERROR ", e);
            }


            return instances;
        }
        /// <summary>
        /// symbol.Id is read inside the deferred filter, so the symbol must stay valid until the
        /// caller enumerates.
        /// </summary>
        public static IEnumerable<FamilyInstance> FindFamilyInstancesOfSymbol(this Document document, FamilySymbol symbol)
        {
            IEnumerable<FamilyInstance> instances = new List<FamilyInstance>();

            try
            {

                instances = new FilteredElementCollector(document)
                            .WherePasses(new ElementClassFilter(typeof(FamilyInstance)))
                            .Cast<FamilyInstance>()
                            .Where(e => e.Symbol.Id == symbol.Id);
            }
            catch (Exception e)
            {
                _logger.Error("Unable to find Instances of FamilySymbol '" + symbol.Name + "' - ERROR ", e);
            }

            return instances;
        }

        /// <summary>
        /// A null family returns null before any query runs. Otherwise the method returns the first
        /// symbol of that family that matches the predicate, or null.
        /// </summary>
        public static FamilySymbol FindFamilySymbolByFamily(this Document document, Family family, Func<FamilySymbol, bool> predicate)
        {
            FamilySymbol symbol = null;
            if (family == null) return symbol;

            try
            {
                symbol = new FilteredElementCollector(document)
                                              .WherePasses(new ElementClassFilter(typeof(FamilySymbol)))
                                              .Cast<FamilySymbol>()
                                              .Where(e => e.Family.Id == family.Id).FirstOrDefault(predicate);
            }
            catch (Exception e)
            {
                _logger.Error("Unable to find FamilySymbol for Family '" + family.Name + "' - ERROR ", e);
            }

            return symbol;
        }

        /// <summary>
        /// A null family returns the empty list. The predicate is applied after the try, on the
        /// lazy symbol sequence.
        /// </summary>
        public static IEnumerable<FamilySymbol> FindFamilySymbolsByFamily(this Document document, Family family, Func<FamilySymbol, bool> predicate = null)
        {
            IEnumerable<FamilySymbol> symbols = new List<FamilySymbol>();
            if (family == null) return symbols;

            try
            {
                symbols = new FilteredElementCollector(document)
                                              .WherePasses(new ElementClassFilter(typeof(FamilySymbol)))
                                              .Cast<FamilySymbol>()
                                              .Where(e => e.Family.Id == family.Id);
            }
            catch (Exception e)
            {
                _logger.Error("Unable to find FamilySymbols for Family '" + family.Name + "' - ERROR ", e);
            }

            return predicate == null ? symbols : symbols.Where(predicate);
        }

        /// <summary>
        /// Groups one category's FamilySymbols by family name. For example, types "Single 900" and
        /// "Single 1000" of family "Door A" land in one list under the key "Door A". On failure the
        /// empty dictionary created first is returned.
        /// </summary>
        public static Dictionary<string, List<FamilySymbol>> FindFamilySymbolsByCategory(this Document document, BuiltInCategory category)
        {
            var symbols = new Dictionary<string, List<FamilySymbol>>();
            try
            {
                symbols = new FilteredElementCollector(document)
                                              .WherePasses(new ElementClassFilter(typeof(FamilySymbol)))
                                              .WherePasses(new ElementCategoryFilter(category))
                                              .Cast<FamilySymbol>()
                                              .GroupBy(e => e.Family.Name).ToDictionary(e => e.Key, e => e.ToList());
            }
            catch (Exception e)
            {
                _logger.Error($"Unable to find FamilySymbols by FamilyCategory '{category}' - ERROR ", e);
            }

            return symbols;
        }

        /// <summary>
        /// Compares family names with the file name stripped of folder and extension, so
        /// "Families\Desk.rfa" is matched against a family named "Desk". The comparison is ordinal
        /// and case-sensitive, and the file name is recomputed for each family inside the lambda.
        /// </summary>
        public static Family GetExistingFamilyInProjectByFilename(this Document document, string filename)
        {

            var allFamilies = new FilteredElementCollector(document).OfClass(typeof(Family));
            Family foundFamily = null;

            try
            {
                // OfClass(typeof(Family)) means any match is a Family, so the as conversion yields
                // it. Returns null when no name matches.
                foundFamily = allFamilies.FirstOrDefault(e => e.Name.Equals(System.IO.Path.GetFileNameWithoutExtension(filename))) as Family;
            }
            catch (Exception e)
            {
                _logger.Error("Unable to find family by Filename '" + filename + "' - ERROR ", e);
            }

            return foundFamily;
        }

        /// <summary>
        /// Exact, ordinal, case-sensitive name match; null when no family has that name.
        /// </summary>
        public static Family GetExistingFamilyInProject(this Document document, string familyToFind)
        {
            var allFamilies = new FilteredElementCollector(document).OfClass(typeof(Family));
            Family foundFamily = null;

            try
            {
                foundFamily = allFamilies.FirstOrDefault(e => e.Name.Equals(familyToFind)) as Family;
            }
            catch (Exception e)
            {
                _logger.Error("Unable to find family by Name '" + familyToFind + "' - ERROR ", e);
            }

            return foundFamily;
        }

        /// <summary>
        /// Non-type elements of one category, materialised into a list; failures are logged only at
        /// Debug.
        /// </summary>
        public static List<Element> FindInstancesByCategory(this Document document, BuiltInCategory category)
        {
            var instances = new List<Element>();

            try
            {
                instances = new FilteredElementCollector(document)
                                              .WhereElementIsNotElementType()
                                              .OfCategory(category)
                                              .ToList();
            }
            catch (Exception e)
            {
                _logger.Debug($"Unable to find Instances for category '{category}' - ERROR ", e);
            }

            return instances;
        }

        /// <summary>
        /// Returns all levels in the document, materialised; an empty list on failure.
        /// </summary>
        public static List<Level> GetLevels(this Document document)
        {
            var allLevels = new List<Level>();

            try
            {
                var filteredLevelCollector = new FilteredElementCollector(document)
                                              .OfClass(typeof(Level));

                allLevels = filteredLevelCollector.Cast<Level>().ToList();
            }
            catch (Exception e)
            {
                _logger.Debug("Failed to find document Levels - ERROR ", e);
            }

            return allLevels;
        }

        /// <summary>
        /// Returns the Family id of each FamilyInstance on the level, not the instance ids, and
        /// applies no Distinct. Three instances of one family on the level therefore give that
        /// family's id three times.
        /// </summary>
        public static List<ElementId> GetElementsOnLevel(this Document document, Level level)
        {
            var foundElements = new List<ElementId>();

            try
            {
                var filteredElementCollector = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance));
                // The typed range variable in the query expression casts each collected element to
                // FamilyInstance, which OfClass guarantees.
                var elements = (from FamilyInstance instance in filteredElementCollector where instance.LevelId == level.Id select instance.Symbol.Family.Id)
                               .Cast<ElementId>();
                foundElements = elements.ToList();
            }
            catch (Exception e)
            {
                _logger.Debug("Failed to find elements in level - ERROR ", e);
            }

            return foundElements;
        }

        /// <summary>
        /// Returns all phases, materialised; an empty list after a logged failure.
        /// </summary>
        public static List<Phase> GetPhases(this Document document)
        {
            var foundPhases = new List<Phase>();

            try
            {
                var filteredPhaseCollector = new FilteredElementCollector(document)
                                             .OfClass(typeof(Phase));

                foundPhases = filteredPhaseCollector.Cast<Phase>().ToList();
            }
            catch (Exception e)
            {
                _logger.Error("Failed to get phases - ERROR ", e);
            }

            return foundPhases;
        }

        /// <summary>
        /// Returns ids of FamilyInstances whose PHASE_CREATED parameter equals phase.Id. The rule
        /// is evaluated by Revit inside the collector rather than in LINQ.
        /// </summary>
        public static List<ElementId> GetElementsInPhase(this Document document, Phase phase)
        {
            var foundElements = new List<ElementId>();

            try
            {
                var pvp = new ParameterValueProvider(new ElementId((int)BuiltInParameter.PHASE_CREATED));
                var fnrv = new FilterNumericEquals();

                // FilterElementIdRule pairs the parameter provider and the numeric-equals
                // evaluator with phase.Id as the value to compare.
                var filter = new FilterElementIdRule(pvp, fnrv, phase.Id);
                foundElements = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance))
                    .WherePasses(new ElementParameterFilter(filter)).ToElementIds().ToList();
            }
            catch (Exception e)
            {
                _logger.Error("Failed to find elements in phase - ERROR ", e);
            }

            return foundElements;
        }

        /// <summary>
        /// Returns null when no phase has that exact, case-sensitive name, through ?. on the first
        /// match.
        /// </summary>
        public static ElementId GetPhaseId(this Document document, string phaseName)
        {
            return new FilteredElementCollector(document).OfClass(typeof(Phase)).FirstOrDefault(x => x.Name.Equals(phaseName))?.Id;
        }

        /// <summary>
        /// RoomFilter selects room elements, which are copied into the returned list; failures are
        /// logged at Error.
        /// </summary>
        public static List<Room> GetRooms(this Document document)
        {
            var returnList = new List<Room>();

            try
            {
                var filteredRoomCollector = new FilteredElementCollector(document)
                    .WherePasses(new RoomFilter());

                var rooms = filteredRoomCollector.Cast<Room>();

                returnList.AddRange(rooms);
            }
            catch (Exception e)
            {
                _logger.Error("Failed to get Rooms - ERROR ", e);
            }

            return returnList;

        }

        /// <summary>
        /// Uses the same rule-based parameter filter as GetElementsInPhase, applied to ROOM_ID.
        /// Returns ids of family instances whose ROOM_ID equals the room's id.
        /// </summary>
        public static List<ElementId> GetElementsInRoom(this Document document, Room room)
        {
            var foundElements = new List<ElementId>();

            try
            {
                var pvp = new ParameterValueProvider(new ElementId((int)BuiltInParameter.ROOM_ID));
                var fnrv = new FilterNumericEquals();

                var filter = new FilterElementIdRule(pvp, fnrv, room.Id);
                foundElements = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance))
                    .WherePasses(new ElementParameterFilter(filter))
                    .ToElementIds().ToList();
            }
            catch (Exception e)
            {
                _logger.Error("Failed to find elements in Room '" + room.Name + "' - ERROR ", e);
            }

            return foundElements;
        }

        /// <summary>
        /// Spaces share the SpatialElement class with rooms and areas. The collector therefore
        /// filters by class, and each element is then type-tested for Space.
        /// </summary>
        public static List<Space> GetSpaces(this Document document)
        {
            var returnList = new List<Space>();

            try
            {
                var filteredElementCollector = new FilteredElementCollector(document)
                                               .OfClass(typeof(SpatialElement));

                var spatialElements = filteredElementCollector.Cast<SpatialElement>();

                foreach (var ele in spatialElements)
                {
                    if (ele is Space space) returnList.Add(space);
                }
            }
            catch (Exception e)
            {
                _logger.Error("Failed to get spaces - ERROR ", e);
            }

            return returnList;
        }

        /// <summary>
        /// Tests each family instance's Space property against the given space id in memory;
        /// instances with no space are skipped.
        /// </summary>
        public static List<ElementId> GetElementsInSpace(this Document document, Space space)
        {
            var foundElements = new List<ElementId>();

            try
            {
                var filteredSpaceFamiliesCollector = new FilteredElementCollector(document)
                                                     .OfClass(typeof(FamilyInstance))
                                                     .Cast<FamilyInstance>().Where(x => x.Space != null && x.Space.Id == space.Id);

                foundElements = filteredSpaceFamiliesCollector.Select(x => x.Id).ToList();
            }
            catch (Exception e)
            {
                _logger.Error("Failed to find elements in Space '" + space.Name + "' - ERROR ", e);
            }

            return foundElements;
        }

        public static List<Zone> GetZones(this Document document)
        {
            var returnList = new List<Zone>();

            try
            {
                var filteredElementCollector = new FilteredElementCollector(document)
                                               .OfClass(typeof(Zone));

                returnList = filteredElementCollector.Cast<Zone>().ToList();
            }
            catch (Exception e)
            {
                _logger.Error("Failed to get Zones - ERROR ", e);
            }

            return returnList;
        }

        /// <summary>
        /// Follows each instance from its space to that space's zone. Instances without a space, or
        /// whose space has no zone, are skipped by the null-conditional check.
        /// </summary>
        public static List<ElementId> GetElementsInZone(this Document document, Zone zone)
        {
            var foundElements = new List<ElementId>();

            try
            {
                var filteredSpaceFamiliesCollector = new FilteredElementCollector(document)
                                                     .OfClass(typeof(FamilyInstance))
                                                     .Cast<FamilyInstance>().Where(x => x.Space?.Zone != null && x.Space.Zone.Id == zone.Id);

                foundElements = filteredSpaceFamiliesCollector.Select(x => x.Id).ToList();
            }
            catch (Exception e)
            {
                _logger.Error("Failed to find elements in Zone '" + zone.Name + "' - ERROR ", e);
            }

            return foundElements;
        }

        /// <summary>
        /// Any failure returns "Unassigned". This includes an id with no element, where GetElement
        /// gives null and reading Name then throws.
        /// </summary>
        public static string GetElementNameById(this Document document, ElementId elementId)
        {
            try
            {
                return document.GetElement(elementId).Name;
            }
            catch
            {
                return "Unassigned";
            }
        }

        /// <summary>
        /// Rooms on a level are found among non-type SpatialElements by exact Room type and by
        /// comparing the IntegerValue of the level ids. The sequence is lazy.
        /// </summary>
        public static IEnumerable<Room> GetRoomsOnLevel(this Document document, ElementId levelId)
            => new FilteredElementCollector(document).WhereElementIsNotElementType().OfClass(typeof(SpatialElement))
                                    .Where(e => e.GetType() == typeof(Room))
                                    .Where(e => e.LevelId.IntegerValue.Equals(levelId.IntegerValue))
                                    .Cast<Room>();

        /// <summary>
        /// Maps each Family id, reached via Symbol.Family, to all of that family's placed
        /// instances. Families with no instances have no key.
        /// </summary>
        public static Dictionary<ElementId, List<FamilyInstance>> CreateFamilyInstanceLookup(this Document document)
        {
            return new FilteredElementCollector(document)
                     .OfClass(typeof(FamilyInstance))
                     .WhereElementIsNotElementType()
                     .Cast<FamilyInstance>()
                     .GroupBy(fi => fi.Symbol.Family.Id)
                     .ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// The element is treated as a type. The rule matches non-type elements in its category
        /// whose ELEM_TYPE_PARAM equals element.Id, within the view. The result is true when at
        /// least one such instance is visible there.
        /// </summary>
        public static bool IsElementVisibleInView(this View view, Element element)
        {
            // A null view or element returns false before any collector is built.
            if (view == null || element == null) return false;

            var filter = new ElementParameterFilter(ParameterFilterRuleFactory.CreateEqualsRule(new ElementId((int)BuiltInParameter.ELEM_TYPE_PARAM), element.Id));

            // element.Category is read without a null check, and this overload has no try block.
            var elemCategoryFilter = new ElementCategoryFilter(element.Category.Id);

            return new FilteredElementCollector(element.Document, view.Id).WhereElementIsNotElementType().WherePasses(elemCategoryFilter).WherePasses(filter).Any();
        }

        /// <summary>
        /// Runs the same query as the Element overload after resolving the id in the view's
        /// document. Any exception, for example from a null element or category, is logged with the
        /// view name and yields false.
        /// </summary>
        public static bool IsElementVisibleInView(this View view, ElementId elementId)
        {
            try
            {
                if (view == null || elementId == null) return false;

                var element = view.Document.GetElement(elementId);

                var filter = new ElementParameterFilter(ParameterFilterRuleFactory.CreateEqualsRule(new ElementId((int)BuiltInParameter.ELEM_TYPE_PARAM), element.Id));

                var elemCategoryFilter = new ElementCategoryFilter(element.Category.Id);

                return new FilteredElementCollector(element.Document, view.Id).WhereElementIsNotElementType().WherePasses(elemCategoryFilter).WherePasses(filter).Any();
            }
            catch (Exception e)
            {
                _logger.Error("Failed to check if element is in view. View: " + view?.Name, e);
                return false;
            }
        }

        /// <summary>
        /// Family documents are classified as Family. Otherwise the PathName extension decides,
        /// compared case-insensitively: "Office.RTE" gives Template, ".rfa" gives Family, and any
        /// unlisted extension gives Unknown. With no extension, such as an unsaved document with an
        /// empty path, the result is Project.
        /// </summary>
        public static DocumentType GetDocumentType(this Document document)
        {
            var docType = DocumentType.Project;

            if (document.IsFamilyDocument)
            {
                docType = DocumentType.Family;
            }
            else
            {
                var extension = System.IO.Path.GetExtension(document.PathName);

                // GetExtension returns null or an empty string when the path has no extension, and
                // IsNullOrEmpty covers both cases.
                if (!string.IsNullOrEmpty(extension))
                {
                    if (string.Equals(extension, ".rvt", StringComparison.InvariantCultureIgnoreCase))
                        docType = DocumentType.Project;
                    else if (string.Equals(extension, ".rte", StringComparison.InvariantCultureIgnoreCase))
                        docType = DocumentType.Template;
                    else if (string.Equals(extension, ".rfa", StringComparison.InvariantCultureIgnoreCase))
                        docType = DocumentType.Family;
                    else if (string.Equals(extension, ".rft", StringComparison.InvariantCultureIgnoreCase))
                        docType = DocumentType.Template;
                    else
                        docType = DocumentType.Unknown;
                }
                else if (document.ProjectInformation != null)
                {
                    docType = DocumentType.Project;
                }
            }

            return docType;
        }

        /// <summary>
        /// Shorthand for comparing GetDocumentType with Project; templates, families and unknown
        /// documents return false.
        /// </summary>
        public static bool IsProject(this Document document)
        {
            return document.GetDocumentType().IsProject();
        }

        public static bool IsProject(this DocumentType documentType)
        {
            return documentType == DocumentType.Project;
        }

        /// <summary>
        /// Returns fill and line pattern elements together as a materialised list of Elements.
        /// </summary>
        public static ICollection<Element> GetPatterns(this Document document)
        {
            var elementCollector = new FilteredElementCollector(document);
            var unfilteredElementsFilter = new ElementMulticlassFilter(new List<Type> { typeof(FillPatternElement), typeof(LinePatternElement) });
            return elementCollector.WherePasses(unfilteredElementsFilter).ToList();
        }

        #endregion
    }
}
