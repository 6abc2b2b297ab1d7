/*
 * Bundles what one field lookup needs: the field setting, the asking context, optional parameter
 * values, and a target-entity count that defaults to 0.
 */
using System.Collections.Generic;

namespace Utility.DataSystem
{
	public struct FieldQuery
	{
		public FieldQuery(DataFieldSetting setting, IDataFieldContext sourceContext, IList<DataValue> parameters, int targetEntities = 0)
		{
			Setting = setting;
			SourceContext = sourceContext;
			Parameters = parameters;
			TargetEntities = targetEntities;

			// A struct constructor must assign every auto-property; RefreshValue starts false and
			// is the only property settable later.
			RefreshValue = false;
		}

		public FieldQuery(DataFieldSetting setting, IDataFieldContext sourceContext, int targetEntities = 0)
			: this(setting, sourceContext, null, targetEntities)
		{ }

		public DataFieldSetting Setting { get; }
		public IDataFieldContext SourceContext { get; }
		public int TargetEntities { get; }
		public IList<DataValue> Parameters { get; }
		public bool RefreshValue { get; set; }

		public bool HasParam => (Parameters?.Count ?? 0) > 0;
	}
}
