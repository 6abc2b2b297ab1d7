/*
 * Stores three building sound entries (fire, core death, core hurt) in a settings asset and
 * exposes them through a runtime wrapper. The wrapper's properties read the asset on every access
 * rather than caching copies.
 */
using System;
using Utility.DataSystem;
using UnityEngine;

namespace DataSystem
{
    public class BuildingAudioSettingObject : SettingScriptableObject<BuildingAudioSetting>
    {
        public BuildingAudioSetting.AudioClipSetting clipSetting_fire;
        public BuildingAudioSetting.AudioClipSetting clipSetting_CoreDie;
        public BuildingAudioSetting.AudioClipSetting clipSetting_CoreHurt;

        /// <summary>
        /// Resets every entry to Default, so a newly created asset starts each entry with volume
        /// scale 1 and no clip.
        /// </summary>
        public override void OnCreate()
        {
            clipSetting_fire = BuildingAudioSetting.AudioClipSetting.Default;
            clipSetting_CoreDie = BuildingAudioSetting.AudioClipSetting.Default;
            clipSetting_CoreHurt = BuildingAudioSetting.AudioClipSetting.Default;
        }
    }

    public class BuildingAudioSetting : Setting<BuildingAudioSettingObject>
    {
        [Serializable]
        public struct AudioClipSetting
        {
            public AudioClip clip;
            public float volumeScale;

            /// <summary>
            /// Needed because a default-constructed struct would carry volumeScale 0; clip is left
            /// null.
            /// </summary>
            public static AudioClipSetting Default => new AudioClipSetting() { volumeScale = 1 };
        }
        public AudioClipSetting ClipSetting_Fire => SettingObject.clipSetting_fire;

        public AudioClipSetting ClipSetting_CoreDie => SettingObject.clipSetting_CoreDie;

        public AudioClipSetting ClipSetting_CoreHurt => SettingObject.clipSetting_CoreHurt;
    }
}
