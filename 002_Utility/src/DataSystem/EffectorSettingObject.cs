/*
 * Holds the setup for an effector: field names used as variables, each with action parameters,
 * condition strings, and pairs of field name and expression. IsValid passes only when every
 * referenced field exists in FieldCenter and no condition or expression is blank. IsValid also
 * keeps variableParams the same length as variables.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Utility.DataSystem
{
    [Serializable]
    public class EffectorSettingObject : SettingObject<EffectorSetting>
    {
        /// <summary>
        /// One entry per variable, at the same index as its name in variables.
        /// </summary>
        [Serializable]
        public class VariableParams
        {
            public ActionParam[] parameters = new ActionParam[0];
        }
        [Serializable]
        public class FieldValue
        {
            public string fieldName;
            public string expression;
        }

        public List<string> variables = new List<string>();
        public List<VariableParams> variableParams = new List<VariableParams>();
        public List<string> conditions = new List<string>();
        public List<FieldValue> fieldValues = new List<FieldValue>();

        public override bool IsValid
        {
            get
            {
                // Reading IsValid rebuilds variableParams whenever the counts differ, dropping
                // every existing entry rather than only the extras.
                if (variableParams.Count != variables.Count)
                {
                    variableParams.Clear();
                    for (int i = 0; i < variables.Count; i++)
                    {
                        variableParams.Add(new VariableParams());
                    }
                }
                // Every variable must name a field registered in FieldCenter.
                foreach (var item in variables)
                {
                    if (!FieldCenter.ContainsField(item))
                    {
                        return false;
                    }
                }
                foreach (var item in conditions)
                {
                    if (string.IsNullOrWhiteSpace(item))
                    {
                        return false;
                    }
                }
                foreach (var item in fieldValues)
                {
                    // A field value needs both a known field and a non-blank expression.
                    if (!FieldCenter.ContainsField(item.fieldName))
                    {
                        return false;
                    }
                    if (string.IsNullOrWhiteSpace(item.expression))
                    {
                        return false;
                    }
                }
                // Empty lists pass, so a new object with nothing filled in is valid.
                return true;
            }
        }
    }
}
