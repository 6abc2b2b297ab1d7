using System;

namespace Utility.DataSystem.Attributes
{
	/// <summary>
	/// 繼 Field 之後的系統，要在特別製作之後存取 keybinding 的值，特別新增此 Attribute<br />
	/// 屬性的型別必須與 Type 相同，不然會產生 Exception
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class ParamAttribute : Attribute
    {
        public ParamAttribute(int index, string showname = null, Type type = null, object initValue = null)
        {
            Index = index;
            ShowName = showname;
            // An omitted type means float. initValue is stored unchecked against it.
            Type = type ?? typeof(float);
            InitValue = initValue;
        }

        /// <summary>
        /// 紀錄參數的順序
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// 紀錄參數的型別
        /// </summary>
        public Type Type { get; }

        public string ShowName { get; }

        /// <summary>
        /// 初始化的預設值
        /// </summary>
        public object InitValue { get; }
    }
}
