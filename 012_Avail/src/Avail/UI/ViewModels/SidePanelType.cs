/*
 * Names four kinds of side panel; Static is zero and the default.
 */
namespace Avail.UI.ViewModels
{
    public enum SidePanelType
    {
        Static,
        Dynamic,
        Lens,
        Hidden
    }
}
