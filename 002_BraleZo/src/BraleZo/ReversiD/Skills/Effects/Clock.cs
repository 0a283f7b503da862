/*
 * A skill effect that counts down the turns of a clock skill definition and acts when the count
 * runs out. Invoke needs the running skill's definition to be an IClockSkillDef, decrements it,
 * then branches on ClockType. LIFETIME ends both this clock and the watched skill from
 * stateMachine.AllSkills once the count is zero or below, and queues the watched skill for lazy
 * removal. CLOCKBOMB fires at exactly zero: it recreates the origin skill from a
 * ClockBombWatcherDef, schedules it in state "2L" and kills the clock. The Duration property reads
 * from Target, not from the running skill.
 */
using System;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using Newtonsoft.Json;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// 効果の適用ターンをカウントするスキルの効果クラスです。
    /// </summary>
    public class Clock : AbstractSkillEffect
    {
        /// <summary>
        /// walk around for JSON.NET.
        /// </summary>
        public Clock(string param = null)
            : base(param)
        {
        }

        /// <summary>
        /// generator for server.
        /// </summary>
        public Clock(ISkillDef targetSkill, ClockType clockType, string paramstr)
            : base(paramstr)
        {
            // The server constructor rejects a null target. The JSON constructor accepts whatever
            // was stored.
            if (targetSkill == null)
            {
                throw new ArgumentException("there's not wrapping effect.");
            }

            Target = targetSkill;
            ClockType = clockType;
        }

        [JsonConstructor]
        public Clock(
            ClockType clockType,
            ISkillDef target,
            string param
            )
            : base(null)
        {
            ClockType = clockType;
            Target = target;
            Param = param;
        }

        /// <summary>
        /// スキルの種類を返します。
        /// </summary>
        [JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.CLOCK; }
        }

        /// <summary>
        /// 効果持続ターン数
        /// </summary>
        [JsonIgnore]
        public int Duration
        {
            get
            {
                // Reads from Target rather than from the definition that Invoke decrements.
                // Returns 0 when Target is null or is not an AbstractClockSkillDef.
                var def = Target as AbstractClockSkillDef;
                return def == null ? 0 : def.Duration;
            }
        }

        /// <summary>
        /// 何をチェックするか
        /// </summary>
        public ClockType ClockType { get; private set; }

        /// <summary>
        /// 監視対象となるスキル
        /// </summary>
        public ISkillDef Target { get; private set; }

        /// <summary>
        /// 経過ターンを数え、期限切れのスキルを処理します。
        /// </summary>
        public override void Invoke(
            ISkill skill,
            ModelVisitor turnModel,
            TurnStateMachine stateMachine,
            ICalcMethod method
            )
        {
            var clockDef = skill.SkillDef as IClockSkillDef;
            if (clockDef == null)
            {
                Debug.LogError("[Skill] IClockSkillDefでない");
                return;
            }
            // The decrement comes before every check below, so each branch tests the count after
            // this invocation's decrement, even when the type then turns out to be invalid.
            clockDef.DecrementDuration(); // カウンタデクリメント

            switch (ClockType)
            {
                // This branch fires at zero or below, so a count that has already passed zero
                // still ends the watched skill.
                case ClockType.LIFETIME:
                    {
                        // ターン0まで
                        if (clockDef.Duration > 0)
                        {
                            // まだターン経過していないので何もしない
                            break;
                        }

                        // 期限切れなので、監視対象を探して自殺させる
                        var target = stateMachine.AllSkills.FirstOrDefault(s => s.UqId == Target.UqId && s.IsPrimary == Target.IsPrimary);

                        // The watched skill is the first one that matches both UqId and IsPrimary.
                        // If none matches, every skill's Id, UqId and IsDead are logged, and
                        // neither skill is marked dead, so the clock keeps running.
                        if (target == null)
                        {
                            var logs = string.Empty;
                            stateMachine.AllSkills.Select(s => string.Format("{0} {1} {2}", s.Id, s.UqId, s.IsDead)).ToList().ForEach(s => { logs += s + "\n"; });
                            Debug.LogError(string.Format("{0}\nの監視スキルが見つからない\n{1}", skill, logs));
                            break;
                        }
                        // The clock dies together with its target, so it stops counting after it
                        // has fired once.
                        skill.IsDead = target.IsDead = true;

                        // 終了時に置き換えられている可能性が在るので、最新の自身を殺す
                        turnModel.RegisterAsLazyRemoving(target);

                        break;
                    }
                // This branch fires only at exactly zero, unlike LIFETIME. A count that is already
                // below zero never triggers the bomb.
                case ClockType.CLOCKBOMB:
                    {
                        // 自爆時間到着
                        if (clockDef.Duration != 0)
                        {
                            break;
                        }

                        // 本人を召喚
                        var watcherDef = (ClockBombWatcherDef)clockDef;
                        // The cast above throws InvalidCastException if a CLOCKBOMB clock's
                        // definition is not a ClockBombWatcherDef. A fresh skill is then created
                        // from that watcher's origin definition.
                        var originDef = watcherDef.OriginDef;
                        var origin = SkillFactory.Create(originDef);

                        // 次ターンにスキル発動（ターン終了時自爆のため）
                        stateMachine.GetState("2L").InvokingSkills.Add(origin);

                        // Only the clock is marked dead here. The recreated origin is left to run
                        // from state "2L".
                        skill.IsDead = true;

                        break;
                    }
                default:
                    // Any other type only logs an error, and the duration has already been
                    // decremented.
                    Debug.LogError(string.Format("invalid ClockType : {0}", ClockType));
                    break;
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var o = obj as Clock;
            // Beyond the base comparison, only the effect type is compared, so ClockType and
            // Target do not affect equality.
            return o != null && o.Type == Type;
        }
    }
}
