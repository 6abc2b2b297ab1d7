using System;

namespace Utility.DataSystem
{
    public interface ISettingObject
    {
        bool IsValid { get; }
        string SettingName { get; }
        Type SettingType { get; }
        /// <summary>
        /// forceInit re-runs Init on the setting, which is created only once.
        /// </summary>
        Setting GetSetting(bool forceInit = false);
    }

    /// <summary>
    /// Typed form of the setting accessor.
    /// </summary>
    public interface ISettingObject<TSetting> : ISettingObject where TSetting : Setting, new()
    {
        new TSetting GetSetting(bool forceInit = false);
    }
}
