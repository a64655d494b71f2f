namespace Avail.UI.Models
{
    /// <summary>
    /// What the channel audit does with the content it found broken.
    /// </summary>
    public enum ChannelAction
    {
        Tag,
        Move
    }
}
