/*
 * Callbacks for a timed item's activate, play and stop steps.
 */
namespace Utility.PoolSystem
{
    public interface ITimedItemCallback
    {
        void OnActivate();
        void OnPlay();
        void OnStop();
    }
}
