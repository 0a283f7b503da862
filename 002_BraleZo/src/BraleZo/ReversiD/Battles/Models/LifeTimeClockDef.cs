/*
 * Defines a clock skill that wraps another skill definition; it is used only to count how many
 * turns apply. The wrapping constructor fixes the clock type to CONTENT, while the JSON
 * constructor restores the type, duration and origin exactly as they were stored. CreateWatcher
 * wraps this clock in a LifeTimeWatcherDef.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// LifeTime偽装スキルの定義です。
    /// <para />
    /// 適用ターン計測にのみ使います。
    /// </summary>
    public class LifeTimeClockDef : AbstractClockSkillDef
    {
        public LifeTimeClockDef(ISkillDef def)
            : base(def)
        {
            // Only this constructor forces CONTENT, so a deserialized clock keeps whatever
            // clockType was stored.
            ClockType = ClockType.CONTENT;
        }

        [JsonConstructor]
        public LifeTimeClockDef(
            ClockType clockType,
            int duration,
            ISkillDef originDef
            )
            : base(clockType, duration, originDef)
        {
        }

        public override string ToString()
        {
            return string.Format("[LifeTimeClockDef]\n{0}", base.ToString());
        }

        public ISkillDef CreateWatcher()
        {
            return new LifeTimeWatcherDef(this);
        }

        public override ISkillDef Clone()
        {
            // The origin definition is cloned through its own Clone. Duration is copied afterwards
            // because this constructor does not take it.
            var result = new LifeTimeClockDef(OriginDef.Clone());
            result.Duration = Duration;
            return result;
        }
    }
}
