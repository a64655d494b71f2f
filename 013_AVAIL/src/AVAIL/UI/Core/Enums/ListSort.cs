/*
 * Names three list choices: recent, pinned and all.
 */
namespace AVAIL.UI.Core.Enums
{
    public enum ListSort
    {
        Recent,
        Pinned,
        All,
    }
}
