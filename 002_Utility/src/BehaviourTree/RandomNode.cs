/*
 * Selector and sequence nodes that try their children in a shuffled order instead of list order.
 * OnStart rebuilds the index list perm only when the child count has changed, then shuffles it
 * with the DataBoard as the random source. OnUpdate walks perm from permIndex, which persists
 * across updates so a Running child is resumed, and OnReset rewinds it.
 */
using System.Collections.Generic;

namespace Utility.BehaviourTree
{
    public class RandomSelectorNode : CompositeNode
    {
        private List<int> perm = new List<int>();
        private int permIndex = 0;

        protected override bool OnStart()
        {
            // Rebuilding as 0..n-1 only when the count differs keeps perm a permutation of valid
            // child indices after children are added.
            if (perm.Count != childNodes.Count)
            {
                perm.Clear();
                for (int i = 0; i < childNodes.Count; i++)
                {
                    perm.Add(i);
                }
            }

            Random.RandomExtension.Shuffle(DataBoard, perm);
            return true;
        }

        protected override Status OnUpdate()
        {
            while (permIndex < childNodes.Count)
            {
                int index = perm[permIndex];
                // Example: children A, B, C shuffled to perm [2, 0, 1]. C fails and permIndex
                // moves to 1, then A succeeds, so the selector returns Success without ticking B.
                switch (childNodes[index].Update())
                {
                    case Status.Success:
                        return Status.Success;
                    case Status.Failure:
                        permIndex++;
                        break;
                    case Status.Running:
                        return Status.Running;
                    case Status.Error:
                        return Status.Error;
                }
            }

            return Status.Failure;
        }

        protected override void OnReset()
        {
            base.OnReset();
            permIndex = 0;
        }
    }

    public class RandomSequenceNode : CompositeNode
    {
        private List<int> perm = new List<int>();
        private int permIndex = 0;

        protected override bool OnStart()
        {
            if (perm.Count != childNodes.Count)
            {
                perm.Clear();
                for (int i = 0; i < childNodes.Count; i++)
                {
                    perm.Add(i);
                }
            }

            Random.RandomExtension.Shuffle(DataBoard, perm);
            return true;
        }

        protected override Status OnUpdate()
        {
            while (permIndex < childNodes.Count)
            {
                int index = perm[permIndex];
                // The sequence advances only on Success and succeeds once every child in perm has
                // succeeded; any Failure, Running or Error returns at once.
                switch (childNodes[index].Update())
                {
                    case Status.Success:
                        permIndex++;
                        break;
                    case Status.Failure:
                        return Status.Failure;
                    case Status.Running:
                        return Status.Running;
                    case Status.Error:
                        return Status.Error;
                }
            }

            return Status.Success;
        }

        protected override void OnReset()
        {
            base.OnReset();
            permIndex = 0;
        }
    }
}
