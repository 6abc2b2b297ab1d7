/*
 * Base for nodes that keep an ordered list of children. Add registers each child through _AddChild
 * and appends it in call order. OnPreUpdate refuses to run with no children, and OnPostUpdate
 * reports an error if any child is in error. Reset and BuildString recurse through the children in
 * list order.
 */
using System.Collections.Generic;
using System.Text;

namespace Utility.BehaviourTree
{
    public abstract class CompositeNode : BTNode
    {
        protected List<BTNode> childNodes = new List<BTNode>();

        public IEnumerable<BTNode> ChildNodes => childNodes;

        /// <summary>
        /// Returns this so calls can be chained; passing the same node twice lists it twice.
        /// </summary>
        public virtual BTNode Add(params BTNode[] nodes)
        {
            for (int i = 0; i < nodes.Length; i++)
            {
                _AddChild(nodes[i]);
            }
            childNodes.AddRange(nodes);
            return this;
        }

        protected override bool OnPreUpdate()
        {
            if (childNodes.Count == 0)
            {
                Error("CompositeNode must have at least one child");
                return false;
            }

            return true;
        }

        protected override bool OnPostUpdate()
        {
            // A single child in error is enough to report an error and return false, before the
            // base check runs.
            foreach (var childnode in childNodes)
            {
                if (childnode.IsError)
                {
                    Error("Child node error");
                    return false;
                }
            }

            if (!base.OnPostUpdate())
                return false;

            return true;
        }

        protected override void OnReset()
        {
            base.OnReset();
            foreach (var childNode in childNodes)
            {
                childNode.Reset();
            }
        }

        public override StringBuilder BuildString(StringBuilder stringbuilder = null, int depth = 0)
        {
            stringbuilder = base.BuildString(stringbuilder, depth);
            // Children are written one level deeper into the same builder, which gives an indented
            // subtree.
            int childDepth = depth + 1;
            foreach (var childNode in childNodes)
            {
                childNode.BuildString(stringbuilder, childDepth);
            }
            return stringbuilder;
        }
    }
}
