namespace Avail.UI.Interfaces
{
    /// <summary>
    /// A presenter or view model whose busy state the view shows.
    /// </summary>
    public interface IStatusProvider
    {
        Status Status { get; set; }
    }
}
