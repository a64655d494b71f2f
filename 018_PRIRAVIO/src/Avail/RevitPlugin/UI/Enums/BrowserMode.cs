namespace Avail.RevitPlugin.UI.Enums
{
    public enum BrowserMode
    {
        ProjectMode,
        ContentMode
    }
}
