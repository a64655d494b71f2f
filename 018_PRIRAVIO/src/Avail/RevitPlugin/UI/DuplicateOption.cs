namespace Avail.RevitPlugin.UI
{
    /// <summary>
    /// What to do with a sheet that already exists in the target document.
    /// </summary>
    public enum DuplicateOption
    {
        Duplicate,
        Replace,
        Skip
    }
}
