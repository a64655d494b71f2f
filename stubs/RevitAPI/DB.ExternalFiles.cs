// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.DB): the external file references
// of link types, only what the project's code calls. A link type is named after its file, so that
// name stands for the referenced path.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ExternalFileReference
    {
        private readonly ModelPath _path;

        internal ExternalFileReference(ModelPath path) { _path = path; }

        public ModelPath GetAbsolutePath() => _path;
    }

    public static class ExternalFileUtils
    {
        public static ICollection<ElementId> GetAllExternalFileReferences(Document document)
            => document.Elements.Where(IsLinkType).Select(e => e.Id).ToList();

        /// <summary>Throws for an element that is not a link type, as the host does.</summary>
        public static ExternalFileReference GetExternalFileReference(Document document, ElementId elementId)
        {
            var element = document.GetElement(elementId);
            if (!IsLinkType(element))
                throw new Exceptions.InvalidOperationException("The element is not an external file reference.");
            return new ExternalFileReference(ModelPathUtils.ConvertUserVisiblePathToModelPath(element.Name));
        }

        private static bool IsLinkType(Element element) => element is CADLinkType || element is RevitLinkType;
    }
}

namespace Autodesk.Revit.DB
{
    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
    }
}
