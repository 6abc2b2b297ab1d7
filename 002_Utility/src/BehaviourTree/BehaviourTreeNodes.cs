/*
 * Defines the node Status values and a static BTVisualizerClient.target root reference.
 */
namespace Utility.BehaviourTree
{
    public enum Status
    {
        Success,
        Failure,
        Running,
        Inactive,
        Error,
    }

    public static class BTVisualizerClient
    {
        public static BTRootNode target;
    }
}
