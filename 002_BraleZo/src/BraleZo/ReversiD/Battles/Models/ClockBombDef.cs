/*
 * Defines a clock skill def of the CONTENT clock type that wraps another skill def and can produce
 * a watcher def built around itself. The wrapping and parameterless constructors fix the clock
 * type, while the JSON constructor takes clock type, duration and origin from the data.
 */
using System;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Battles.Models
{
    public class ClockBombDef : AbstractClockSkillDef
    {

        public ClockBombDef(ISkillDef def)
            : base(def)
        {
            ClockType = ClockType.CONTENT;
        }


        public ClockBombDef()
        {
            ClockType = ClockType.CONTENT;
        }

        [JsonConstructor]
        public ClockBombDef(ClockType clockType, int duration, ISkillDef originDef)
            : base(clockType, duration, originDef)
        {
        }

        public override string ToString()
        {
            return String.Format("[ClockBombDef]\n{0}", base.ToString());
        }

        public ISkillDef CreateWatcher()
        {
            return new ClockBombWatcherDef(this);
        }

        public override ISkillDef Clone()
        {
            // The origin is cloned and Duration copied, while the clock type comes back as CONTENT
            // through this constructor.
            var d = new ClockBombDef(OriginDef.Clone());
            d.Duration = this.Duration;
            return d;
        }

    }
}
