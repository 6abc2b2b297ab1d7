/*
 * Gives an editability flag. EditableAttribute reports true and NotEditableAttribute overrides it
 * to false, so a lookup of EditableAttribute finds either one and reads Editable to decide.
 */
using System;

namespace Utility.DataSystem.Attributes
{
	/// <summary>
	/// 使用此 Attribute, 如果已經使用 Unity 的 Inspector 會被認為可以被編輯
	/// </summary>
	[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class EditableAttribute : Attribute
    {
        public virtual bool Editable => true;
    }

    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class NotEditableAttribute : EditableAttribute
    {
        public override bool Editable
        {
            get
            {
                return false;
            }
        }
    }
}
