/*
 * Supplies a Task that ends after a span of game time, measured by adding Time.deltaTime on each
 * update.
 */
using UnityEngine;

namespace Utility.TaskSystem
{
    public static class UnityTasks
    {
        public static Task WaitSeconds(float seconds)
        {
            return new WaitSecondsTask(seconds);
        }

        public class WaitSecondsTask : Task
        {
            float lifeTime, t;

            public WaitSecondsTask(float lifeTime)
            {
                this.lifeTime = lifeTime;
            }

            protected override void OnUpdate()
            {
                // Done fires on the update after t reaches lifeTime. Zero or negative seconds end
                // the task on its first update.
                if (t < lifeTime)
                {
                    t += Time.deltaTime;
                }
                else
                {
                    Done();
                }
            }
        }
    }
}
