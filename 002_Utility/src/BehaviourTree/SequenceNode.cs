/*
 * Sequence that ticks its children in list order. It succeeds only when all of them succeed and
 * stops at the first Failure, Running or Error.
 */
namespace Utility.BehaviourTree
{

    public class SequenceNode : CompositeNode
    {
        /// <summary>
        /// Persists across updates so a Running child is resumed rather than restarting from the
        /// first child; OnReset sets it back to 0.
        /// </summary>
        private int currIndex = 0;

        protected override string GetShowName() => "Seq";

        protected override Status OnUpdate()
        {
            while (currIndex < childNodes.Count)
            {
                switch (childNodes[currIndex].Update())
                {
                    case Status.Success:
                        currIndex++;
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
            currIndex = 0;
        }
    }
}
