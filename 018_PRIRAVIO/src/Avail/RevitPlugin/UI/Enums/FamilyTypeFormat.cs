namespace Avail.RevitPlugin.UI.Enums
{
    public enum FamilyTypeFormat
    {
        Embedded,
        TypeCatlog
    }
}
