// Plain stand-in for the CAD host's API (the smaller namespaces under Autodesk.Revit.DB): only what
// the project's code calls.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement { }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Space : SpatialElement
    {
        public Zone Zone { get; set; }
    }

    public class Zone : Element { }
}

namespace Autodesk.Revit.DB.Analysis { internal static class NamespaceMarker { } }
namespace Autodesk.Revit.DB.Electrical { internal static class NamespaceMarker { } }
namespace Autodesk.Revit.DB.Lighting { internal static class NamespaceMarker { } }
namespace Autodesk.Revit.DB.Macros { internal static class NamespaceMarker { } }
namespace Autodesk.Revit.DB.Plumbing { internal static class NamespaceMarker { } }
namespace Autodesk.Revit.DB.Visual { internal static class NamespaceMarker { } }
namespace Autodesk.Revit.DB.Structure { internal static class NamespaceMarker { } }
namespace Autodesk.Revit.DB.ExtensibleStorage { internal static class NamespaceMarker { } }
