/*
 * Defines the watcher skill that LifeTimeClockDef.CreateWatcher builds around a clock; its
 * ClockType is LIFETIME. When a Clock effect runs with that type, Clock.Invoke kills the watched
 * skill once the duration runs out. Its Id is derived from the wrapped definition, and its timing
 * and conditions are constants. These overrides are marked JsonIgnore, so on reload they come from
 * this code, not from the stored data. Only clockType, duration and originDef travel through the
 * JSON constructor.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// LifeTime偽装スキルの定義です。
    /// <para />
    /// 偽装スキル対象の適用ターン計測にのみ使います。
    /// </summary>
    public class LifeTimeWatcherDef : AbstractClockSkillDef
    {
        public LifeTimeWatcherDef(ISkillDef def)
            : base(def)
        {
            // LIFETIME sends Clock.Invoke into the branch that ends the watched skill when the
            // count reaches zero or goes below it.
            ClockType = ClockType.LIFETIME;
        }

        [JsonConstructor]
        public LifeTimeWatcherDef(
            ClockType clockType,
            int duration,
            ISkillDef originDef
            )
            : base(clockType, duration, originDef)
        {
        }

        [JsonIgnore]
        public override string Id
        {
            // The Id follows the wrapped definition. For example, an origin Id "abc" gives
            // "abc_lifetime_watcher".
            get { return OriginDef.Id + "_lifetime_watcher"; }
        }

        [JsonIgnore]
        public override string LifeTime_Begin
        {
            get { return  "10B"; }
        }

        [JsonIgnore]
        public override string LifeTime_End
        {
            get { return "10B"; }
        }

        [JsonIgnore]
        public override List<string> InvokeTiming
        {
            get
            {
                // A new list is built on every read, so a caller that changes the returned list
                // does not change the definition.
                var invokingTimings = new List<string>();
                invokingTimings.Add("10B");
                return invokingTimings;
            }
        }

        /// <summary>
        /// 発動条件（効果テキストの記述など）
        /// </summary>
        [JsonIgnore]
        public override string Condition_Start
        {
            get { return "AlwaysSuccess"; }
        }

        /// <summary>
        /// 発動条件（記述など）
        /// </summary>
        [JsonIgnore]
        public override string Condition
        {
            get { return "OpponentTurn"; }
        }

        public override string ToString()
        {
            return string.Format("[LifeTimeWatcher]\n{0}", base.ToString());
        }

        public override ISkillDef Clone()
        {
            // As in LifeTimeClockDef, the origin is cloned and Duration is copied explicitly.
            var result = new LifeTimeWatcherDef(OriginDef.Clone());
            result.Duration = Duration;
            return result;
        }
    }
}
