/*
 * Describes a field action and starts action calls. FieldActionSettingObject holds the raw data,
 * and FieldActionSetting exposes it read-only. PerformAction wraps the setting, the source context
 * and the parameter values in a FieldAction and hands it to the context's OnAction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

namespace Utility.DataSystem {

	public struct FieldParamSetting {
		public string showName;
		public Type type;
		public FieldParamSetting (string showName, Type type) {
			this.showName = showName;
			this.type = type;
		}
	}

	public class FieldActionSettingObject : SettingObject<FieldActionSetting> {

		public string key;
		public string showName;
		public int contextFlags;
		public List<FieldParamSetting> paramSettings;
		public int debugMode;
		public bool isContextLocal;
	}

	public class FieldActionSetting : Setting<FieldActionSettingObject> {

		public string Key => this.SettingObject.key;
		public string ShowName => this.SettingObject.showName;
		public int ContextFlags => this.SettingObject.contextFlags;
		public ReadOnlyCollection<FieldParamSetting> ParamSettings { get; private set; }
		/// <summary>
		/// Reads ParamSettings, which stays null until Init has run.
		/// </summary>
		public int ParamCount => ParamSettings.Count;
		public int DebugMode => this.SettingObject.debugMode;
		public bool IsContextLocal => this.SettingObject.isContextLocal;


		protected override void Init () {
			// Wraps the list once at Init, so entries added to the settings object later are not
			// seen through ParamSettings.
			ParamSettings = this.SettingObject.paramSettings.ToReadOnly();
		}

		public void PerformAction (IDataFieldContext context, IList<DataValue> parameters) {
			var fieldAction = new FieldAction(this, context, parameters);
			context.OnAction(fieldAction);
		}

	}

	public struct FieldAction {

		/// <summary>
		/// targetEntities is 0 when not given.
		/// </summary>
		public FieldAction (FieldActionSetting setting, IDataFieldContext sourceContext, IList<DataValue> parameters, int targetEntities = 0) {
			Setting = setting;
			SourceContext = sourceContext;
			Parameters = parameters;
			TargetEntities = targetEntities;
		}
		public FieldAction (FieldActionSetting setting, IDataFieldContext sourceContext, int targetEntities = 0) : this(setting, sourceContext, null, targetEntities) { }

		public FieldActionSetting Setting { get; }
		public IDataFieldContext SourceContext { get; }
		public int TargetEntities { get; }
		public IList<DataValue> Parameters { get; }
		/// <summary>
		/// False for both null and empty parameter lists.
		/// </summary>
		public bool HasParam => (Parameters?.Count ?? 0) > 0;

	}

}
