/*
 * Selector that ticks its children in list order. It returns on the first Success or Running and
 * fails only after every child has failed.
 */
namespace Utility.BehaviourTree
{
    public class SelectorNode : CompositeNode
    {
        /// <summary>
        /// Index of the child being tried. It survives between updates so a Running child resumes,
        /// and only OnReset rewinds it.
        /// </summary>
        private int currIndex = 0;

        protected override Status OnUpdate()
        {
            while (currIndex < childNodes.Count)
            {
                switch (childNodes[currIndex].Update())
                {
                    case Status.Success:
                        return Status.Success;
                    case Status.Failure:
                        currIndex++;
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
            currIndex = 0;
        }
    }
}
