/*
 * Describes an item whose selected state can be read and set.
 */
namespace AVAIL.UI.Core.Interfaces
{
    public interface ISelectable
    {
        bool IsSelected {get; set;}
    }
}
