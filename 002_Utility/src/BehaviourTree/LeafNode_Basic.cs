/*
 * Leaf nodes that do the tree's actual work: run a delegate, log a message, wait on DataBoard.Time
 * or test a condition. The check nodes share one path. CheckNode runs its own OnPreUpdate
 * validation and returns Error when that fails; otherwise it maps Check's bool to Success or
 * Failure. The checks that read the board look up one key and treat a missing entry as the type's
 * default.
 */
using UnityEngine;

namespace Utility.BehaviourTree
{
    /// <summary>
    /// Comparisons put the board value on the left, so Greater means board value &gt; configured
    /// value.
    /// </summary>
    public enum CheckType
    {
        Equal,
        Greater,
        GreaterEqual,
        Less,
        LessEqual,
    }

    [HideFromCreateMenu]
    public class ActNode : LeafNode
    {
        private System.Action<DataBoard> action;

        public ActNode(System.Action<DataBoard> action)
        {
            this.action = action;
        }

        /// <summary>
        /// Always returns Success once the action returns; it has no way to report Running or
        /// Failure.
        /// </summary>
        protected override Status OnUpdate()
        {
            action(this.DataBoard);
            return Status.Success;
        }
    }

    public abstract class CheckNode : LeafNode
    {
        protected override Status OnUpdate()
        {
            // Validation runs inside the update itself. A subclass that overrides OnPreUpdate
            // therefore turns invalid setup into Error instead of calling Check.
            if (OnPreUpdate())
            {
                if (!Check(DataBoard))
                    return Status.Failure;
                return Status.Success;
            }
            return Status.Error;
        }

        protected override bool OnPreUpdate() => true;
        protected abstract bool Check(DataBoard databoard);
    }

    public abstract class CheckDataboardNode : CheckNode
    {
        protected string key;

        public CheckDataboardNode(string key)
        {
            this.key = key;
        }

        protected override bool OnPreUpdate()
        {
            // The key is checked on every update rather than in the constructor, so a bad key only
            // shows up as Error when the node runs.
            if (string.IsNullOrEmpty(key))
            {
                Error("Key is null or empty");
                return false;
            }

            return true;
        }
    }

    [HideFromCreateMenu]
    public class CheckConditionNode : CheckNode
    {
        private System.Func<DataBoard, bool> condition;

        public CheckConditionNode(System.Func<DataBoard, bool> condition)
        {
            this.condition = condition;
        }

        protected override bool OnPreUpdate()
        {
            if (condition == null)
            {
                Error("Condition is null");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Evaluates the stored delegate against the node's own DataBoard.
        /// </summary>
        protected override bool Check(DataBoard databoard) => condition(this.DataBoard);
    }

    [HideFromCreateMenu]
    public class CheckNotNullNode<T> : CheckDataboardNode where T : class
    {
        public CheckNotNullNode(string key) : base(key) { }
        /// <summary>
        /// True only if the key is in the object dictionary and holds a non-null value. A missing
        /// key, or a key stored as int, float, bool or Vector3, gives Failure. A value that can't
        /// be cast to T throws.
        /// </summary>
        protected override bool Check(DataBoard databoard)
            => databoard.TryGet<T>(key, out var t) && (t != null);
    }

    [HideFromCreateMenu]
    public class CheckNotNullNode : CheckNotNullNode<object>
    {
        public CheckNotNullNode(string key) : base(key) { }
    }

    [HideFromCreateMenu]
    public class CheckIntNode : CheckDataboardNode
    {
        private int value = 0;
        private CheckType type = CheckType.Equal;

        public CheckIntNode(string key, int value, CheckType type) : base(key)
        {
            this.value = value;
            this.type = type;
        }

        protected override bool Check(DataBoard databoard)
        {
            // A missing key reads as 0. Example: with the key absent, value 0 and Equal succeeds,
            // while value 1 and Greater fails because 0 > 1 is false.
            var I = databoard.TryGet(key, out int i) ? i : 0;
            switch (type)
            {
                case CheckType.Equal: return I == value;
                case CheckType.Greater: return I > value;
                case CheckType.GreaterEqual: return I >= value;
                case CheckType.Less: return I < value;
                case CheckType.LessEqual: return I <= value;
                default: return false;
            }
        }
    }

    [HideFromCreateMenu]
    public class CheckFloatNode : CheckDataboardNode
    {
        private float value = 0;
        private CheckType type = CheckType.Equal;

        public CheckFloatNode(string key, float value, CheckType type) : base(key)
        {
            this.value = value;
            this.type = type;
        }

        protected override bool Check(DataBoard databoard)
        {
            var F = databoard.TryGet(key, out float f) ? f : 0f;
            switch (type)
            {
                // Equal compares exactly, with no tolerance, and a missing key reads as 0f.
                case CheckType.Equal: return F == value;
                case CheckType.Greater: return F > value;
                case CheckType.GreaterEqual: return F >= value;
                case CheckType.Less: return F < value;
                case CheckType.LessEqual: return F <= value;
                default: return false;
            }
        }
    }

    [HideFromCreateMenu]
    public class CheckBoolNode : CheckDataboardNode
    {
        private bool value = false;

        public CheckBoolNode(string key, bool value) : base(key)
        {
            this.value = value;
        }

        protected override bool Check(DataBoard databoard)
        {
            // A missing key reads as false, so CheckBoolNode(key, false) succeeds for a key that
            // was never set.
            var b = databoard.TryGet(key, out bool v) ? v : false;
            return b == value;
        }
    }

    [HideFromCreateMenu]
    public class PrintNode : LeafNode
    {
        private string str;
        private Status status;

        public PrintNode(string str, Status status)
        {
            this.str = str;
            this.status = status;
        }

        protected override Status OnUpdate()
        {
            // Logs through Unity's Debug.Log on each update and returns the status given to the
            // constructor every time.
            Debug.Log(str);
            return status;
        }
    }

    [HideFromCreateMenu]
    public class TaskNode : LeafNode
    {
        private System.Func<DataBoard, Status> func;

        public TaskNode(System.Func<DataBoard, Status> func)
        {
            this.func = func;
        }

        protected override Status OnUpdate()
        {
            // The delegate's status is returned unchanged, so the delegate can keep the node
            // Running across updates.
            return func(this.DataBoard);
        }
    }

    public class WaitNode : LeafNode
    {
        private float waitTime = 0f;
        private float targetTime = -1f;

        public WaitNode(float waitTime)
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
            // Time only advances through DataBoard.UpdateTime. Example: waitTime 1.5 started at
            // Time 2 succeeds on the first update where Time is at least 3.5.
            if (DataBoard.Time >= targetTime)
                return Status.Success;
            else
                return Status.Running;
        }

        protected override void OnReset()
        {
            base.OnReset();
            targetTime = -1f;
        }
    }
}
