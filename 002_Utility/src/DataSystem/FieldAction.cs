/*
 * Keeps the set of receivers for field actions and delivers an action to each of them. Sets come
 * from a pool: New takes one, Dispose returns it, and the set is emptied on both ends.
 * PerformActionAndFilter also drops performers that report themselves invalid, while PerformAction
 * calls every performer and ignores that report.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility.PoolSystem;

namespace Utility.DataSystem {

	public struct FieldActionParam {
		public decimal value;
		public string str;
		public FieldActionParam (decimal value) {
			// Clearing first leaves the unused field zero or null, so a value parameter has a null
			// str.
			this = default;
			this.value = value;
		}
		public FieldActionParam (string str) {
			this = default;
			this.str = str;
		}
	}

	public class FieldActionPerformers : System.IDisposable, IPoolCallback {

		static SimplePool<FieldActionPerformers> Pool { get; } = new SimplePool<FieldActionPerformers>(() => new FieldActionPerformers());
		/// <summary>
		/// One removal buffer shared by every instance, cleared before and after each filtering
		/// pass.
		/// </summary>
		static HashSet<IFieldActionPerformer> RemoveSet { get; } = new HashSet<IFieldActionPerformer>();
		public static FieldActionPerformers New () => FieldActionPerformers.Pool.Spawn();

		readonly HashSet<IFieldActionPerformer> set = new HashSet<IFieldActionPerformer>();
		private FieldActionPerformers () { }
		public void Dispose () => Pool.Despawn(this);
		void IPoolCallback.OnSpawn () => this.set.Clear();
		void IPoolCallback.OnDespawn () => this.set.Clear();
		public bool IsEmpty => this.set.Count == 0;
		public void Add (IFieldActionPerformer performer) => this.set.Add(performer);
		public void Add (IEnumerable<IFieldActionPerformer> performers) => this.set.AddRange(performers);

		public void PerformActionAndFilter (IDataFieldContext context, FieldAction fieldAction) {
			var debugMessage = FieldCenter.GetDebugMsg(fieldAction);
			RemoveSet.Clear();
			foreach (var performer in this.set) {
				if (performer != null) {
					debugMessage?.StartPerformer(performer);
					performer.PerformAction(context, fieldAction, out bool valid);
					if (!valid) {
						// Collected rather than removed here, because changing a HashSet while
						// enumerating it throws.
						RemoveSet.Add(performer);
					}
					debugMessage?.EndPerformer(performer, !valid);
				}
			}
			// Adds null so null entries are removed along with the invalid performers.
			RemoveSet.Add(null);
			this.set.ExceptWith(RemoveSet);
			RemoveSet.Clear();
		}

		public void PerformAction(IDataFieldContext context, FieldAction fieldAction) {
			var debugMessage = FieldCenter.GetDebugMsg(fieldAction);
			foreach (var performer in this.set) {
				debugMessage?.StartPerformer(performer);
				performer.PerformAction(context, fieldAction, out _);
				debugMessage?.EndPerformer(performer, false);
			}
		}

	}

}
