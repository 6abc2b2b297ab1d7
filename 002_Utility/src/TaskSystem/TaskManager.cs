/*
 * Drives one shared TaskGroup from a singleton component. A coroutine started in Start updates the
 * group once per frame, and the static Add, AddNew and Remove forward to it through Inst.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utility.Events;

namespace Utility.TaskSystem
{
    public class TaskManager : SingletonBehaviour<TaskManager>
    {
        TaskGroup group = new TaskGroup();

        public static Task Add(Task task)
        {
            return Inst.group.Add(task);
        }

        public static Task AddNew(System.Collections.Generic.IEnumerator<Task> co_func)
        {
            return Inst.group.Add(co_func);
        }

        public static bool Remove(Task task)
        {
            return Inst.group.Remove(task);
        }

        private void Start()
        {
            StartCoroutine(CO_Update());
        }

        private IEnumerator CO_Update()
        {
            while (true)
            {
                group.Update();
                // yield return null resumes on the next frame, so this loop ticks the group once
                // per frame.
                yield return null;
            }
        }
    }
}
