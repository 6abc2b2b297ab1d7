/*
 * Ready-made decorators that tick their single child and reshape its Status. They can force a
 * fixed result, pass the status through with a fresh DataBoard, invert it, gate it by a condition,
 * repeat up to a count, or end it at a deadline measured on DataBoard.Time.
 */
using UnityEngine;

namespace Utility.BehaviourTree
{
    public class AlwaysFailNode : DecoratorNode
    {
        /// <summary>
        /// The child is still ticked on each update, but its status, Running included, is ignored.
        /// </summary>
        protected override Status OnUpdate()
        {
            ChildNode.Update();
            return Status.Failure;
        }
    }

    public class AlwaysSucceedNode : DecoratorNode
    {
        protected override Status OnUpdate()
        {
            ChildNode.Update();
            return Status.Success;
        }
    }

    [HideFromCreateMenu]
    public class DataNode : DecoratorNode
    {
        /// <summary>
        /// Without an argument the node gets its own new board; the child's status is then passed
        /// through unchanged.
        /// </summary>
        public DataNode(DataBoard databoard = null)
        {
            DataBoard = databoard ?? new DataBoard();
        }

        protected override Status OnUpdate()
        {
            return ChildNode.Update();
        }
    }

    public class FailOnTimeLimitNode : DecoratorNode
    {
        private float waitTime = 0f;
        private float targetTime = -1f;

        public FailOnTimeLimitNode(float waitTime)
        {
            // A negative limit is clamped to 0, which makes the node fail on its first update
            // unless the child finishes on that update.
            this.waitTime = waitTime < 0f ? 0f : waitTime;
        }

        protected override bool OnStart()
        {
            // Example: started at Time 3 with waitTime 2, the deadline is 5; an update at Time 5
            // with the child still running returns Failure.
            targetTime = DataBoard.Time + waitTime;
            return true;
        }

        protected override Status OnUpdate()
        {
            var childStatus = ChildNode.Update();
            switch (childStatus)
            {
                case Status.Success:
                    return Status.Success;
                case Status.Failure:
                    return Status.Failure;
                case Status.Error:
                    return Status.Error;
            }

            // Only a Running or Inactive child status reaches this check, so a child that finishes
            // on the deadline update wins over the time limit.
            if (DataBoard.Time >= targetTime)
                return Status.Failure;

            return Status.Running;
        }

        protected override void OnReset()
        {
            base.OnReset();
            // Set back to -1 so no old deadline survives a reset; OnStart writes the next one.
            targetTime = -1f;
        }
    }

    [HideFromCreateMenu]
    public class IfNode : DecoratorNode
    {
        System.Func<DataBoard, bool> condition;

        public IfNode(System.Func<DataBoard, bool> condition)
        {
            this.condition = condition;
        }

        /// <summary>
        /// The condition is evaluated again on every update. When it is false the child is not
        /// ticked at all, even if it was running.
        /// </summary>
        protected override Status OnUpdate()
        {
            if (condition(this.DataBoard))
                return ChildNode.Update();
            else
                return Status.Failure;
        }
    }

    public class InverterNode : DecoratorNode
    {
        protected override Status OnUpdate()
        {
            switch (ChildNode.Update())
            {
                case Status.Failure:
                    return Status.Success;
                case Status.Success:
                    return Status.Failure;
                case Status.Running:
                    return Status.Running;
                // Inactive from the child becomes Error, the same as Error itself.
                default:
                    return Status.Error;
            }
        }
    }

    public class RepeaterNode : DecoratorNode
    {
        /// <summary>
        /// Number of completed child runs required; a negative count never ends, so the node stays
        /// Running.
        /// </summary>
        private int count = -1;
        private int num = 0;

        public RepeaterNode(int count)
        {
            this.count = count;
        }

        protected override Status OnUpdate()
        {
            switch (ChildNode.Update())
            {
                case Status.Success:
                case Status.Failure:
                    // Success and Failure both count as a completed run. Example: count 2 returns
                    // Running after the first completion and Success after the second; count 0
                    // returns Success on the first update, after one child tick.
                    num++;
                    break;
                case Status.Running:
                default:
                    break;
            }

            if (count >= 0 && num >= count)
                return Status.Success;
            else
                return Status.Running;
        }

        protected override void OnReset()
        {
            base.OnReset();
            num = 0;
        }
    }

    public class SuccessOnTimeLimitNode : DecoratorNode
    {
        private float waitTime = 0f;
        private float targetTime = -1f;

        public SuccessOnTimeLimitNode(float waitTime)
        {
            this.waitTime = waitTime < 0f ? 0f : waitTime;
        }

        protected override bool OnStart()
        {
            targetTime = DataBoard.Time + waitTime;
            return true;
        }

        protected override Status OnUpdate()
        {
            switch (ChildNode.Update())
            {
                case Status.Success:
                    return Status.Success;
                case Status.Failure:
                    return Status.Failure;
                case Status.Error:
                    return Status.Error;
            }

            // Works like the fail variant, except that reaching the deadline with the child
            // unfinished counts as Success.
            if (DataBoard.Time >= targetTime)
                return Status.Success;

            return Status.Running;
        }

        protected override void OnReset()
        {
            base.OnReset();
            targetTime = -1f;
        }
    }

    public class UntilFailNode : DecoratorNode
    {
        protected override Status OnUpdate()
        {
            switch (ChildNode.Update())
            {
                // Keeps reporting Running until the child fails, then reports Success; Inactive or
                // Error becomes Error.
                case Status.Failure:
                    return Status.Success;
                case Status.Success:
                case Status.Running:
                    return Status.Running;
                default:
                    return Status.Error;
            }
        }
    }

    public class UntilSuccessNode : DecoratorNode
    {
        protected override Status OnUpdate()
        {
            switch (ChildNode.Update())
            {
                // Mirror of UntilFailNode: only a child Success ends it, and it then returns
                // Success.
                case Status.Success:
                    return Status.Success;
                case Status.Failure:
                case Status.Running:
                    return Status.Running;
                default:
                    return Status.Error;
            }
        }
    }
}
