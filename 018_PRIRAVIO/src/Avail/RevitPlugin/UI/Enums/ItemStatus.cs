namespace Avail.RevitPlugin.UI.Enums
{
    public enum ItemStatus
    {
        None,
        New,
        Added,
        Exists,
        NativeExists,
        NonExistent,
        NonEditable,
        Duplicate,
        Error,
        Selected,
        Unselected
    }
}
