/*
 * Carries the Task an event concerns, plus an isAbort flag.
 */
namespace Utility.TaskSystem
{
    public struct TaskEventContext
    {
        public Task task;
        public bool isAbort;
    }
}
