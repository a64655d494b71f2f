namespace Avail.RevitPlugin.UI.Enums
{
    /// <summary>
    /// How a grouping parameter groups its items; no caller names a value yet.
    /// </summary>
    public enum GroupingType
    {
    }
}
