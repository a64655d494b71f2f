namespace Avail.RevitPlugin.UI.Enums
{
    public enum DataViewType
    {
        SingleFamily,
        MultipleFamilies,
        SingleProject,
        ProjectTemplate,
        FamilyTemplate,
        Bulk,
        GooBook
    }
}
