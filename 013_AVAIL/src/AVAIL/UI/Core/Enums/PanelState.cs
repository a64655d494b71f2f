/*
 * Names the two sides a panel can take: left or right.
 */
namespace AVAIL.UI.Core.Enums
{
    public enum PanelState
    {
        Left,
        Right
    }
}
