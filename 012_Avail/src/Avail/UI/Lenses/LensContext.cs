namespace Avail.UI.Lenses
{
    /// <summary>
    /// What the lens page is shown for: Type "channel" uses the channel fields, "palette" the
    /// palette id. Sent to the page as JSON.
    /// </summary>
    public class LensContext
    {
        public string Type { get; set; }

        public string ChannelId { get; set; }

        public string ChannelName { get; set; }

        public string PaletteId { get; set; }

        public string UserId { get; set; }

        public string PlanId { get; set; }
    }
}
