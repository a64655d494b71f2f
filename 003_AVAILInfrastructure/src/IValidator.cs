/*
 * Reports through HasError whether the object currently holds an error.
 */
namespace AVAIL.Infrastructure
{
    public interface IValidator
    {
        bool HasError();
    }
}
