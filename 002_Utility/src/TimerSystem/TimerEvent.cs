/*
 * Events scheduled against a timer. TimerEvent holds its schedule, the time from which it may
 * fire, and an Alive flag. PeriodicEvent fires repeatedly, moving its trigger time one interval
 * forward after each invocation; TimedEvent fires once after a delay and then marks itself not
 * Alive.
 */
using System;
using Utility.Events;

namespace Utility.TimerSystem
{
    public abstract class TimerEvent : Event<TimerEvent>
	{
        #region Properties
        public TimerEventSchedule EventSchedule { get; protected set; }
        public ITimer Timer
        {
            get => EventSchedule.Timer;
        }
        public float TriggerTime { get; protected set; }
        public bool Alive { get; protected set; }   //cycled or not
		#endregion

		protected bool Init(TimerEventSchedule schedule)
        {
            // On an event that is already Alive, this returns false and changes nothing, so the
            // subclass Init also leaves its times unchanged.
            if (!Alive)
            {
                Alive = true;
                EventSchedule = schedule;
                return true;
            }
            else
            {
                return false;
            }
		}

		#region Core
		/// <summary>
		/// 是否可触发
		/// </summary>
		public bool CanInvoke()
        {
            return Timer.Time >= TriggerTime;
        }

		/// <summary>
		/// 执行事件，子类可override执行遍历事件
		/// </summary>
		public virtual void Invoke()
		{
			Invoke(this);
		}
		#endregion
	}

	/// <summary>
	/// 循环触发事件。在每次执行后调整下次执行时间
	/// </summary>
	public class PeriodicEvent : TimerEvent
	{
		#region Properties
		public float Interval { get; protected set; }
        public float Offset { get; protected set; }
		#endregion

		public void Init(TimerEventSchedule schedule, float interval, float offset)
        {
            if(Init(schedule))
            {
                if (!(interval > 0))   throw new ArgumentOutOfRangeException();

                Interval = interval;
                Offset = offset;

                // Aligns the first trigger to multiples of interval, shifted back by offset.
                // Example: timer at 7, interval 2, offset 0.5 gives (int)(7/2)=3, then
                // 3*2-0.5=5.5, so the first trigger is at 7.5.
                var time = (int)(Timer.Time / interval) * interval - offset;
                TriggerTime = time + interval;
            }
        }

        #region Core
        /// <summary>
        /// 执行事件，并调整下次触发时间+Interval
        /// </summary>
        override public void Invoke()
		{
            base.Invoke();
            // The next time advances from the scheduled time, not the current time. After a late
            // update, the event can still be due and fire again within the same UpdateEvents loop.
            TriggerTime += Interval;
		}
        #endregion
	}

	/// <summary>
	/// 一次性定时事件,执行完毕后会析构
	/// </summary>
	public class TimedEvent : TimerEvent
	{
		public TimedEvent()
        {
        }

		public void Init(TimerEventSchedule schedule, float delay)
        {
            if(Init(schedule))
            {
                TriggerTime = Timer.Time + delay;
            }
        }

        #region Core
        /// <summary>
        /// 执行事件，并将isAlive标志为false,触发时直接删除此事件
        /// </summary>
        override public void Invoke()
		{
			base.Invoke();
            Alive = false;
		}
        #endregion
	}
}
