/*
 * Callbacks for an entity being inserted, updated or deleted, one method per operation.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public interface IEventListener<TEntity>
    {
        void OnInsert(TEntity obj);
        void OnUpdate(TEntity obj);
        void OnDelete(TEntity obj);
    }
}
