/*
 * Links setting holders to the Setting objects they produce. A holder, which is either a
 * ScriptableObject asset or a plain serializable object, creates its Setting lazily through
 * Setting.Create. Create instantiates the holder's SettingType, stores the holder as SettingObject
 * and runs Init. Outside play mode, or when forceInit is true, every GetSetting call runs Init
 * again, so Init may run several times and must tolerate repeats. The generic subclasses fix
 * SettingType and give typed access in both directions, and Setting acts as a field source that by
 * default answers nothing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Utility.DataSystem
{
	/// <summary>
	/// The asset name serves as SettingName and as the key SettingCenter stores the setting under;
	/// only objects whose enabled is true are loaded there.
	/// </summary>
	public abstract class SettingScriptableObject : ScriptableObject, ISettingObject
    {
        [JsonIgnore]
        protected Setting _setting;
        [JsonIgnore]
        public abstract Type SettingType { get; }
        public Setting GetSetting(bool forceInit = false)
        {
            if (_setting == null)
            {
                _setting = Setting.Create(SettingType, this);
            }

            if (!Application.isPlaying || forceInit)
            {
                InitSetting();
            }

            return _setting;
        }

        [JsonIgnore]
        public virtual bool IsValid => true;

        [JsonIgnore]
        string ISettingObject.SettingName => this.name;

        public void InitSetting()
        {
            Setting.Init(_setting);
        }

        /// <summary>
        /// 自行實作 Setting 初始化函式
        /// </summary>
        public virtual void OnCreate()
        {
            
        }

        [JsonIgnore] public bool enabled = true;
	}

	[Serializable]
    public abstract class SettingObject : ISettingObject
    {
        [JsonIgnore]
        protected Setting _setting;
        [JsonIgnore]
        public abstract Type SettingType { get; }
        public Setting GetSetting(bool forceInit = false)
        {
            if (_setting == null)
            {
                _setting = Setting.Create(SettingType, this);
            }

            if (!Application.isPlaying || forceInit)
            {
                InitSetting();
            }

            return _setting;
        }

        [JsonIgnore]
        public virtual bool IsValid => true;

        /// <summary>
        /// Defaults to the holder's runtime type name, unlike the asset version, which uses the
        /// asset name.
        /// </summary>
        [JsonIgnore]
        public virtual string SettingName => this.GetType().Name;

        public void InitSetting()
        {
            Setting.Init(_setting);
        }
    }

    /// <summary>
    /// 繼承此類別的 setting 必定保有 JsonObject, 且可以被 json 序列化
    /// </summary>
    [JsonConverter(typeof(SettingConverter))]
    public abstract class Setting : IFieldSource
    {
        /// <summary>
        /// Needs a public parameterless constructor on the type. The holder is assigned before Init
        /// so that Init can read SettingObject.
        /// </summary>
        public static Setting Create(Type type, ISettingObject settingObject)
        {
            var ins = Activator.CreateInstance(type) as Setting;
            ins.SettingObject = settingObject;
            ins.Init();
            return ins;
        }

        public static void Init(Setting setting)
        {
            setting?.Init();
        }

        /// <summary>
        /// False when there is no holder, because a null-conditional result of null is not equal to
        /// true.
        /// </summary>
        public virtual bool IsValid => SettingObject?.IsValid == true;

        protected virtual void Init()
        { }

        /// <summary>
        /// Reads through the holder, so SettingObject must be set, as Create does.
        /// </summary>
        public string SettingName => this.SettingObject.SettingName;

        protected ISettingObject SettingObject { get; set; }

        string IFieldSource.Name => FieldSourceName;
        protected virtual string FieldSourceName => SettingName;

        DataValue IFieldSource.GetData(IDataFieldContext context, FieldQuery fieldQuery, out bool isInterested)
        {
            return GetData(context, fieldQuery, out isInterested);
        }

        /// <summary>
        /// The default answer is no data and no interest, so FieldSources.GetDataAndFilter removes
        /// a setting that does not override this.
        /// </summary>
        protected virtual DataValue GetData(IDataFieldContext context, FieldQuery fieldQuery, out bool isInterested)
        {
            isInterested = false;
            return default;
        }
    }

    public class SettingScriptableObject<TSetting> : SettingScriptableObject, ISettingObject<TSetting>
        where TSetting : Setting, new()
    {
        public override Type SettingType => typeof(TSetting);
        /// <summary>
        /// Hides the base method and casts its result; the base creates a TSetting because
        /// SettingType returns typeof(TSetting).
        /// </summary>
        public new TSetting GetSetting(bool forceInit = false)
        {
            return (TSetting)base.GetSetting(forceInit);
        }
    }

    public class SettingObject<TSetting> : SettingObject, ISettingObject<TSetting>
        where TSetting : Setting, new()
    {
        public override Type SettingType => typeof(TSetting);
        public new TSetting GetSetting(bool forceInit = false)
        {
            return (TSetting)base.GetSetting(forceInit);
        }
    }

    /// <summary>
    /// The typed SettingObject casts the stored holder, so TSettingObject must match the holder's
    /// actual type or the getter throws InvalidCastException.
    /// </summary>
    public class Setting<TSettingObject> : Setting
    {
        protected new TSettingObject SettingObject
        {
            get
            {
                return (TSettingObject)base.SettingObject;
            }
        }
    }

    public static class SettingObjectUtility
    {
        /// <param name="forceInit">
        /// if True, it will call ISettingObject.GetSetting to make sure it is init.<br />
        /// Strongly not recommend to set this true.
        /// </param>
        public static IEnumerable<TSetting> TakeSettings<TSetting>(this IEnumerable<ISettingObject<TSetting>> list, bool forceInit = false, bool keepNull = false)
            where TSetting : Setting, new()
        {
            // The query is deferred, so GetSetting runs for each element only when the result is
            // enumerated. With keepNull, a null holder yields a null setting.
            var enumerable = keepNull ? list : list.Where(obj => obj != null);
            return forceInit ? enumerable.Select(obj => obj?.GetSetting(true)) : enumerable.Select(obj => obj?.GetSetting());
        }
    }
}
