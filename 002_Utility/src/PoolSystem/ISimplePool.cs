/*
 * Minimal pool contract to spawn an object or despawn one, with a typed generic overload.
 */
namespace Utility.PoolSystem
{
    public interface ISimplePool
    {
        object Spawn();
        bool Despawn(object obj);
    }

    public interface ISimplePool<T> : ISimplePool where T : class
    {
        new T Spawn();
        bool Despawn(T obj);
    }
}
