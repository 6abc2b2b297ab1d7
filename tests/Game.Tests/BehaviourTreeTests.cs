/*
 * Checks the behaviour tree nodes: a selector over a sequence reports Running, Success or Failure
 * as DataBoard time advances and its keys change, and a composite with no children reports Error.
 */
using Utility.BehaviourTree;
using Xunit;

namespace Game.Tests
{
    public class BehaviourTreeTests
    {
        [Fact]
        public void SequenceAndSelectorEndInSuccessAndFailure()
        {
            var board = new DataBoard();
            var acts = 0;
            // The sequence runs an act that counts its calls, waits 1 s of board time, then
            // requires "ready" to be true.
            var sequence = new SequenceNode().Add(new ActNode(b => acts++), new WaitNode(1f), new CheckBoolNode("ready", true));
            // The selector tries the sequence first and falls back to checking that "fallback"
            // equals 0.
            var root = new BTRootNode(board).Add(new SelectorNode().Add(sequence, new CheckIntNode("fallback", 0, CheckType.Equal)));

            // The wait keeps the tree running; the act has run once and is not repeated.
            Assert.Equal(Status.Running, root.Update());
            board.UpdateTime(0.5f);
            Assert.Equal(Status.Running, root.Update());
            Assert.Equal(1, acts);
            board.UpdateTime(0.5f);
            // "ready" is missing: the sequence fails and the selector takes the fallback.
            Assert.Equal(Status.Success, root.Update());

            // With "fallback" at 2 the fallback check no longer succeeds, so the result depends on
            // the sequence alone.
            board.Set("fallback", 2);
            board.Set("ready", true);
            Assert.Equal(Status.Running, root.Update());
            // acts reaching 2 shows the sequence starts again from its act after the previous run
            // finished.
            Assert.Equal(2, acts);
            board.UpdateTime(1f);
            Assert.Equal(Status.Success, root.Update());

            board.Set("ready", false);
            root.Update();
            board.UpdateTime(1f);
            // The sequence fails on "ready" being false and "fallback" 2 fails the equality check,
            // so the selector fails.
            Assert.Equal(Status.Failure, root.Update());
        }

        [Fact]
        public void CompositeWithoutChildrenIsAnError()
        {
            var root = new BTRootNode().Add(new SequenceNode());
            Assert.Equal(Status.Error, root.Update());
        }
    }
}
