namespace Avail.RevitPlugin.UI.Enums
{
    public enum ItemListType
    {
        Unknown,
        Families,
        FamilyTypes,
        Views,
        Sheets,
        Schedules,
        Groups,
        Assemblies,
        Materials,
        Parameters,
        FabricationParts,
        Links
    }
}
