/*
 * Names the two axes a control can scroll along.
 */
namespace AVAIL.UI.Core.Controls
{
    public enum ScrollDirection
    {
        Vertical,
        Horizontal
    }
}
