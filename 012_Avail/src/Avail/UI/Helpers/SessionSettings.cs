namespace Avail.UI.Helpers
{
    /// <summary>
    /// Settings that last for this run of the app only.
    /// </summary>
    public static class SessionSettings
    {
        /// <summary>
        /// While on, content whose file cannot be reached may still be dragged (to fix it up).
        /// </summary>
        public static bool EditModeEnabled { get; set; }
    }
}
