using System;
using System.Text;
using UnityEngine;

namespace Utility.BehaviourTree
{
    /// <summary>
    /// Base of every node. A node starts on its first update, is ticked while it runs, and starts
    /// again (after a reset) when it is updated once it has finished.
    /// </summary>
    public abstract class BTNode
    {
        private DataBoard dataBoard;

        public BTNode Parent { get; private set; }
        public Status Status { get; private set; } = Status.Inactive;

        /// <summary>
        /// A node without a board of its own uses its parent's.
        /// </summary>
        public DataBoard DataBoard
        {
            get => dataBoard ?? Parent?.DataBoard;
            set => dataBoard = value;
        }

        public bool IsError => Status == Status.Error;
        /// <summary>
        /// True until the node has finished, so a node that has not started yet counts as running.
        /// </summary>
        public bool IsRunning => Status == Status.Running || Status == Status.Inactive;

        public Status Update()
        {
            if (!IsRunning)
                Reset();
            if (Status == Status.Inactive && !OnStart())
                return Status = Status.Failure;
            if (!OnPreUpdate())
                return Status = Status.Error;
            Status = OnUpdate();
            if (Status != Status.Error && !OnPostUpdate())
                Status = Status.Error;
            return Status;
        }

        public void Reset()
        {
            OnReset();
            Status = Status.Inactive;
        }

        protected virtual bool OnStart() => true;
        protected virtual bool OnPreUpdate() => true;
        protected abstract Status OnUpdate();
        protected virtual bool OnPostUpdate() => true;
        protected virtual void OnReset() { }

        protected virtual string GetShowName() => GetType().Name;

        protected void Error(string message)
        {
            Status = Status.Error;
            Debug.LogError($"[BT]{GetShowName()}: {message}");
        }

        protected void _AddChild(BTNode child)
        {
            child.Parent = this;
        }

        public virtual StringBuilder BuildString(StringBuilder stringbuilder = null, int depth = 0)
        {
            stringbuilder ??= new StringBuilder();
            return stringbuilder.Append(' ', depth * 2).Append(GetShowName()).Append(" (").Append(Status).AppendLine(")");
        }
    }

    /// <summary>
    /// Root of a tree: holds the tree's data board.
    /// </summary>
    public class BTRootNode : DataNode
    {
        public BTRootNode(DataBoard databoard = null) : base(databoard) { }
    }

    /// <summary>
    /// Marks node classes that are built in code and not offered when creating nodes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class HideFromCreateMenuAttribute : Attribute { }
}
