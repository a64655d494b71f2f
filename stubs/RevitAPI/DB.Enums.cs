// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.DB, its enumerations): only the
// values the project's code names. Numbers are given only where they keep ids apart: built-in
// category and parameter ids count from negative starts, so they never meet the positive element
// ids the in-memory Document hands out, and a category id cast back to BuiltInCategory round-trips.
namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        OST_Ceilings = -2000000,
        OST_ElectricalCircuit,
        OST_ElectricalFixtures,
        OST_Elev,
        OST_ElevationMarks,
        OST_Floors,
        OST_GenericAnnotation,
        OST_Grids,
        OST_IOSDetailGroups,
        OST_IOSModelGroups,
        OST_LightingDevices,
        OST_LightingFixtureSource,
        OST_LightingFixtures,
        OST_Roofs,
        OST_RvtLinks,
        OST_SheetGuide,
        OST_SpotElevations,
        OST_TitleBlocks,
        OST_ViewerVolumeOfInterest,
        OST_Walls,
    }

    public enum BuiltInParameter
    {
        INVALID = -1000000,
        ACE_BEG_PREFIX,
        ACE_END_PREFIX,
        ALL_MODEL_OBJECT_TYPE,
        ALL_MODEL_TYPE_IMAGE,
        DESCRIPTION,
        ELEM_TYPE_PARAM,
        FAMILY_LEVEL_PARAM,
        HOST_CLASSIFICATION_COLUMN,
        KEYNOTE_PARAM,
        MANUFACTURER,
        MODEL_GRAPHICS_STYLE,
        OMNICLASS_CODE,
        PHASE_CREATED,
        PROJECT_NAME,
        ROOM_ID,
        SHEET_GUIDE_FILENAME,
        SPACE_ASSOC_ZONE_PHASE0_ID,
        UA_CELL_LINE_COLOR,
        UA_CELL_LINE_PATTERN,
        UA_CELL_LINE_WEIGHT,
        UA_COL1,
        UA_COL2,
        UA_COL3,
        UA_COL_COUNT,
        UA_CONTEXT_DESCRIPTION,
        UA_CONTEXT_MARK,
        UA_COUNT,
        UA_DESCRIPTION,
        UA_GRP_CONSTRUCTION,
        UA_MARK,
        UA_NOTES,
        UA_ROW1,
        UA_ROW2,
        UA_ROW3,
        UA_ROW_COUNT,
        UA_TYPE,
        UA_UNIQUE_ID,
        URL,
        VIEWPORT_ATTR_DETAIL_NUMBER,
        VIEWPORT_ATTR_SHOW_EXTENSION_LINE,
        VIEWPORT_ATTR_SHOW_LABEL,
        VIEW_ATTR_SKETCH_GRID_BLOCK_COLOR,
        VIEW_DESCRIPTION,
    }

    public enum ViewType { Undefined, FloorPlan, EngineeringPlan, Elevation, Section, ThreeD, Schedule, DrawingSheet, DraftingView, Legend, Report, CostReport, LoadsReport, PresureLossReport, PanelSchedule, ProjectBrowser, SystemBrowser, Internal }

    public enum ViewFamily { ThreeDimensional, ImageView }

    public enum StorageType { Integer, Double, String, ElementId }

    public enum DocumentType { Undefined, Project, Template, Family, Other, NotALoadableType, Unknown }

    public enum CategoryType { Invalid, Model, Annotation, Internal, AnalyticalModel }

    public enum ImageFileType { PNG }

    public enum ImageResolution { DPI_300, DPI_600 }

    public enum ExportRange { SetOfViews }

    public enum FitDirectionType { Horizontal, Vertical }

    public enum ZoomFitType { FitToPage }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed }

    public enum FailureProcessingResult { Continue, ProceedWithRollBack, ProceedWithCommit }

    public enum FailureSeverity { Warning, Error }

    public enum ViewDuplicateOption { Duplicate, WithDetailing }

    public enum SimpleWorksetConfiguration { LastViewed }

    public enum WorksetConfigurationOption { OpenAllWorksets, CloseAllWorksets, OpenLastViewed }

    public enum UndoOperation { TransactionCommitted, TransactionUndone }

    public enum FailureResolutionType { DetachElements }

    /// <summary>The code only casts numbers to this (e.g. (ElementTypeGroup)69) to use as a key.</summary>
    public enum ElementTypeGroup { }

    /// <summary>The code only casts a number to this and prints it.</summary>
    public enum FamilyHostingBehavior { }

    /// <summary>Named by a using alias only.</summary>
    public enum ApplicationType { }

    /// <summary>Parameter data types (the newer unit API): only the ones the code compares against.</summary>
    public static class SpecTypeId
    {
        public static class Boolean
        {
            public static ForgeTypeId YesNo { get; } = new ForgeTypeId("spec.bool-1.0.0");
        }
    }
}
