using System.Collections.Generic;
using System.Linq;
using DataSystem;
using Newtonsoft.Json;

namespace StatusSystem
{
    /// <summary>
    /// The statuses on one owner (the game, a turret or a monster). Adding a status that is
    /// already there merges into it when its setting allows, else adds another one.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class StatusStorage
    {
        [JsonProperty]
        private List<Status> statuses = new List<Status>();

        public StatusStorage(object owner)
        {
            Owner = owner;
        }

        public object Owner { get; set; }
        public IEnumerable<Status> Statuses => statuses;

        public void Add(StatusSetting setting, float duration, decimal value, object source = null)
        {
            var status = statuses.FirstOrDefault(s => s.Setting == setting);
            if (status != null && status.TryMerge(duration, value, source))
            {
                status.OnMerge();
                return;
            }
            status = new Status(setting, duration, value, Owner, source);
            statuses.Add(status);
            status.OnStart();
        }

        public void Remove(StatusSetting setting)
        {
            foreach (var status in statuses.Where(s => s.Setting == setting).ToList())
            {
                statuses.Remove(status);
                status.OnRemove();
            }
        }

        public bool Contains(StatusSetting setting) => statuses.Any(s => s.Setting == setting);
        public Status GetStatus(string settingName) => statuses.FirstOrDefault(s => s.Setting.SettingName == settingName);

        /// <summary>
        /// Advances every status by dt, then removes the ended ones.
        /// </summary>
        public void Update(float dt = 0f)
        {
            foreach (var status in statuses.ToList())
                status.Update(dt);
            foreach (var status in statuses.Where(s => s.IsEnd).ToList())
            {
                statuses.Remove(status);
                status.OnRemove();
            }
        }

        public void Clear()
        {
            statuses.Clear();
        }
    }
}
