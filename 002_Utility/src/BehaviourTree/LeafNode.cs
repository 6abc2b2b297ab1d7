/*
 * Abstract base for childless nodes; it adds nothing to BTNode itself.
 */
namespace Utility.BehaviourTree
{
    public abstract class LeafNode : BTNode
    {

    }
}
