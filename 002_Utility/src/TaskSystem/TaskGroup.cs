/*
 * Holds a set of tasks and updates each one on every tick of the group, removing any that are no
 * longer Alive. With IsLongLive true (the default) the group stays alive even when empty;
 * otherwise it ends on the first update that leaves it empty. Adding the same task twice throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility.DataStructure;

namespace Utility.TaskSystem
{
    public class TaskGroup : Task
    {
        #region Fields
        public bool IsLongLive { get; set; } = true;
        #endregion

        #region Properties
        public int Count
        {
            get => tasks.Count;
        }
        #endregion

        #region Fields
        /// <summary>
        /// Keys are the tasks and every value is stored as 0, so the dictionary is used as an
        /// ordered set.
        /// </summary>
        LinkedDictionary<Task, int> tasks = new LinkedDictionary<Task, int>();
        #endregion

        #region Override Methods
        protected override void OnUpdate()
        {
            foreach (var pair in tasks)
            {
                Task task = pair.Key;

                task.Update();

                if (!task.Alive)
                {
                    tasks.Remove(task);
                }
            }

            // This check runs after the pass, so a non-long-lived group whose last task finishes
            // this tick also ends this tick. Such a group that never had any tasks ends on its
            // first update.
            if (!IsLongLive && tasks.Count == 0)
            {
                Done();
            }
        }
        #endregion

        #region Methods
        public Task Add(Task task)
        {
            if (tasks.ContainsKey(task))
            {
                throw new Exception("Repeat task");
            }

            tasks.Add(task, 0);

            return task;
        }
        public Task Add(System.Collections.Generic.IEnumerator<Task> co_func)
        {
            var task = new CoroutineTask(co_func);
            return Add(task);
        }
        public bool Remove(Task task)
        {
            return tasks.Remove(task);
        }
        #endregion
    }
}
