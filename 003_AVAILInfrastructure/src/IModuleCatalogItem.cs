namespace AVAIL.Infrastructure
{
    /// <summary>
    /// An entry of a module catalog: a module or a group of modules.
    /// </summary>
    public interface IModuleCatalogItem
    {
    }
}
