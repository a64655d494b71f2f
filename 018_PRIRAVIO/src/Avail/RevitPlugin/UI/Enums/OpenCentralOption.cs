namespace Avail.RevitPlugin.UI.Enums
{
    public enum OpenCentralOption
    {
        None,
        OpenCentral,
        CreateLocal,
        Detach,
        WithoutDetachingLoseChanges,
        Cancel
    }
}
