using System;

namespace Utility.DataSystem
{
    public interface ISettingObject
    {
        bool IsValid { get; }
        string SettingName { get; }
        Type SettingType { get; }
        /// <summary>
        /// newSetting asks for a new setting object.
        /// </summary>
        Setting GetSetting(bool newSetting = false);
    }

    /// <summary>
    /// Typed form of the setting accessor.
    /// </summary>
    public interface ISettingObject<TSetting> : ISettingObject where TSetting : Setting, new()
    {
        new TSetting GetSetting(bool newSetting = false);
    }
}
