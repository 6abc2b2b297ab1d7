/*
 * Base type for frame-driven tasks. Update counts a frame and calls the overridable OnUpdate only
 * while the task is both Alive and Active. Done ends the task and raises E_OnDone with a context
 * that records whether it was aborted.
 */
using UnityEngine;
using UnityEngine.Events;
using Utility.DataStructure;

namespace Utility.TaskSystem
{
	// There is no UnityVoidEvent :(
	public class TaskEvent : UnityEvent<TaskEventContext>
	{
	}

    public class Task
    {
		#region Fields
		public int Frames { get; protected set; }
		public bool Active { get; set; } = true;
		public bool Alive { get; protected set; } = true;

		private TaskEvent e_onDone;
		public TaskEvent E_OnDone
		{
			get
			{
				// The event is created on first access, so if no one ever reads E_OnDone, Done has
				// nothing to invoke.
				if (e_onDone == null)
				{
					e_onDone = new TaskEvent();
				}
				return e_onDone;
			}
		}
		#endregion

		#region Core/Update
		public bool Update()
		{
			if (Alive && Active)
			{
				Frames++;
				OnUpdate();
				return true;
			}
			return false;
		}
		protected virtual void OnUpdate()
		{
		}
		#endregion


		/// <summary>
		/// Change Alive attribute to false and invoke E_OnDone.
		/// </summary>
		/// <param name="isAbort">whether it is aborted</param>
		protected void Done(bool isAbort = false)
        {
            // Because of this guard, a second call to Done on an already finished task does
            // nothing and raises no event.
            if (Alive)
            {
                Alive = false;
                if (e_onDone != null)
                {
                    var ctx = new TaskEventContext();
                    ctx.task = this;
                    ctx.isAbort = isAbort;

                    e_onDone.Invoke(ctx);
                }
            }
        }
    }
}
