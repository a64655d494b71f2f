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
        private Dictionary<ElementId, OverrideGraphicSettings> _overrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        private HashSet<ElementId> _hidden = new HashSet<ElementId>();
        private ViewDisplayModel _displayModel = new ViewDisplayModel();

        public ViewType ViewType { get; set; }
        public bool IsTemplate { get; set; }
        public bool IsAssemblyView { get; set; }
        public int Scale { get; set; } = 100;
        public string Title => Name;
        public Level GenLevel { get; set; }
        public ElementId PrimaryViewId { get; set; } = ElementId.InvalidElementId;

        /// <summary>For a reference view (callout, elevation or section marker): the view it refers to.</summary>
        internal ElementId ReferencedViewId { get; set; } = ElementId.InvalidElementId;
        internal ReferenceKind? ReferenceKind { get; set; }

        public bool CanModifyDisplayStyle() => !IsTemplate;
        public ViewDisplayModel GetViewDisplayModel() => _displayModel;
        public void SetViewDisplayModel(ViewDisplayModel viewDisplayModel) => _displayModel = viewDisplayModel;

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId)
            => _overrides.TryGetValue(elementId, out var settings) ? settings : new OverrideGraphicSettings();

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings) => _overrides[elementId] = overrideGraphicSettings;

        public void HideElements(ICollection<ElementId> elementIdSet) => _hidden.UnionWith(elementIdSet);
        public void HideCategoriesTemporary(ICollection<ElementId> elementIds) => _hidden.UnionWith(elementIds);
        public bool IsElementVisibleInView(ElementId elementId) => !_hidden.Contains(elementId) && Document.GetElement(elementId) is Element e && (!e.ViewSpecific || e.OwnerViewId == Id);

        public IList<ElementId> GetReferenceCallouts() => ReferenceViews(DB.ReferenceKind.Callout);
        public IList<ElementId> GetReferenceElevations() => ReferenceViews(DB.ReferenceKind.Elevation);
        public IList<ElementId> GetReferenceSections() => ReferenceViews(DB.ReferenceKind.Section);

        private IList<ElementId> ReferenceViews(ReferenceKind kind)
            => Document.Elements.OfType<View>().Where(v => v.OwnerViewId == Id && v.ReferenceKind == kind).Select(v => v.Id).ToList();

        internal override Element Copy()
        {
            var copy = (View)base.Copy();
            copy._overrides = new Dictionary<ElementId, OverrideGraphicSettings>(_overrides);
            copy._hidden = new HashSet<ElementId>(_hidden);
            return copy;
        }

        public ICollection<ElementId> GetDependentViewIds() => Document.Elements.OfType<View>().Where(v => v.PrimaryViewId == Id).Select(v => v.Id).ToList();

        /// <summary>Copies the view; WithDetailing also copies the elements the view owns.</summary>
        public ElementId Duplicate(ViewDuplicateOption duplicateOption)
        {
            var copy = (View)Copy();
            copy.Name = Name + " Copy 1";
            Document.AddElement(copy);
            if (duplicateOption == ViewDuplicateOption.WithDetailing)
            {
                var owned = Document.Elements.Where(e => e.OwnerViewId == Id && !(e is View)).Select(e => e.Id).ToList();
                ElementTransformUtils.CopyElements(this, owned, copy, Transform.Identity, new CopyPasteOptions());
            }
            return copy.Id;
        }
    }

    internal enum ReferenceKind { Callout, Elevation, Section }

    public class ViewDisplayModel
    {
        public ElementId SilhouetteEdgesGStyleId { get; set; } = ElementId.InvalidElementId;
        public bool SmoothEdges { get; set; }
    }

    public class OverrideGraphicSettings
    {
        public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public ElementId SurfaceBackgroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public ElementId CutForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public ElementId CutBackgroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public ElementId ProjectionLinePatternId { get; private set; } = ElementId.InvalidElementId;
        public ElementId CutLinePatternId { get; private set; } = ElementId.InvalidElementId;
        public bool Halftone { get; }
        public int Transparency { get; }

        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId id) { SurfaceForegroundPatternId = id; return this; }
        public OverrideGraphicSettings SetSurfaceBackgroundPatternId(ElementId id) { SurfaceBackgroundPatternId = id; return this; }
        public OverrideGraphicSettings SetCutForegroundPatternId(ElementId id) { CutForegroundPatternId = id; return this; }
        public OverrideGraphicSettings SetCutBackgroundPatternId(ElementId id) { CutBackgroundPatternId = id; return this; }
        public OverrideGraphicSettings SetProjectionLinePatternId(ElementId id) { ProjectionLinePatternId = id; return this; }
        public OverrideGraphicSettings SetCutLinePatternId(ElementId id) { CutLinePatternId = id; return this; }
    }

    public class DocumentPreviewSettings
    {
        public ElementId PreviewViewId { get; set; } = ElementId.InvalidElementId;
    }

    public class ViewSchedule : View { }

    public class ViewSheet : View
    {
        public string SheetNumber { get; set; } = string.Empty;
        public bool IsPlaceholder { get; set; }

        public static ViewSheet Create(Document document, ElementId titleBlockTypeId)
        {
            var sheet = document.AddElement(new ViewSheet { ViewType = ViewType.DrawingSheet, Name = "Unnamed" });
            if (document.GetElement(titleBlockTypeId) is FamilySymbol titleBlock)
            {
                document.AddElement(new FamilyInstance { Symbol = titleBlock, Category = titleBlock.Category, OwnerViewId = sheet.Id, Name = titleBlock.Name });
            }
            return sheet;
        }

        public static ViewSheet CreatePlaceholder(Document document)
            => document.AddElement(new ViewSheet { ViewType = ViewType.DrawingSheet, IsPlaceholder = true, Name = "Unnamed" });

        public ICollection<ElementId> GetAllViewports() => Document.Elements.OfType<Viewport>().Where(v => v.SheetId == Id).Select(v => v.Id).ToList();

        public ISet<ElementId> GetAllPlacedViews() => new HashSet<ElementId>(Document.Elements.OfType<Viewport>().Where(v => v.SheetId == Id).Select(v => v.ViewId));
    }

    public class ViewDrafting : View
    {
        public static ViewDrafting Create(Document document, ElementId viewFamilyTypeId)
            => document.AddElement(new ViewDrafting { ViewType = ViewType.DraftingView, TypeId = viewFamilyTypeId, Name = "Drafting 1" });
    }

    public class View3D : View
    {
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
            => document.AddElement(new View3D { ViewType = ViewType.ThreeD, TypeId = viewFamilyTypeId, Name = "{3D}" });
    }

    public class ViewPlan : View { }

    public class ViewSection : View
    {
        public static void CreateReferenceCallout(Document document, ElementId parentViewId, ElementId viewIdToReference, XYZ point1, XYZ point2)
            => CreateReference(document, parentViewId, viewIdToReference, DB.ReferenceKind.Callout);

        public static void CreateReferenceSection(Document document, ElementId parentViewId, ElementId viewIdToReference, XYZ headPoint, XYZ tailPoint)
            => CreateReference(document, parentViewId, viewIdToReference, DB.ReferenceKind.Section);

        private static void CreateReference(Document document, ElementId parentViewId, ElementId viewIdToReference, ReferenceKind kind)
            => document.AddElement(new ViewSection { ViewType = ViewType.Section, OwnerViewId = parentViewId, ReferencedViewId = viewIdToReference, ReferenceKind = kind, Name = document.GetElement(viewIdToReference)?.Name ?? string.Empty });
    }

    public static class ReferenceableViewUtils
    {
        public static ElementId GetReferencedViewId(Document document, ElementId referenceId)
            => (document.GetElement(referenceId) as View)?.ReferencedViewId ?? ElementId.InvalidElementId;
    }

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
    }

    public class FamilyInstance : Element
    {
        public FamilySymbol Symbol
        {
            get => Document?.GetElement(GetTypeId()) as FamilySymbol;
            set => TypeId = value?.Id ?? ElementId.InvalidElementId;
        }

        public Element Host { get; set; }
        public bool HasSpatialElementCalculationPoint { get; set; }
        public Mechanical.Space Space { get; set; }
        public Architecture.Room Room { get; set; }
    }

    public class GroupType : ElementType
    {
        /// <summary>The detail group types attached to this model group type.</summary>
        internal ISet<ElementId> AttachedDetailGroupTypeIds { get; } = new HashSet<ElementId>();
        public ISet<ElementId> GetAvailableAttachedDetailGroupTypeIds() => new HashSet<ElementId>(AttachedDetailGroupTypeIds);
    }

    public class Group : Element
    {
        public GroupType GroupType
        {
            get => Document?.GetElement(GetTypeId()) as GroupType;
            set => TypeId = value?.Id ?? ElementId.InvalidElementId;
        }
    }

    public class AssemblyType : ElementType { }

    public class AssemblyInstance : Element
    {
        public string AssemblyTypeName { get; set; } = string.Empty;
        public Transform GetTransform() => Transform.Identity;
    }

    public class ScheduleSheetInstance : Element
    {
        public ElementId ScheduleId { get; set; } = ElementId.InvalidElementId;

        public static ScheduleSheetInstance Create(Document document, ElementId viewSheetId, ElementId scheduleId, XYZ origin)
            => document.AddElement(new ScheduleSheetInstance { OwnerViewId = viewSheetId, ScheduleId = scheduleId, Name = document.GetElement(scheduleId)?.Name ?? string.Empty });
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
    }

    public class ImportInstance : Element { }

    public class ImageType : ElementType
    {
        public System.Drawing.Bitmap GetImage() => new System.Drawing.Bitmap(1, 1);
    }

    public class ImageInstance : Element { }

    public class CADLinkType : ElementType { }

    public class RevitLinkType : ElementType
    {
        public bool Loaded { get; set; } = true;
        public static bool IsLoaded(Document document, ElementId typeId) => (document.GetElement(typeId) as RevitLinkType)?.Loaded ?? false;

        public LinkLoadResult Reload()
        {
            Loaded = true;
            return new LinkLoadResult();
        }

        public void Unload(ISaveSharedCoordinatesCallback callback) => Loaded = false;
        public void UnloadLocally(ISaveSharedCoordinatesCallbackForUnloadLocally callback) => Loaded = false;
    }

    public class LinkLoadResult { }

    public interface ISaveSharedCoordinatesCallback { }

    public interface ISaveSharedCoordinatesCallbackForUnloadLocally { }

    public class Material : Element
    {
        public string MaterialClass { get; set; } = string.Empty;
        public string MaterialCategory { get; set; } = string.Empty;
        public Color Color { get; set; } = new Color();
        public int Shininess { get; set; }
        public int Smoothness { get; set; }
        public int Transparency { get; set; }
        public bool UseRenderAppearanceForShading { get; set; }
        public ElementId AppearanceAssetId { get; set; } = ElementId.InvalidElementId;
        public ElementId StructuralAssetId { get; set; } = ElementId.InvalidElementId;
        public ElementId ThermalAssetId { get; set; } = ElementId.InvalidElementId;
        public ElementId CutBackgroundPatternId { get; set; } = ElementId.InvalidElementId;
        public ElementId CutForegroundPatternId { get; set; } = ElementId.InvalidElementId;
        public ElementId SurfaceBackgroundPatternId { get; set; } = ElementId.InvalidElementId;
        public ElementId SurfaceForegroundPatternId { get; set; } = ElementId.InvalidElementId;
        public Color CutBackgroundPatternColor { get; set; } = new Color();
        public Color CutForegroundPatternColor { get; set; } = new Color();
        public Color SurfaceBackgroundPatternColor { get; set; } = new Color();
        public Color SurfaceForegroundPatternColor { get; set; } = new Color();
    }

    public class Color { }

    public class AppearanceAssetElement : Element
    {
        public AppearanceAssetElement Duplicate(string name)
        {
            var copy = (AppearanceAssetElement)Copy();
            copy.Name = name;
            return Document.AddElement(copy);
        }
    }

    public class FillPatternElement : Element { }

    public class LinePatternElement : Element { }

    public class FilledRegionType : ElementType { }

    public class SunAndShadowSettings : Element { }

    public class AnnotationSymbol : FamilyInstance { }

    public class Phase : Element { }

    public class Level : Element
    {
        public ElementId FindAssociatedPlanViewId()
            => Document.Elements.OfType<ViewPlan>().FirstOrDefault(v => v.GenLevel == this && !v.IsTemplate)?.Id ?? ElementId.InvalidElementId;
    }

    public class IndependentTag : Element
    {
        public string TagText { get; set; } = string.Empty;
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
    }

    public class SpatialElement : Element { }

    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static XYZ Zero => new XYZ(0, 0, 0);
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public XYZ Add(XYZ other) => new XYZ(X + other.X, Y + other.Y, Z + other.Z);
        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    public class Transform
    {
        public static Transform Identity => new Transform { Origin = XYZ.Zero };
        public XYZ Origin { get; set; }
    }
}
