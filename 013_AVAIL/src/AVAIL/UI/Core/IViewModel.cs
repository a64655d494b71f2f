namespace AVAIL.UI.Core
{
    /// <summary>
    /// Marker for the objects a presenter sets as its view's DataContext.
    /// </summary>
    public interface IViewModel
    {
    }
}
