/*
 * Self-typed pool item hooks, each handed the BasePool<T> that spawns, despawns, creates or
 * destroys the item.
 */
namespace Utility.PoolSystem
{
    public interface IPoolItem<T> where T : class, IPoolItem<T>
    {
        void OnSpawnItem(BasePool<T> pool);
        void OnDespawnItem(BasePool<T> pool);
        void OnCreateItem(BasePool<T> pool);
        void OnDestroyItem(BasePool<T> pool);
    }
}
