// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.DB, copying elements): only what
// the project's code calls. Copying makes detached copies of the elements in the target document,
// maps the ids they refer to (type, owner view, family) to the copies, and tells the duplicate-type
// handler when the target already has a type of the same class and name (its one answer: use the
// target's type).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum DuplicateTypeAction { UseDestinationTypes }

    public interface IDuplicateTypeNamesHandler
    {
        DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args);
    }

    public class DuplicateTypeNamesHandlerArgs
    {
        internal DuplicateTypeNamesHandlerArgs() { }
    }

    public class CopyPasteOptions
    {
        internal IDuplicateTypeNamesHandler Handler { get; private set; }
        public void SetDuplicateTypeNamesHandler(IDuplicateTypeNamesHandler handler) => Handler = handler;
    }

    public static class ElementTransformUtils
    {
        public static ICollection<ElementId> CopyElements(Document sourceDocument, ICollection<ElementId> elementsToCopy, Document destinationDocument, Transform transform, CopyPasteOptions options)
            => Copy(sourceDocument, elementsToCopy, destinationDocument, null, null, options);

        public static ICollection<ElementId> CopyElements(View sourceView, ICollection<ElementId> elementsToCopy, View destinationView, Transform additionalTransform, CopyPasteOptions options)
            => Copy(sourceView.Document, elementsToCopy, destinationView.Document, sourceView.Id, destinationView.Id, options);

        private static ICollection<ElementId> Copy(Document source, ICollection<ElementId> ids, Document target, ElementId sourceViewId, ElementId targetViewId, CopyPasteOptions options)
        {
            var map = new Dictionary<ElementId, ElementId>();
            var originals = ids.Select(source.GetElement).Where(e => e != null).ToList();

            // Types that the target already has under the same class and name.
            var duplicates = originals.OfType<ElementType>()
                .Select(t => new { Source = t, Target = target.Elements.OfType<ElementType>().FirstOrDefault(x => x.GetType() == t.GetType() && x.Name == t.Name) })
                .Where(x => x.Target != null && !ReferenceEquals(source, target))
                .ToList();
            if (duplicates.Any())
            {
                options?.Handler?.OnDuplicateTypeNamesFound(new DuplicateTypeNamesHandlerArgs());
                foreach (var d in duplicates) map[d.Source.Id] = d.Target.Id;
            }

            var copies = new List<Element>();
            foreach (var original in originals.Where(e => !map.ContainsKey(e.Id)))
            {
                var copy = original.Copy();
                target.AddElement(copy);
                map[original.Id] = copy.Id;
                copies.Add(copy);
            }

            foreach (var copy in copies)
            {
                if (map.TryGetValue(copy.TypeId, out var typeId)) copy.TypeId = typeId;
                if (copy.ViewSpecific)
                {
                    if (sourceViewId != null && copy.OwnerViewId == sourceViewId) copy.OwnerViewId = targetViewId;
                    else if (map.TryGetValue(copy.OwnerViewId, out var ownerId)) copy.OwnerViewId = ownerId;
                }
                if (copy is FamilySymbol symbol && symbol.Family != null && symbol.Family.Document != target)
                {
                    symbol.Family = map.TryGetValue(symbol.Family.Id, out var familyId)
                        ? (Family)target.GetElement(familyId)
                        : target.Elements.OfType<Family>().FirstOrDefault(f => f.Name == symbol.Family.Name)
                          ?? (Family)target.AddElement(symbol.Family.Copy());
                }
            }

            return ids.Where(map.ContainsKey).Select(id => map[id]).ToList();
        }
    }
}
