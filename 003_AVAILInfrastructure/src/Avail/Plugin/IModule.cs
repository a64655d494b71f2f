namespace Avail.Plugin
{
    /// <summary>
    /// A module of the program or of an add-in, created and initialized once at start.
    /// </summary>
    public interface IModule
    {
        void Initialize();
    }
}
