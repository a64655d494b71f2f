/*
 * Maps an OperationType to the lowercase operation name used in patch documents.
 */
namespace AVAIL.Infrastructure.Models.Requests
{
    public static class JsonPatchExtensions
    {
        public static string ToOpString(this OperationType operationType)
        {
            // Lowercases the enum member name with the invariant culture, e.g. Remove becomes
            // "remove" whatever the current culture.
            return operationType.ToString().ToLowerInvariant();
        }
    }
}
