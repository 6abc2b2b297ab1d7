/*
 * Serialized rule data: the event to listen for, input fields with their parameters, condition
 * texts and actions to perform. IsValid checks the event, field and action names against
 * FieldCenter and rejects blank parameter or condition texts.
 */
using System;
using System.Collections.Generic;
using org.mariuszgromada.math.mxparser;

namespace Utility.DataSystem {

	[Serializable]
	public class ActionParam {
		public string str = "";
		/// <summary>
		/// Defaults to a formula; false passes str through as a literal string.
		/// </summary>
		public bool isExpression = true;
	}

	[Serializable]
	public class EventActionSettingObject : SettingObject<EventActionSetting> {

		[Serializable]
		public class Action {
			public string actionName;
			public ActionParam[] parameters = new ActionParam[0];
		}

		[Serializable]
		public class VariableParams {
			public ActionParam[] parameters = new ActionParam[0];
		}

		public string eventName;
		public List<string> variables = new List<string>();
		/// <summary>
		/// Kept parallel to variables by index.
		/// </summary>
		public List<VariableParams> variableParams = new List<VariableParams>();
		public List<string> conditions = new List<string>();
		public List<Action> actions = new List<Action>();

		public override bool IsValid {
			get {
				// Whenever the counts differ, every existing parameter entry is dropped and
				// replaced with an empty one, so reading IsValid can change this object.
				if (this.variableParams.Count != this.variables.Count) {
					this.variableParams.Clear();
					for (int i = 0; i < this.variables.Count; i++) {
						this.variableParams.Add(new VariableParams());
					}
				}
				if (!FieldCenter.ContainsEvent(this.eventName)) {
					return false;
				}
				for (int i = 0; i < this.variables.Count; i++) {
					if (!FieldCenter.ContainsField(this.variables[i])) {
						return false;
					}
					foreach (var param in this.variableParams[i].parameters) {
						if (string.IsNullOrWhiteSpace(param.str)) {
							return false;
						}
					}
				}
				foreach (var c in this.conditions) {
					if (string.IsNullOrWhiteSpace(c)) {
						return false;
					}
				}
				foreach (var a in this.actions) {
					if (!FieldCenter.ContainsAction(a.actionName)) {
						return false;
					}
					foreach (var param in a.parameters) {
						if (string.IsNullOrWhiteSpace(param.str)) {
							return false;
						}
					}
				}
				return true;
			}
		}

	}
}
