// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.DB, its element classes): only what
// the project's code calls. Elements hold plain values; the static Create methods add the new
// element to the in-memory Document.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class View : Element
    {
        public ViewType ViewType { get; set; }
        public bool IsTemplate { get; set; }
        public bool IsAssemblyView { get; set; }
        public bool CanBePrinted { get; set; } = true;
        public int Scale { get; set; } = 100;
        public string Title => Name;
        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;
        public ElementId GenLevel { get; set; }
    }

    public class TableView : View { }

    public class ViewSchedule : TableView { }

    public class ViewSheet : View
    {
        public string SheetNumber { get; set; } = string.Empty;
        public bool IsPlaceholder { get; set; }
    }

    public class ViewDrafting : View { }

    public class View3D : View { }

    public class ViewPlan : View { }

    public class ViewSection : View { }

    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; set; }
    }

    public class Family : Element
    {
        public Category FamilyCategory { get; set; }
        public bool IsEditable { get; set; } = true;
        public bool IsInPlace { get; set; }

        public ISet<ElementId> GetFamilySymbolIds()
            => new HashSet<ElementId>(Document.Elements.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));
    }

    public class FamilySymbol : ElementType
    {
        private Family _family;

        public Family Family
        {
            get => _family;
            set
            {
                _family = value;
                if (Category == null) Category = value?.FamilyCategory;
                FamilyName = value?.Name ?? string.Empty;
            }
        }

        public bool IsActive { get; private set; }
        public void Activate() => IsActive = true;
    }

    public class FamilyInstance : Element
    {
        public FamilySymbol Symbol
        {
            get => Document?.GetElement(GetTypeId()) as FamilySymbol;
            set => TypeId = value?.Id ?? ElementId.InvalidElementId;
        }

        public Element Host { get; set; }
        public Element SuperComponent { get; set; }
        public Mechanical.Space Space { get; set; }
        public Architecture.Room Room { get; set; }
    }

    public class GroupType : ElementType
    {
        public GroupSet Groups => new GroupSet(Document.Elements.OfType<Group>().Where(g => g.GroupType == this));
    }

    public class GroupSet : System.Collections.IEnumerable
    {
        private readonly List<Group> _groups;
        internal GroupSet(IEnumerable<Group> groups) { _groups = groups.ToList(); }
        public int Size => _groups.Count;
        public bool IsEmpty => _groups.Count == 0;
        public System.Collections.IEnumerator GetEnumerator() => _groups.GetEnumerator();
    }

    public class Group : Element
    {
        public GroupType GroupType
        {
            get => Document?.GetElement(GetTypeId()) as GroupType;
            set => TypeId = value?.Id ?? ElementId.InvalidElementId;
        }

        public IList<ElementId> GetMemberIds() => Document.Elements.Where(e => e.GroupId == Id).Select(e => e.Id).ToList();
    }

    public class AssemblyType : ElementType { }

    public class AssemblyInstance : Element
    {
        public ICollection<ElementId> GetMemberIds() => Document.Elements.Where(e => e.AssemblyInstanceId == Id).Select(e => e.Id).ToList();
    }

    public class ScheduleSheetInstance : Element
    {
        public ElementId ScheduleId { get; set; } = ElementId.InvalidElementId;
        public XYZ Point { get; set; } = XYZ.Zero;
        public bool IsTitleblockRevisionSchedule { get; set; }

        public static ScheduleSheetInstance Create(Document document, ElementId viewSheetId, ElementId scheduleId, XYZ origin)
            => document.AddElement(new ScheduleSheetInstance { OwnerViewId = viewSheetId, ScheduleId = scheduleId, Point = origin, Name = document.GetElement(scheduleId)?.Name ?? string.Empty });
    }

    public class Viewport : Element
    {
        public ElementId SheetId => OwnerViewId;
        public ElementId ViewId { get; set; } = ElementId.InvalidElementId;

        public static bool CanAddViewToSheet(Document document, ElementId viewSheetId, ElementId viewId)
            => !document.Elements.OfType<Viewport>().Any(v => v.ViewId == viewId);

        public static Viewport Create(Document document, ElementId viewSheetId, ElementId viewId, XYZ point)
            => document.AddElement(new Viewport { OwnerViewId = viewSheetId, ViewId = viewId, Center = point });

        public XYZ Center { get; set; } = XYZ.Zero;
        public XYZ GetBoxCenter() => Center;
        public void SetBoxCenter(XYZ center) => Center = center;
        public ElementId GetTypeIdOrInvalid() => GetTypeId();
    }

    public class ImportInstance : Element
    {
        public bool IsLinked { get; set; }
    }

    public class ImageType : ElementType
    {
        public string Path { get; set; } = string.Empty;
    }

    public class ImageInstance : Element { }

    public class CADLinkType : ElementType { }

    public class RevitLinkType : ElementType
    {
        public bool IsNestedLink { get; set; }
        public static bool IsLoaded(Document document, ElementId typeId) => (document.GetElement(typeId) as RevitLinkType)?.Loaded ?? false;
        public bool Loaded { get; set; } = true;
    }

    public class RevitLinkInstance : Element
    {
        public Document GetLinkDocument() => LinkDocument;
        public Document LinkDocument { get; set; }
    }

    public class Material : Element
    {
        public string MaterialClass { get; set; } = string.Empty;
        public string MaterialCategory { get; set; } = string.Empty;
    }

    public class Phase : Element { }

    public class Level : Element
    {
        public double Elevation { get; set; }
    }

    public class IndependentTag : Element
    {
        public ElementId TaggedLocalElementId { get; set; } = ElementId.InvalidElementId;
    }

    public class DirectShapeType : ElementType { }

    public class DirectShape : Element { }

    public class DesignOption : Element
    {
        public bool IsPrimary { get; set; }
    }

    public class ProjectInfo : Element
    {
        public string Number { get; set; } = string.Empty;
        public string ClientName { get; set; } = string.Empty;
        public string Address { get; set; } = string.Empty;
        public string Status { get; set; } = string.Empty;
    }

    public class SpatialElement : Element
    {
        public string Number { get; set; } = string.Empty;
        public double Area { get; set; }
    }

    public class XYZ
    {
        public XYZ() : this(0, 0, 0) { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public XYZ Add(XYZ other) => new XYZ(X + other.X, Y + other.Y, Z + other.Z);
        public XYZ Subtract(XYZ other) => new XYZ(X - other.X, Y - other.Y, Z - other.Z);
        public XYZ Multiply(double value) => new XYZ(X * value, Y * value, Z * value);
        public XYZ Divide(double value) => new XYZ(X / value, Y / value, Z / value);
        public double DistanceTo(XYZ other) => Math.Sqrt(Math.Pow(X - other.X, 2) + Math.Pow(Y - other.Y, 2) + Math.Pow(Z - other.Z, 2));
        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator *(XYZ a, double b) => a.Multiply(b);
        public static XYZ operator /(XYZ a, double b) => a.Divide(b);
        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    public class UV
    {
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
    }

    public abstract class Curve
    {
        public abstract XYZ GetEndPoint(int index);
    }

    public class Line : Curve
    {
        private readonly XYZ _start;
        private readonly XYZ _end;
        private Line(XYZ start, XYZ end) { _start = start; _end = end; }
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) => new Line(endpoint1, endpoint2);
        public override XYZ GetEndPoint(int index) => index == 0 ? _start : _end;
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
        public bool Enabled { get; set; } = true;
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint) { MinimumPoint = minimumPoint; MaximumPoint = maximumPoint; }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
    }

    public class Transform
    {
        public static Transform Identity => new Transform { Origin = XYZ.Zero };
        public static Transform CreateTranslation(XYZ vector) => new Transform { Origin = vector };
        public XYZ Origin { get; set; }
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; }
    }
}
