using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common.Logging;

namespace Avail.RevitPlugin.UI.Extensions
{
    /// <summary>
    /// Lookups on host elements that the host API does not offer directly.
    /// </summary>
    public static class RevitElementExtensions
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");

        /// <summary>
        /// The family's types, in the order of their ids.
        /// </summary>
        public static List<FamilySymbol> GetFamilySymbols(this Family family)
        {
            return family.GetFamilySymbolIds()
                .OrderBy(x => x.IntegerValue)
                .Select(x => family.Document.GetElement(x))
                .OfType<FamilySymbol>()
                .ToList();
        }

        public static FamilySymbol GetFamilySymbol(this Family family, Func<FamilySymbol, bool> predicate)
        {
            return family.GetFamilySymbols().FirstOrDefault(predicate);
        }

        /// <summary>
        /// The first of the family's types; null for a family without types.
        /// </summary>
        public static FamilySymbol GetFirstFamilySymbol(this Family family)
        {
            return family.GetFamilySymbols().FirstOrDefault();
        }

        /// <summary>
        /// The type named like the given title (surrounding blanks ignored); null for a null family
        /// or when no type matches.
        /// </summary>
        public static FamilySymbol FindMatchingFamilySymbol(this Family family, string typeName)
        {
            return family?.GetFamilySymbol(x => x.Name.Trim() == typeName?.Trim());
        }

        public static bool IsEqualTo(this ElementId id, ElementId other)
        {
            return id == other;
        }

        /// <summary>
        /// Ids of the schedules placed on the sheet.
        /// </summary>
        public static List<ElementId> GetSchedules(this ViewSheet sheet)
        {
            return new FilteredElementCollector(sheet.Document)
                .OfClass(typeof(ScheduleSheetInstance))
                .Cast<ScheduleSheetInstance>()
                .Where(x => x.OwnerViewId == sheet.Id)
                .Select(x => x.ScheduleId)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// True when the view holds callouts, sections or elevations that refer to other views.
        /// </summary>
        public static bool ContainsReferenceElements(this View view)
        {
            return view.GetReferenceCallouts().Any() || view.GetReferenceSections().Any() || view.GetReferenceElevations().Any();
        }

        /// <summary>
        /// The name of the element's category (for a family, its family category); empty when it
        /// has none.
        /// </summary>
        public static string GetCategoryName(this Element element)
        {
            var category = element is Family family ? family.FamilyCategory : element.Category;
            return category?.Name ?? string.Empty;
        }

        /// <summary>
        /// Finds an open document matching the predicate.
        /// </summary>
        public static bool GetOpenDocument(this UIApplication application, out Document document, Func<Document, bool> predicate)
        {
            document = application.Application.Documents.Cast<Document>().FirstOrDefault(predicate);
            return document != null;
        }

        /// <summary>
        /// Deletes the sheet and the views placed on it, in one transaction. Legends are kept, as a
        /// legend can stand on other sheets too. Returns false when the deletion failed.
        /// </summary>
        public static bool DeleteSheetAndViews(this ViewSheet sheet)
        {
            var document = sheet.Document;
            var viewIds = sheet.GetAllPlacedViews()
                .Where(x => !(document.GetElement(x) is View view && view.ViewType == ViewType.Legend))
                .ToList();
            viewIds.Add(sheet.Id);

            using (var transaction = new Transaction(document, "AVAIL Delete Sheet and Views"))
            {
                try
                {
                    transaction.Start();
                    document.Delete(viewIds);
                    transaction.Commit();
                    return true;
                }
                catch (Exception e)
                {
                    LOG.Error($"Failed to delete sheet '{sheet.SheetNumber} - {sheet.Name}' - ERROR ", e);
                    if (transaction.GetStatus() == TransactionStatus.Started)
                    {
                        transaction.RollBack();
                    }
                    return false;
                }
            }
        }
    }
}
