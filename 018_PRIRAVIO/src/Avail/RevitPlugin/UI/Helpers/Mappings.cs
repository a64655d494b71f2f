using System.Collections.Generic;
using Avail.RevitPlugin.UI.Enums;

namespace Avail.RevitPlugin.UI.Helpers
{
    /// <summary>
    /// The analytics category each kind of item and each content tab is tracked under.
    /// </summary>
    public static class Mappings
    {
        public static readonly Dictionary<ItemType, string> ITEM_TYPE_MAPPING = new Dictionary<ItemType, string>
        {
            { ItemType.Family, "Families" },
            { ItemType.FamilyType, "Family Types" },
            { ItemType.FamilyInstance, "Family Instances" },
            { ItemType.ProjectFamily, "Families" },
            { ItemType.RevitFamily, "Families" },
            { ItemType.NestedFamily, "Nested Families" },
            { ItemType.NestedFamilyType, "Nested Family Types" },
            { ItemType.CatalogFamilyType, "Type Catalog" },
            { ItemType.SystemFamily, "System Families" },
            { ItemType.View, "Views" },
            { ItemType.ViewTemplate, "View Templates" },
            { ItemType.Sheet, "Sheets" },
            { ItemType.Schedule, "Schedules" },
            { ItemType.Legend, "Legends" },
            { ItemType.DraftingView, "Drafting Views" },
            { ItemType.Group, "Groups" },
            { ItemType.GroupInstance, "Group Instances" },
            { ItemType.Assembly, "Assemblies" },
            { ItemType.Links, "Links" },
            { ItemType.Material, "Materials" },
            { ItemType.Parameter, "Parameters" },
            { ItemType.Rendering, "Renderings" },
            { ItemType.FabricationPart, "Fabrication Parts" },
            { ItemType.RecentlyViewed, "Recently Viewed" },
        };

        public static readonly Dictionary<TabContentType, string> TAB_CONTENT_TYPE_MAPPING = new Dictionary<TabContentType, string>
        {
            { TabContentType.Families, "Families" },
            { TabContentType.Types, "Family Types" },
            { TabContentType.Views, "Views" },
            { TabContentType.Sheets, "Sheets" },
            { TabContentType.Schedules, "Schedules" },
            { TabContentType.Groups, "Groups" },
            { TabContentType.Assemblies, "Assemblies" },
            { TabContentType.Materials, "Materials" },
            { TabContentType.Parameters, "Parameters" },
            { TabContentType.FabricationParts, "Fabrication Parts" },
            { TabContentType.Family, "Family" },
            { TabContentType.FamilyTypes, "Family Types" },
            { TabContentType.ViewsOnSheets, "Views on Sheets" },
            { TabContentType.Harvest, "Harvest" },
        };
    }
}
