/*
 * Computes a field's value from a formula over other fields' values. Init compiles the setting
 * object into mXparser arguments (one per known input field), condition expressions and one
 * formula per output field. GetData is the only reader: it loads the input values from the context
 * into the arguments, checks each condition, then evaluates the requested field's formula. The
 * arguments and parameter buffers are instance state reused by every query, so Init must run
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using org.mariuszgromada.math.mxparser;
using System;

namespace Utility.DataSystem {

	public class EffectorSetting : Setting<EffectorSettingObject> {

		public string Name { get; set; } = "Effector";
		protected override string FieldSourceName => this.Name;

		/// <summary>
		/// Maps each argument to the input field it reads and that field's parameters; argument
		/// values persist until GetData overwrites them.
		/// </summary>
		Dictionary<Argument, Info> argumentDict = new Dictionary<Argument, Info>();
		List<Expression> conditions = new List<Expression>();
		Dictionary<string, Expression> functions = new Dictionary<string, Expression>();

		protected override void Init () {
			base.Init();
			this.argumentDict.Clear();
			// Names run a, b, c, d, f, ... by position in the variables list, and the letter
			// advances even past skipped unknown fields, so the fifth variable is f. 'e' is
			// skipped because mXparser reads it as Euler's number.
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
							// Compiled against the arguments added so far, so the third variable's
							// parameters can use a and b but not c.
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
				if (!string.IsNullOrWhiteSpace(c)) {
					var condition = new Expression(c, args);
					this.conditions.Add(condition);
				}
			}
			this.functions.Clear();
			foreach (var fv in this.SettingObject.fieldValues) {
				if (!string.IsNullOrEmpty(fv.expression) && FieldCenter.ContainsField(fv.fieldName)) {
					var func = new org.mariuszgromada.math.mxparser.Expression(fv.expression, this.argumentDict.Keys.ToArray());
					// Dictionary.Add throws if two entries name the same field.
					this.functions.Add(fv.fieldName, func);
				}

			}
		}

		/// <summary>
		/// Gives isInterested false only for fields without a formula; a failed condition still
		/// counts as interested but returns default.
		/// </summary>
		protected override DataValue GetData (IDataFieldContext context, FieldQuery fieldQuery, out bool isInterested) {
			string fieldName = fieldQuery.Setting.Key;
			if (!this.functions.ContainsKey(fieldName)) {
				isInterested = false;
				return default;
			} else {
				var debugMessage = FieldCenter.GetDebugMsg(fieldQuery);
				isInterested = true;
				bool refreshValue = fieldQuery.RefreshValue;
				foreach (var pair in this.argumentDict) {
					object[] expressions = pair.Value.expressions;
					DataValue[] paramValues = pair.Value.paramValues;
					if (expressions != null && expressions.Length > 0) {
						for (int i = 0; i < expressions.Length; i++) {
							// Cleared first so an entry that is neither a formula nor a string is
							// passed as default.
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
					var value = context.GetValue(pair.Value.key, refreshValue, paramValues);
					if (value.IsNumber) {
						// Bools become 1 or 0 and enums their integer value; any other kind leaves
						// the argument at its previous value.
						pair.Key.setArgumentValue((double)value.AsNumber());
					} else if (value.IsBool) {
						pair.Key.setArgumentValue(Convert.ToDouble(value.AsBool()));
					} else if (value.IsEnum) {
						pair.Key.setArgumentValue(Convert.ToInt32(value.AsEnum()));
					}
					debugMessage?.EffectorVariable(pair.Value.key, value);
				}
				for (int i = 0; i < this.conditions.Count; i++) {
					// A condition holds when its result is above zero; the first that doesn't ends
					// the query.
					bool suc = this.conditions[i].calculate() > 0;
					debugMessage?.EffectorCondition(i, suc);
					if (!suc) {
						return default;
					}
				}
				double d = this.functions[fieldName].calculate();
				if (fieldQuery.Setting.IsNumber) {
					return new DataValue(d);
				} else if (fieldQuery.Setting.IsBool) {
					return new DataValue(d > 0);
				} else if (fieldQuery.Setting.IsEnum) {
					// The result is printed and parsed, so 2.0 becomes "2" and yields the enum
					// value 2.
					return new DataValue((Enum)Enum.Parse(fieldQuery.Setting.Type, d.ToString()));
				} else {
					throw new System.NotSupportedException();
				}
			}
		}

		/// <summary>
		/// An input field name, its parameters as compiled formulas or literal strings, and a value
		/// buffer refilled on each evaluation; both arrays stay null when there are no parameters.
		/// </summary>
		private class Info {
			public string key;
			public object[] expressions;
			public DataValue[] paramValues;
		}

	}
}
