/*
 * Kinds of stream definition change: creation, deletion or modification.
 */
namespace Avail.Stream.Infrastructure
{
    public enum StreamDefinitionChangeType
    {
        Create,
        Delete,
        Modify
    }
}
