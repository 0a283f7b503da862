/*
 * A runtime skill built from a definition plus four parts: a start condition, an invoke condition,
 * an effect and a calc method. Metadata such as Id, Region and Type is read through SkillDef. The
 * skill's own state is the prevention state, IsStarted and IsDead, and Newtonsoft serializes it.
 * After deserialization, FixReference must rebind SkillDef to the definitions held by cards or
 * live skills. At runtime, CanStart checks Condition_Start, CanInvoke checks Condition, and the
 * Invoke overloads run the effect with Method and then report the skill to the trap/combo manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;

using Newtonsoft.Json;

namespace BraleZo.ReversiD.Skills
{
    /// <summary>
    /// 条件発動スキルの基底クラス
    /// </summary>
    public class Skill : ISkill
    {
        /// <summary>
        /// スキルテスト用コンストラクタ
        /// </summary>
        public Skill(ISkillDef def, ISkillCondition condition_start, ISkillCondition condition, ISkillEffect effect, ICalcMethod method)
        {
            // Every null part is replaced by a null object, so later calls such as
            // Condition.CanInvoke or Effect.Invoke need no null checks. Only the start condition's
            // default depends on whether def.IsTrap is set.
            SkillDef = def;

            // ifタイプのスキルはstartの発動条件がデフォで常にTrueにしておく
            if (def.IsTrap)
            {
                Condition_Start = condition_start ??
                                  new AlwaysSuccess();    // 値が渡されていないならAlwaysSuccessを渡す
            }
            else // thenタイプならstart条件でスキルが発動し、継続によって効果が発動できるかを入れるので、NullCondを渡す
            {
                Condition_Start = condition_start ?? new NullCondition();
            }

            Condition = condition ?? new NullCondition();

            Effect = effect ?? new NullSkillEffect();

            Method = method ?? new NullCalcMethod();
        }

        /// <summary>
        /// AIのスキル再帰用
        /// </summary>
        [JsonConstructor]
        internal Skill(ISkillDef skillDef, ISkillEffect effect, ISkillCondition condition_Start, ISkillCondition condition, ICalcMethod method, PriventState pState, bool isStarted, bool isDead)
        {
            // Unlike the public constructor, nulls are stored as they are here, and the effect
            // comes second in the parameter list.
            SkillDef = skillDef;
            Effect = effect;
            Condition_Start = condition_Start;
            Condition = condition;
            Method = method;

            PState = pState;
            IsStarted = isStarted;
            IsDead = isDead;
        }

        /// <summary>
        /// シリアライズ時と、古いシステムとの互換用
        /// </summary>
        public Skill()
        {
        }

        /// <summary>
        /// Privent is temporary and is cleared by UnPrivent. EternalPrivent survives UnPrivent.
        /// </summary>
        internal enum PriventState
        {
            UnPrivent,
            Privent,
            EternalPrivent,
        }

        /// <summary>
        /// Private, but JsonProperty keeps it in the serialized state so prevention round-trips.
        /// </summary>
        [JsonProperty]
        PriventState PState;

        // Property
        public ISkillDef SkillDef { get; private set; }
        /// <summary>
        /// これはスキルを発動する際のチェックです
        /// 実際の使用前の計算用は Condition_Start にお願いします
        /// </summary>
        public ISkillCondition Condition { get; protected set; }
        /// <summary>
        /// if 系を 発動(Looking) する際の各種チェック用はこれを確認して下さい
        /// then に渡すと常にTrue, then の使用前の計算などはここに入れないでください
        /// </summary>
        public ISkillCondition Condition_Start { get; set; }
        public ISkillEffect Effect { get; protected set; }
        public ICalcMethod Method { get; protected set; }
        /// <summary>
        /// Both the temporary and the eternal state count as prevented.
        /// </summary>
        public bool IsPrevented { get { return PState == PriventState.Privent || PState == PriventState.EternalPrivent; } }

        public bool IsStarted { get; set; }
        public bool IsDead { get; set; }

        /// <summary>
        /// These read-only views come from SkillDef and are not serialized. They become valid again
        /// once FixReference has restored SkillDef.
        /// </summary>
        [JsonIgnore]
        public int Level { get { return SkillDef.Level; } }
        [JsonIgnore]
        public Region Region { get { return SkillDef.Region; } }
        [JsonIgnore]
        public ILocation Location { get { return SkillDef.Location; } }
        [JsonIgnore]
        public bool HasLocation { get { return SkillDef.HasLocation; } }
        [JsonIgnore]
        public bool IsPrimary { get { return SkillDef.IsPrimary; } }
        [JsonIgnore]
        public virtual string Id { get { return SkillDef.Id; } }
        [JsonIgnore]
        public virtual string UqId { get { return SkillDef.UqId; } }
        [JsonIgnore]
        public virtual string Name { get { return SkillDef.Name; } }
        [JsonIgnore]
        public virtual string Description { get { return SkillDef.Description; } }
        [JsonIgnore]
        public virtual bool Comboable { get { return SkillDef.Comboable; } }
        [JsonIgnore]
        public virtual bool IsTrap { get { return SkillDef.IsTrap; } }
        [JsonIgnore]
        public virtual bool IsAura { get { return SkillDef.IsAura; } }
        [JsonIgnore]
        public virtual SkillType Type { get { return SkillDef.Type; } }
        [JsonIgnore]
        public virtual bool IsKeep { get { return SkillDef.Keep; } }
        [JsonIgnore]
        public virtual bool NeedIcon { get { return SkillDef.Icon; } }
        public virtual bool IsComposite { get { return SkillDef.IsComposite; } }
        public virtual bool IsSummonedSkill { get; set; }


        ///////////
        // static
        ///////////

        public static ICalcMethod GetSkillCalcMethod<T>(ISkill skill)
        {
            // A null skill or a null method gives null. A method that is already a T is returned
            // as it is. A CalcMethodGroup is asked for its member of type T. Any other method
            // gives null.
            if(skill == null)
                return null;

            ICalcMethod method = skill.Method;
            if (method == null)
                return null;

            // C#の式は左から優先して処理してくれる
            if (method is T)
                return method;

            CalcMethodGroup mgroup = method as CalcMethodGroup;

            return mgroup == null ? null : mgroup.GetMethodByType<T>();
        }

        /// <summary>
        /// Only Condition is searched, not Condition_Start. Inside an AndCondGroup or OrCondGroup,
        /// the first direct member of type T is returned. Groups nested deeper are not opened, so a
        /// T inside them is not found.
        /// </summary>
        public static ISkillCondition GetSkillCondition<T>(ISkill skill)
        {
            if (skill == null)
                return null;

            ISkillCondition cond = skill.Condition;
            if (cond == null)
                return null;

            if (cond is T)
                return cond;

            AndCondGroup acond = cond as AndCondGroup;
            OrCondGroup ocond = cond as OrCondGroup;
            return
                acond != null
                    ? acond.GetConds().FirstOrDefault(m => m is T)
                    : (ocond != null
                        ? ocond.GetConds().FirstOrDefault(m => m is T)
                        : null);
        }

        /// <summary>
        /// Debug用
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return String.Format(@"{0}<{1}> <{2}> {3}
        region: {4}
        type: {5}
        effect: {6}
        cond: {7}
        primary: {8}
        IsDead: {9}", Name, Id, IsPrimary ? "Primary" : "COMBO", UqId, Region, Type, Effect, Condition, IsPrimary ? "yes" : "no", IsDead);
        }

        public void Privent(bool eternal)
        {
            PState = eternal ? PriventState.EternalPrivent : PriventState.Privent;
        }

        /// <summary>
        /// An eternal prevention is left in place. Only a temporary one is cleared.
        /// </summary>
        public void UnPrivent()
        {
            if (PState == PriventState.EternalPrivent)
            {
                return;
            }
            PState = PriventState.UnPrivent;
        }

        /// <summary>
        /// if スキルの発動条件用 事後変更メソッド
        /// </summary>
        /// <param name="cond_start"></param>
		public void OverrideCondition_Start(ISkillCondition cond_start)
		{
			// The value is assigned directly, without the constructor's null-object defaults.
			Condition_Start = cond_start;
		}

        /// <summary>
        /// Built through the public constructor, so the condition, effect and method instances are
        /// shared with the original, and the result is always a plain Skill. Of the runtime state,
        /// PState, IsDead and IsStarted are copied.
        /// </summary>
        public ISkill Clone()
        {
            var result = new Skill(SkillDef, Condition_Start, Condition, Effect, Method);
            result.PState = PState;
            result.IsDead = IsDead;
            result.IsStarted = IsStarted;
            return result;
        }

        /// <summary>
        /// deserializeされたオブジェクトの参照関係は壊れているので
        /// カード情報から参照すべきスキルはDeserializeして上書きしてあげる
        /// </summary>
        public void FixReference(IEnumerable<ICard> allCards, IEnumerable<ISkill> allSKills)
        {
            // Without a definition, there is nothing to match against.
            if (SkillDef == null)
                return;

            // Finds the card whose primary or secondary definition, chosen by IsPrimary, has the
            // same UqId.
            ICard card = allCards.FirstOrDefault(c => (IsPrimary && c.Skill_Primary.UqId == SkillDef.UqId) || (!IsPrimary && c.Skill_Secondary.UqId == SkillDef.UqId));

            ISkillDef refDef = card == null ? null : (IsPrimary ? card.Skill_Primary : (!IsPrimary ? card.Skill_Secondary : SkillDef));
            // If no card owns the definition, the skill's definition is taken from a live skill
            // with the same UqId and slot. Clock or watcher wrappers are unwrapped to their
            // OriginDef so that the wrapping below starts from the base definition.
            if (refDef == null)
            {
				ISkill s = allSKills.FirstOrDefault(s0 => s0.UqId == UqId && s0.IsPrimary == IsPrimary);
				if (s == null)
				{
					UnityEngine.Debug.LogError(string.Format("被召喚キャラのスキルが見つからない: {0}<{1}>", Id, UqId));
					return;
				}

                var idef = s.SkillDef;
                LifeTimeClockDef clock = idef as LifeTimeClockDef;
                LifeTimeWatcherDef watcher = idef as LifeTimeWatcherDef;
                if (clock != null)
                    refDef = clock.OriginDef;
                else if (watcher != null)
                    refDef = watcher.OriginDef;
                else
                    refDef = idef;
            }


            // Rebuilds the same wrapper type the deserialized definition had around the resolved
            // one. A watcher is rebuilt by creating a fresh clock or bomb and calling
            // CreateWatcher on it.
            if (SkillDef is LifeTimeClockDef)
                refDef = new LifeTimeClockDef(refDef);
            else if (SkillDef is LifeTimeWatcherDef)
                refDef = new LifeTimeClockDef(refDef).CreateWatcher();
            else if (SkillDef is ClockBombDef)
                refDef = new ClockBombDef(refDef);
            else if (SkillDef is ClockBombWatcherDef)
                refDef = new ClockBombDef(refDef).CreateWatcher();

            SkillDef = refDef;
        }

        #region IEqualityComparer<ISkill>

        /// <summary>
        /// Starts at 17 and multiplies by (23 + h) for each part's hash h: the definition,
        /// condition, effect, method and runtime type name. IsDead, IsStarted and the prevention
        /// state are left out, so changing them does not move the hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * (23 + SkillDef.GetHashCode());
            hash = hash * (23 + Condition.GetHashCode());
            hash = hash * (23 + Effect.GetHashCode());
            hash = hash * (23 + Method.GetHashCode());
            hash = hash * (23 + this.GetType().FullName.GetHashCode());
            return hash;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var s2 = obj as ISkill;
            // Accepts any ISkill. The four parts are compared with Equals, and the runtime flags
            // must also match.
            return (s2 != null)
                   && s2.SkillDef.Equals(SkillDef)
                   && s2.Condition.Equals(Condition)
                   && s2.Effect.Equals(Effect)
                   && s2.Method.Equals(Method)
                   && s2.IsPrevented == IsPrevented
                   && s2.IsStarted == IsStarted
                   && s2.IsDead == IsDead;
        }

        #endregion

        public bool CanStart(ModelVisitor mVisitor, RoutingVisitor visitor)
        {
            // A dead skill can never start or invoke, whatever its conditions say.
            return !IsDead
                && Condition_Start.CanInvoke(this, mVisitor, visitor, false);
        }

        public bool CanInvoke(ModelVisitor mVisitor, RoutingVisitor visitor)
        {
            return !IsDead
                && Condition.CanInvoke(this, mVisitor, visitor, false);
        }

        /// <summary>
        /// effect部分のみ発動する (発動条件Activeチェックをスキップされる)
        /// </summary>
        /// <param name="skill"></param>
        /// <param name="turnModel"></param>
        /// <param name="context"></param>
        /// <param name="stateMachine"></param>
        public void Invoke(ISkill skill, ModelVisitor turnModel, SkillValueContext context, TurnStateMachine stateMachine)
        {
            // The effect runs first with this skill's Method, and only then is the skill passed in
            // reported to the trap/combo manager. The other overloads keep the same order.
            Effect.Invoke(skill, turnModel, context, stateMachine, Method);
            turnModel.TrapComboStatusManager.InvokeTrap(skill);
        }

        public void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine)
        {
            Effect.Invoke(skill, turnModel, stateMachine, Method);
            turnModel.TrapComboStatusManager.InvokeTrap(skill);
        }

        public void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, List<ISkill> allSkills)
        {
            Effect.Invoke(skill, turnModel, stateMachine, allSkills, Method);
            turnModel.TrapComboStatusManager.InvokeTrap(skill);
        }

        public void Invoke(ISkill skill, ISkill targetSkill, ModelVisitor turnModel, TurnStateMachine stateMachine)
        {
            Effect.Invoke(skill, targetSkill, turnModel, stateMachine, Method);
            turnModel.TrapComboStatusManager.InvokeTrap(skill);
        }
    }
}
