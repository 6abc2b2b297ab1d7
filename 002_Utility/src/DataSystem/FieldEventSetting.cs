/*
 * Describes a field event and raises it. InvokeEvent wraps the setting and source context in a
 * FieldEvent, with no parameters and zero target entities, and hands it to the context's OnEvent.
 * FieldEvent is a read-only struct carrying those values to listeners.
 */
using System.Collections.Generic;

namespace Utility.DataSystem {

	public class FieldEventSettingObject : SettingObject<FieldEventSetting> {

		public string key;
		public string showName;
		public int contextFlags;
		public int allowedContextFlags;
		public int debugMode;
		public bool isContextLocal;
	}

	public class FieldEventSetting : Setting<FieldEventSettingObject> {

		public string Key => this.SettingObject.key;
		public string ShowName => this.SettingObject.showName;
		public int ContextFlags => this.SettingObject.contextFlags;
		public int AllowedContextFlags => this.SettingObject.allowedContextFlags;
		public int DebugMode => this.SettingObject.debugMode;
		public bool IsContextLocal => this.SettingObject.isContextLocal;

		public void InvokeEvent (IDataFieldContext context) {
			var e = new FieldEvent(this, context);
			context.OnEvent(e);
		}

	}

	public struct FieldEvent {

		public FieldEvent (FieldEventSetting setting, IDataFieldContext sourceContext, IList<DataValue> parameters, int targetEntities = 0) {
			Setting = setting;
			SourceContext = sourceContext;
			Parameters = parameters;
			TargetEntities = targetEntities;
		}
		public FieldEvent (FieldEventSetting setting, IDataFieldContext sourceContext, int targetEntities = 0) : this(setting, sourceContext, null, targetEntities) { }

		public FieldEventSetting Setting { get; }
		public IDataFieldContext SourceContext { get; }
		public int TargetEntities { get; }
		public IList<DataValue> Parameters { get; }
		/// <summary>
		/// False for both null and empty lists, so events raised through InvokeEvent never carry
		/// parameters.
		/// </summary>
		public bool HasParam => (Parameters?.Count ?? 0) > 0;

	}
}
