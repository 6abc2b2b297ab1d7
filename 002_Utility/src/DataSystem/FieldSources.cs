/*
 * Pools sets of field sources and merges their answers to one field query. Instances come from New
 * and go back through Dispose, and the pool callbacks empty the set on both spawn and despawn, so
 * a fresh instance never carries old sources. Both lookup methods start from default and fold each
 * non-null source's data into the result through the queried setting's CombineValue, in the set's
 * enumeration order.
 */
using System.Collections.Generic;
using Utility.PoolSystem;

namespace Utility.DataSystem
{
	/// <summary>
	/// 集合容器，會自動過濾無意義的物件
	/// </summary>
	public class FieldSources : System.IDisposable, IPoolCallback
    {
        private static SimplePool<FieldSources> Pool { get; } = new SimplePool<FieldSources>(() => new FieldSources());

        /// <summary>
        /// One removal buffer is shared by every instance; it is cleared before and after each
        /// filtering pass.
        /// </summary>
        private static HashSet<IFieldSource> RemoveSet { get; } = new HashSet<IFieldSource>();

        //- public ------------------------------------------------------------

        public static FieldSources New() => Pool.Spawn();
        public void Dispose() => Pool.Despawn(this);

        void IPoolCallback.OnSpawn()
        {
            set.Clear();
        }

        void IPoolCallback.OnDespawn()
        {
            set.Clear();
        }

        // 怕同時拿會互相影響，所以還是分兩個 instance 吧
        private HashSet<IFieldSource> set = new HashSet<IFieldSource>();

        //-- Constructor -------------------------------------------------------

        private FieldSources()
        { }

        //-- Property ----------------------------------------------------------

        public bool IsEmpty => set.Count == 0;

        //-- Method ------------------------------------------------------------

        public void Add(IFieldSource source) => set.Add(source);
		public void Add(IEnumerable<IFieldSource> sources) => set.AddRange(sources);
		/// <summary>
		/// Works like GetData, but also drops sources that report no interest, plus any null entry,
		/// after the loop, because a HashSet cannot be changed while it is being enumerated.
		/// </summary>
		public DataValue GetDataAndFilter(IDataFieldContext context, FieldQuery fieldQuery)
		{
			FieldCenter.DebugMessage debugMsg = FieldCenter.GetDebugMsg(fieldQuery);

            // 這邊分開是為了避免不必要的 for 迴圈

            RemoveSet.Clear();

			bool isInterested;
			DataValue result = default;
			foreach (var source in set)
			{
				if (source != null)
				{
					debugMsg?.StartSource(source);
					var data = source.GetData(context, fieldQuery, out isInterested);
					result = fieldQuery.Setting.CombineValue(result, data);
					if (!isInterested)
					{
						RemoveSet.Add(source);
					}
					debugMsg?.EndSource(source, data, !isInterested);
				}
			}

            // Adding null to the removal set makes ExceptWith purge null entries as well.
            RemoveSet.Add(null);
            set.ExceptWith(RemoveSet);
            RemoveSet.Clear();

			return result;
		}

		public DataValue GetData(IDataFieldContext context, FieldQuery fieldQuery)
		{
			FieldCenter.DebugMessage debugMsg = FieldCenter.GetDebugMsg(fieldQuery);
			DataValue result = default;
			foreach (var source in set)
			{
				if (source != null)
				{
					debugMsg?.StartSource(source);
					var data = source.GetData(context, fieldQuery, out _);
					result = fieldQuery.Setting.CombineValue(result, data);
					debugMsg?.EndSource(source, data, false);
				}
			}

			return result;
		}
	}
}
