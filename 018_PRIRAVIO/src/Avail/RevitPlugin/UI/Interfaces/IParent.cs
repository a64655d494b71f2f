using Autodesk.Revit.DB;

namespace Avail.RevitPlugin.UI.Interfaces
{
    /// <summary>
    /// An item that other items hang under, e.g. the family of a type or the sheet of a view; it
    /// can itself hang under a parent.
    /// </summary>
    public interface IParent
    {
        ElementId Id { get; set; }

        string ItemTitle { get; set; }

        IParent Parent { get; set; }
    }
}
