// Plain stand-in for the CAD host's API (the smaller namespaces under Autodesk.Revit.DB): only what
// the project's code calls. IFC identifiers are 22-character texts derived from the element's or
// document's GUID, the same every time for the same element.
using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Architecture
{
    /// <summary>A room; its extent on plan is the box from Min to Max (any height).</summary>
    public class Room : SpatialElement
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;

        public bool IsPointInRoom(XYZ point)
            => point != null && point.X >= Min.X && point.X <= Max.X && point.Y >= Min.Y && point.Y <= Max.Y;
    }

    public class RoomFilter : ElementSlowFilter
    {
        public RoomFilter() : base(false) { }
        protected override bool Matches(Element element) => element is Room;
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Space : SpatialElement
    {
        public Zone Zone { get; set; }
        public Architecture.Room Room { get; set; }
    }

    public class Zone : Element { }
}

namespace Autodesk.Revit.DB.IFC
{
    public enum IFCProjectLevelGUIDType { Project, Building }

    /// <summary>IFC identifiers: 22-character base-64 texts made from a GUID.</summary>
    public static class ExporterIFCUtils
    {
        private const string Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

        public static string CreateProjectLevelGUID(Document document, IFCProjectLevelGUIDType guidType)
            => Encode(Derive(document.CreationGUID, guidType.ToString()));

        public static string CreateAlternateGUID(Element element)
            => Encode(Guid.TryParse(element.UniqueId.Length >= 36 ? element.UniqueId.Substring(0, 36) : element.UniqueId, out var guid) ? guid : Derive(Guid.Empty, element.UniqueId));

        private static Guid Derive(Guid seed, string salt)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(seed.ToString() + salt)));
            }
        }

        private static string Encode(Guid guid)
        {
            var bytes = guid.ToByteArray();
            var number = new System.Numerics.BigInteger(bytes.Concat(new byte[] { 0 }).ToArray());
            var chars = new char[22];
            for (var i = 21; i >= 0; i--)
            {
                chars[i] = Chars[(int)(number % 64)];
                number /= 64;
            }
            return new string(chars);
        }
    }
}

// The code imports these namespaces but names no type from them; a marker keeps each namespace.
namespace Autodesk.Revit.DB.Analysis { internal static class NamespaceMarker { } }
namespace Autodesk.Revit.DB.Electrical { internal static class NamespaceMarker { } }
namespace Autodesk.Revit.DB.Lighting { internal static class NamespaceMarker { } }
namespace Autodesk.Revit.DB.Macros { internal static class NamespaceMarker { } }
namespace Autodesk.Revit.DB.Plumbing { internal static class NamespaceMarker { } }
namespace Autodesk.Revit.DB.Visual { internal static class NamespaceMarker { } }
namespace Autodesk.Revit.DB.Structure { internal static class NamespaceMarker { } }
namespace Autodesk.Revit.DB.ExtensibleStorage { internal static class NamespaceMarker { } }
