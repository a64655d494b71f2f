// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.Creation): only what the project's
// code calls. Creating an element adds it to the in-memory Document.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        private readonly DB.Document _document;

        internal Document(DB.Document document) { _document = document; }

        public Group PlaceGroup(XYZ location, GroupType groupType)
            => _document.AddElement(new Group { Name = groupType.Name, TypeId = groupType.Id, Category = groupType.Category, Location = new LocationPoint { Point = location } });
    }
}
