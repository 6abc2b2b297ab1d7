/*
 * Runs a list of named actions when one event fires, provided conditions over field values hold.
 * Init compiles the input fields into mXparser arguments lettered as in the effector, plus
 * condition texts and per-action parameter formulas. OnEvent loads fresh field values into the
 * arguments and stops at the first false condition. It then evaluates each action's parameters and
 * performs the actions through the context in list order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using org.mariuszgromada.math.mxparser;
using System;

namespace Utility.DataSystem {

	public class EventActionSetting : Setting<EventActionSettingObject>, IFieldEventListener {

		public string Name { get; set; } = "EventAction";

		/// <summary>
		/// Shared by conditions and every parameter formula; values persist between events until
		/// overwritten.
		/// </summary>
		Dictionary<Argument, Info> argumentDict = new Dictionary<Argument, Info>();
		List<Expression> conditions = new List<Expression>();
		List<Info> actions = new List<Info>();

		protected override void Init () {
			base.Init();
			this.argumentDict.Clear();
			char ch = 'a';
			for (int i = 0; i < this.SettingObject.variables.Count; i++) {
				string key = this.SettingObject.variables[i];
				var param = this.SettingObject.variableParams?.TryGet(i)?.parameters;
				if (FieldCenter.ContainsField(key)) {
					var arg = new Argument(ch.ToString(), 0d);
					var info = new Info() { key = key };
					if (param != null && param.Length > 0) {
						info.expressions = new object[param.Length];
						info.paramValues = new DataValue[param.Length];
						for (int p = 0; p < param.Length; p++) {
							info.expressions[p] = param[p].isExpression ? new Expression(param[p].str, this.argumentDict.Keys.ToArray()) : (object)param[p].str;
						}
					}
					this.argumentDict.Add(arg, info);
				}
				++ch;
				if (ch == 'e') {
					++ch;
				}
			}
			var args = this.argumentDict.Keys.ToArray();
			this.conditions.Clear();
			foreach (string c in this.SettingObject.conditions) {
				// Only null or empty text is skipped here; whitespace-only text is still compiled.
				if (!string.IsNullOrEmpty(c)) {
					var cd = new Expression(c, args);
					this.conditions.Add(cd);
				}
			}
			this.actions.Clear();
			foreach (var ac in this.SettingObject.actions) {
				var info = new Info() { key = ac.actionName };
				var param = ac.parameters;
				if (param != null && param.Length > 0) {
					info.expressions = new object[param.Length];
					info.paramValues = new DataValue[param.Length];
					for (int p = 0; p < param.Length; p++) {
						// Action parameters are compiled after every argument exists, so they can
						// use any variable letter.
						info.expressions[p] = param[p].isExpression ? new Expression(param[p].str, this.argumentDict.Keys.ToArray()) : (object)param[p].str;
					}
				}
				this.actions.Add(info);
			}
		}

		void IFieldEventListener.OnEvent (IDataFieldContext context, FieldEvent e, out bool interested) {
			// Any other event is ignored and reported as not of interest.
			if (e.Setting.Key != this.SettingObject.eventName) {
				interested = false;
				return;
			}
			var debugMessage = FieldCenter.GetDebugMsg(e);
			interested = true;
			foreach (var pair in this.argumentDict) {
				object[] expressions = pair.Value.expressions;
				DataValue[] paramValues = pair.Value.paramValues;
				if (expressions != null && expressions.Length > 0) {
					for (int i = 0; i < expressions.Length; i++) {
						paramValues[i] = default;
						switch (expressions[i]) {
							case org.mariuszgromada.math.mxparser.Expression exp:
								paramValues[i] = new DataValue(exp.calculate());
								break;
							case string s:
								paramValues[i] = new DataValue(s);
								break;
						}
					}
				}
				// Always asks for a fresh value, whereas the effector's GetData follows the
				// query's refresh flag.
				var value = context.GetValue(pair.Value.key, true, paramValues);
				if (value.IsNumber) {
					pair.Key.setArgumentValue((double)value.AsNumber());
				} else if (value.IsBool) {
					pair.Key.setArgumentValue(Convert.ToDouble(value.AsBool()));
				} else if (value.IsEnum) {
					pair.Key.setArgumentValue(Convert.ToInt32(value.AsEnum()));
				}
				debugMessage?.EffectorVariable(pair.Value.key, value);
			}
			for (int i = 0; i < this.conditions.Count; i++) {
				bool suc = this.conditions[i].calculate() > 0;
				debugMessage?.EffectorCondition(i, suc);
				if (!suc) {
					// A failed condition skips every action, yet the listener still reports
					// interest.
					return;
				}
			}
			for (int i = 0; i < this.actions.Count; i++) {
				string name = this.actions[i].key;
				// The same buffer is refilled and passed on every firing; it is null when the
				// action has no parameters.
				DataValue[] param = this.actions[i].paramValues;
				var exprs = this.actions[i].expressions;
				if (exprs != null) {
					for (int j = 0; j < exprs.Length; j++) {
						param[j] = default;
						switch (exprs[j]) {
							case org.mariuszgromada.math.mxparser.Expression exp:
								param[j] = new DataValue(exp.calculate());
								break;
							case string s:
								param[j] = new DataValue(s);
								break;
						}
					}
				}
				// Receives null parameters when the action has none.
				context.PerformAction(name, param);
			}
		}

		private class Info {
			public string key;
			public object[] expressions;
			public DataValue[] paramValues;
		}

	}
}
