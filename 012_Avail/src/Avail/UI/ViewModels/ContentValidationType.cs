namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Error codes SetError takes for content problems; FileNotFound is the system's "file not
    /// found" code, which SetError words as a missing file.
    /// </summary>
    public static class ContentValidationType
    {
        public const int ConfigurationNeeded = 1;
        public const int FileNotFound = 2;
    }
}
