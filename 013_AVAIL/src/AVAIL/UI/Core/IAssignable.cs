/*
 * Describes an object that can assign itself to a given object.
 */
namespace AVAIL.UI.Core
{
    public interface IAssignable
    {
        void AssignTo(object obj);
    }
}
