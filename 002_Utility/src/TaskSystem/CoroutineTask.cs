/*
 * Runs an enumerator of Tasks as one task. On each tick of this task, the current yielded task is
 * updated until it is no longer Alive, and then the enumerator advances. When MoveNext returns
 * false, this task calls Done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility.DataStructure;

namespace Utility.TaskSystem
{
    public class CoroutineTask : Task
    {
        #region Internal Fields
        System.Collections.Generic.IEnumerator<Task> co_func;
        Task curr;
        #endregion

        #region Construction
        public CoroutineTask(System.Collections.Generic.IEnumerator<Task> co_func)
        {
            if (co_func == null)
            {
                throw new ArgumentNullException();
            }

            this.co_func = co_func;
        }
        #endregion

        #region Internal Methods
        // update the subtask first
        bool UpdateTask()
        {
            if (curr != null)
            {
                if (curr.Alive)
                {
                    curr.Update();
                    return true;
                }
                curr = null;
            }
            return false;
        }
        #endregion

        #region Override Methods
        protected override void OnUpdate()
        {
            if (curr == null)
            {
                if (co_func.MoveNext())
                {
                    curr = co_func.Current;
                    // A yielded null acts as a one-tick pause: nothing runs this tick, and the
                    // enumerator advances on the next one.
                    if (curr == null)
                    {
                        return;
                    }
                }
                else
                {
                    Done();
                    return;
                }
            }

            curr.Update();
            // When the subtask finishes, Update re-enters OnUpdate at once so the next yielded
            // task starts in the same tick. That extra call also adds to Frames, and subtasks that
            // each finish on their first update recurse one level per subtask.
            if (!curr.Alive)
            {
                curr = null;
                Update();
            }
        }
        #endregion
    }
}
