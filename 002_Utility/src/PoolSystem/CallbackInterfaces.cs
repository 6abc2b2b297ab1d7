/*
 * Spawn and despawn callbacks for pooled objects; the full variant adds create and destroy.
 */
namespace Utility.PoolSystem
{
    public interface IPoolCallback
    {
        void OnSpawn();
        void OnDespawn();
    }

    public interface IPoolCallbackFull : IPoolCallback
    {
        void OnCreate();
        void OnDestroy();
    }
}
