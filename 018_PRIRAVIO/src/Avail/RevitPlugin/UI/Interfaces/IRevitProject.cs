namespace Avail.RevitPlugin.UI.Interfaces
{
    /// <summary>
    /// A host project as the plug-in stores it.
    /// </summary>
    public interface IRevitProject
    {
    }
}
