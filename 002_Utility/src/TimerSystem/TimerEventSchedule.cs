/*
 * Owns a timer and a timeline of events sorted by trigger time. UpdateEvents pops the earliest
 * event while it is due, invokes it, then either reinserts it under its new trigger time or drops
 * it from the tracking sets. One-shot events come from the event pool and are returned to it.
 * Clear empties the timeline, returns one-shot events to the pool, and re-adds periodic events
 * after clearing and re-initializing them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility.DataStructure;

namespace Utility.TimerSystem
{
	/// <summary>
	/// 计时器事件列表
	/// 持有计时器Timer和事件列表TimeLine，更新事件，维护每个事件的触发
	/// </summary>
	public class TimerEventSchedule
	{
		#region Properties
		public ITimer Timer { get; }
		#endregion
		#region Fields
		/// <summary>
		/// Linked List which is ordered by the priority(key = trigger time)
		/// </summary>
		SortedLinkedList<float, TimerEvent> timeline = new SortedLinkedList<float, TimerEvent>();
		HashSet<TimedEvent> timedEvents = new HashSet<TimedEvent>();
		HashSet<PeriodicEvent> periodicEvents = new HashSet<PeriodicEvent>();
		#endregion

		#region Construction
		public TimerEventSchedule(ITimer timer)
		{
			Timer = timer;
		}
		#endregion

		#region Creation Methods
		/// <summary>
		/// 往循环任务表里面添加一个循环事件
		/// </summary>
		/// <param name="interval">循环间隔</param>
		public PeriodicEvent AddPeriodic(float interval, float offset)
		{
			var pEvent = new PeriodicEvent();

			pEvent.Init(this, interval, offset);

			periodicEvents.Add(pEvent);
			timeline.Add(pEvent.TriggerTime, pEvent);

			return pEvent;
		}

		/// <summary>
		/// 往任务表里面添加一个定时事件
		/// </summary>
		/// <param name="action">事件执行方法</param>
		public void Add(float delay, Action action)
		{
			var tEvent = Events.EventPool.Spawn<TimedEvent>();

			tEvent.Init(this, delay);

			timeline.Add(tEvent.TriggerTime, tEvent);
			timedEvents.Add(tEvent);
			tEvent.Add(action, true);
		}
		#endregion

		#region Core
		/// <summary>
		/// 更新事件，维护每个事件的触发
		/// </summary>
		public void UpdateEvents()
		{
			TimerEvent timerEvent;

			while (timeline.Count > 0 && timeline.Peek().Value.CanInvoke())
			{
				// Handlers run inside Invoke and may add events that sort ahead of this one;
				// popping afterwards could remove one of those instead. Popping first also lets
				// the event be reinserted under its changed trigger time.
				timerEvent = timeline.Pop().Value;  //!!!!! note, must pop before Invoke()!!!

				timerEvent.Invoke();

				if (timerEvent.Alive)
				{
					timeline.Add(timerEvent.TriggerTime, timerEvent);
				}
				else
				{
					if (timerEvent is TimedEvent)
					{
						timedEvents.Remove(timerEvent as TimedEvent);
						// Only TimedEvent instances go back to the pool, matching Add, which
						// spawns them from it; periodic events are created with new.
						Events.EventPool.Despawn(timerEvent);
					}
					else if (timerEvent is PeriodicEvent)
					{
						periodicEvents.Remove(timerEvent as PeriodicEvent);
					}
				}		
			}
		}

		/// <summary>
		/// 清除事件表中的所有事件
		/// </summary>
		public void Clear()
		{
			timeline.Clear();

			foreach(var timedEvent in timedEvents)
			{
				Events.EventPool.Despawn(timedEvent);
			}
			timedEvents.Clear();

			foreach(var periodicEvent in periodicEvents)
			{
				periodicEvent.Clear();
				periodicEvent.Init(this, periodicEvent.Interval, periodicEvent.Offset);
				timeline.Add(periodicEvent.TriggerTime, periodicEvent);
			}
		}
		#endregion
	}
}
