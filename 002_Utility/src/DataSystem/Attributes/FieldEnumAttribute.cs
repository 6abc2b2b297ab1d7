/*
 * Marks an enum and carries an optional prefix string, which is null unless it is assigned as a
 * named argument.
 */
using System;

namespace Utility.DataSystem.Attributes
{
    /// <summary>
    /// 加上此屬性的 enum 可以自動偵測型別內的欄位
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = false, Inherited = true)]
    public class FieldEnumAttribute : Attribute
    {
        public string prefix = null;
    }
}
