namespace Avail.RevitPlugin.UI.Enums
{
    public enum SelectionOption
    {
        None,
        All,
        Single,
        Loaded,
        NotLoaded,
        UserSelected
    }
}
