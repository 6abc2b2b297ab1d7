/*
 * Marks an enum and carries an optional prefix string, which is null unless it is set as a named
 * argument.
 */
using System;

namespace Utility.DataSystem.Attributes
{
    /// <summary>
    /// 自動將事件加到 BaseEventReceiverGameObject 的擴充為中
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = false, Inherited = true)]
    public class EventEnumAttribute : Attribute
    {
        public string prefix = null;
    }
}
