/*
 * Base for nodes with a single child. Add stores the child, and a second Add replaces ChildNode.
 * OnPreUpdate refuses to run without a child, and OnPostUpdate reports an error when the child is
 * in error. Reset and BuildString forward to the child one level deeper.
 */
using System.Text;

namespace Utility.BehaviourTree
{
    public abstract class DecoratorNode : BTNode
    {
        public BTNode ChildNode { get; protected set; } = null;

        public BTNode Add(BTNode child)
        {
            _AddChild(child);
            ChildNode = child;
            return this;
        }

        protected override bool OnPreUpdate()
        {
            if (ChildNode == null)
            {
                Error("DecoratorNode must have a child");
                return false;
            }

            return true;
        }

        protected override bool OnPostUpdate()
        {
            if (ChildNode.IsError)
            {
                Error("Child node error");
                return false;
            }

            if (!base.OnPostUpdate())
                return false;

            return true;
        }

        /// <summary>
        /// Uses ChildNode without a null check, so resetting before Add throws
        /// NullReferenceException.
        /// </summary>
        protected override void OnReset()
        {
            base.OnReset();
            ChildNode.Reset();
        }

        public override StringBuilder BuildString(StringBuilder stringbuilder = null, int depth = 0)
        {
            stringbuilder = base.BuildString(stringbuilder, depth);
            ChildNode.BuildString(stringbuilder, depth + 1);
            return stringbuilder;
        }
    }
}
