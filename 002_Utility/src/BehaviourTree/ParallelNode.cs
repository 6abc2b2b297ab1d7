/*
 * Parallel composites tick every child that is still running on each update and keep each child's
 * latest status in statusDict. A subclass then turns that table into one result. Finished children
 * are not ticked again but keep their last entry, so the result check still counts them.
 */
using System.Collections.Generic;

namespace Utility.BehaviourTree
{
    public abstract class ParallelNode : CompositeNode
    {
        protected Dictionary<BTNode, Status> statusDict = new Dictionary<BTNode, Status>();

        protected abstract Status CheckChildNodeResults();

        protected override Status OnUpdate()
        {
            foreach (var childNode in childNodes)
            {
                if (childNode.IsRunning)
                {
                    statusDict[childNode] = childNode.Update();
                }
            }
            return CheckChildNodeResults();
        }

        protected override void OnReset()
        {
            base.OnReset();
            // Clearing the table on reset drops the statuses of the previous run, along with the
            // children's own reset.
            statusDict.Clear();
        }
    }

    public class ParalleSequenceNode : ParallelNode
    {
        protected override Status CheckChildNodeResults()
        {
            int successCount = 0;

            foreach (var childNode in childNodes)
            {
                // Children are scanned in list order, and the first Failure or Error met decides
                // the result. Example: with three children at Success, Running and Success the
                // result is Running; Success for all three gives Success.
                var status = statusDict[childNode];
                switch (status)
                {
                    case Status.Success:
                        successCount++;
                        break;
                    case Status.Failure:
                        return Status.Failure;
                    case Status.Error:
                        return Status.Error;
                }
            }

            if (successCount == childNodes.Count)
                return Status.Success;
            else
                return Status.Running;
        }
    }

    public class ParralleSelectorNode : ParallelNode
    {
        /// <summary>
        /// Mirror of the sequence rule: any Success wins, and Failure needs every child to have
        /// failed.
        /// </summary>
        protected override Status CheckChildNodeResults()
        {
            int failureCount = 0;

            foreach (var childNode in childNodes)
            {
                var status = statusDict[childNode];
                switch (status)
                {
                    case Status.Success:
                        return Status.Success;
                    case Status.Failure:
                        failureCount++;
                        break;
                    case Status.Error:
                        return Status.Error;
                }
            }

            if (failureCount == childNodes.Count)
                return Status.Failure;
            else
                return Status.Running;
        }
    }
}
