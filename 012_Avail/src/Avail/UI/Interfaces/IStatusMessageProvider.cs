namespace Avail.UI.Interfaces
{
    /// <summary>
    /// A screen that may ask the user for input before it goes on.
    /// </summary>
    public interface IStatusMessageProvider
    {
        bool RequestUserInput();
    }
}
