/*
 * Links extra presentation data to a tile group. The asset references a TileGroupSettingObject and
 * holds place and remove VFX prefabs, each with a duration that defaults to 5.
 * TileGroupAdditionalSetting exposes these read-only.
 */
using UnityEngine;
using Utility.DataSystem;

namespace DataSystem
{
    public class TileGroupAdditionalSettingObject : SettingScriptableObject<TileGroupAdditionalSetting>
    {
        public TileGroupSettingObject tileGroupSettingObject;
        public GameObject vfx_Place;
        public GameObject vfx_Remove;

        public float duration_vfx_Place = 5;
        public float duration_vfx_Remove = 5;
    }

    public class TileGroupAdditionalSetting : Setting<TileGroupAdditionalSettingObject>
    {
        public GameObject VFX_Place => this.SettingObject.vfx_Place;
        public float duration_vfx_Place => this.SettingObject.duration_vfx_Place;

        public GameObject VFX_Remove => this.SettingObject.vfx_Remove;
        public float duration_vfx_Remove => this.SettingObject.duration_vfx_Remove;

        /// <summary>
        /// Only direct field pass-throughs exist here, so there are no derived collections to
        /// build.
        /// </summary>
        protected override void Init()
        {
  
        }


    }

}
