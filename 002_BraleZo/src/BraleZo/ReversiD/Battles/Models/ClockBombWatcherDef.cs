/*
 * Defines the watcher def created for a clock bomb: a CLOCKBOMB clock def that wraps the bomb def
 * and returns fixed values for its identity, lifetime, invoke timing and condition strings instead
 * of reading them from the wrapped def. Those properties are JsonIgnore, so serialization keeps
 * only clock type, duration and origin, and they are recomputed after loading.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Battles.Models
{
    public class ClockBombWatcherDef : AbstractClockSkillDef
    {

        public ClockBombWatcherDef(ISkillDef def)
            : base(def)
        {
            ClockType = ClockType.CLOCKBOMB;
        }


        [JsonConstructor]
        public ClockBombWatcherDef(ClockType clockType, int duration, ISkillDef originDef)
            : base(clockType, duration, originDef)
        {
        }

        [JsonIgnore]
        public override string Id { get { return this.OriginDef.Id + "_bomb_watcher"; } }

        [JsonIgnore]
        public override string LifeTime_Begin { get { return "10B"; } }

        [JsonIgnore]
        public override string LifeTime_End { get { return "10B"; } }

        [JsonIgnore]
        public override List<string> InvokeTiming
        {
            get
            {
                // A fresh list is built on every read, so a caller that changes the list cannot
                // affect later reads.
                var ret = new List<string>();
                ret.Add("10B");
                return ret;
            }
        }

        /// <summary>
        /// These strings match the AlwaysSuccess and OpponentTurn class names in the condition set.
        /// </summary>
        [JsonIgnore]
        public override string Condition_Start { get { return "AlwaysSuccess"; } }

        [JsonIgnore]
        public override string Condition { get { return "OpponentTurn"; } }

        public override string ToString()
        {
            return String.Format("[ClockBombWatcherDef]\n{0}", base.ToString());
        }

        public override ISkillDef Clone()
        {
            // Cloning the origin keeps the copy from sharing it with this watcher; the constructor
            // sets the clock type back to CLOCKBOMB.
            var d = new ClockBombWatcherDef(OriginDef.Clone());
            d.Duration = this.Duration;
            return d;
        }
    }
}
