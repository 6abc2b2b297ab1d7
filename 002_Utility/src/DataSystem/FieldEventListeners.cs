/*
 * Pooled set of event listeners that passes one event to each of them. New takes a set from the
 * pool, Dispose returns it, and the set is emptied on both ends. OnEventAndFilter removes
 * listeners that report no interest, along with null entries; OnEvent keeps every listener.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility.PoolSystem;

namespace Utility.DataSystem {

	public class FieldEventListeners : System.IDisposable, IPoolCallback {

		static SimplePool<FieldEventListeners> Pool { get; } = new SimplePool<FieldEventListeners>(() => new FieldEventListeners());
		/// <summary>
		/// Shared by all instances; it gathers listeners to drop after the loop, since a HashSet
		/// cannot change while it is enumerated.
		/// </summary>
		static HashSet<IFieldEventListener> RemoveSet { get; } = new HashSet<IFieldEventListener>();
		public static FieldEventListeners New () => FieldEventListeners.Pool.Spawn();

		readonly HashSet<IFieldEventListener> set = new HashSet<IFieldEventListener>();
		private FieldEventListeners () { }
		public void Dispose () => Pool.Despawn(this);
		void IPoolCallback.OnSpawn () => this.set.Clear();
		void IPoolCallback.OnDespawn () => this.set.Clear();
		public bool IsEmpty => this.set.Count == 0;
		public void Add (IFieldEventListener listener) => this.set.Add(listener);
		public void Add (IEnumerable<IFieldEventListener> listeners) => this.set.AddRange(listeners);

		public void OnEventAndFilter (IDataFieldContext context, FieldEvent e) {
			var debugMessage = FieldCenter.GetDebugMsg(e);
			RemoveSet.Clear();
			foreach (var listener in this.set) {
				if (listener != null) {
					debugMessage?.StartListener(listener);
					listener.OnEvent(context, e, out bool valid);
					// A listener answering false, such as an event-action rule bound to another
					// event, is dropped from this set.
					if (!valid) {
						RemoveSet.Add(listener);
					}
					debugMessage?.EndListener(listener, !valid);
				}
			}
			RemoveSet.Add(null);
			this.set.ExceptWith(RemoveSet);
			RemoveSet.Clear();
		}

		public void OnEvent (IDataFieldContext context, FieldEvent e) {
			var debugMessage = FieldCenter.GetDebugMsg(e);
			foreach (var listener in this.set) {
				if (listener != null) {
					debugMessage?.StartListener(listener);
					listener.OnEvent(context, e, out _);
					debugMessage?.EndListener(listener, false);
				}
			}
		}
	}
}
