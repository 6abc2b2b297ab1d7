/*
 * Factory helpers that wrap common waits as Task subclasses: a coroutine task, a wait for a number
 * of updates, and waits that end when a predicate becomes true or becomes false. Each predicate is
 * evaluated on every update of its task, and the task ends on the same update in which the
 * condition is met.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility.DataStructure;

namespace Utility.TaskSystem
{
    /// <summary>
    /// Factory class for tasks. It is not a necessary module for TaskSystem, but it is really useful.
    /// </summary>
    public static class Tasks
    {
        public static Task New(System.Collections.Generic.IEnumerator<Task> co_func)
        {
            return new CoroutineTask(co_func);
        }

        public static Task Wait(int frames = 1)
        {
            return new WaitUpdatesTask(frames);
        }

        public static Task WaitUntil(Func<bool> predicate)
        {
            return new WaitUntilTask(predicate);
        }

        public static Task WaitWhile(Func<bool> predicate)
        {
            return new WaitWhileTask(predicate);
        }

        #region Internal Classes
        public class WaitUpdatesTask : Task
        {
            int count, n;
            public WaitUpdatesTask(int n)
            {
                this.n = n;
            }
            protected override void OnUpdate()
            {
                // Done comes on the update after n counting updates. For example, Wait(1) ends on
                // its second update, while Wait(0) or a negative n ends on its first.
                if (count < n)
                {
                    count++;
                }
                else
                {
                    Done();
                }
            }
        }

        public class WaitUntilTask : Task
        {
            Func<bool> predicate;

            public WaitUntilTask(Func<bool> predicate)
            {
                this.predicate = predicate;
            }

            protected override void OnUpdate()
            {
                // The predicate is checked before any waiting, so a condition that is already true
                // ends the task on its first update.
                if (predicate())
                {
                    Done();
                }
            }
        }

        public class WaitWhileTask : Task
        {
            Func<bool> predicate;

            public WaitWhileTask(Func<bool> predicate)
            {
                this.predicate = predicate;
            }

            protected override void OnUpdate()
            {
                if (!predicate())
                {
                    Done();
                }
            }
        }
        #endregion
	}
}
