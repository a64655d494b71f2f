namespace Avail.UI.Helpers
{
    /// <summary>
    /// Reserved tag (parameter) keys the desktop writes on content.
    /// </summary>
    public static class HydrogenDefinitions
    {
        /// <summary>
        /// Where the content was last downloaded to on this machine.
        /// </summary>
        public const string INTERNAL_LOCALFILE = "Internal.LocalFile";
    }
}
