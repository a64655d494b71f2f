namespace Avail.RevitPlugin.UI.Interfaces
{
    /// <summary>
    /// An element of a host project as the plug-in stores it.
    /// </summary>
    public interface IRevitElement
    {
    }
}
