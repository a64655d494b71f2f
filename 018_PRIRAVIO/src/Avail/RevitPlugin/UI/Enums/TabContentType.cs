namespace Avail.RevitPlugin.UI.Enums
{
    public enum TabContentType
    {
        Families,
        Types,
        Views,
        Sheets,
        Schedules,
        Groups,
        Assemblies,
        Materials,
        Parameters,
        FabricationParts,
        Family,
        FamilyTypes,
        ViewsOnSheets,
        Harvest
    }
}
