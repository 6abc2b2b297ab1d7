/*
 * Read-only view of a timer's current Time and DeltaTime values.
 */
namespace Utility.TimerSystem
{
    public interface ITimer
    {
        float DeltaTime { get; }
        float Time { get; }
    }
}
