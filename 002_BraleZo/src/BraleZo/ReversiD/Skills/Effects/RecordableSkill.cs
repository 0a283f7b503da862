/*
 * Replaces a skill's effect with a Recordable_ subclass that can write what the effect did to the
 * battle records while the turn model is recording. GetRecordableSkill rebuilds the skill around
 * the effect that GetRecordableSkillEffect returns. That method finds the subclass by name through
 * reflection and falls back to the original effect on any failure. Several Invoke overrides read a
 * ModelVisitor counter, call the base, and record the difference. Others read a value before or
 * after the base call. Some only pass through to the base.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Skills.Effects
{
    public static class RecordableSkill
    {
        /// <summary>
        /// The new Skill keeps the original def, start condition, condition and calc method, and
        /// only the effect is swapped. When no recordable effect can be made, the original effect
        /// goes into the new Skill.
        /// </summary>
        public static ISkill GetRecordableSkill(ISkill skill)
        {
            var effect = RecordableSkillEffect.GetRecordableSkillEffect(skill.Effect);
            var recordableSkill = new Skill(skill.SkillDef, skill.Condition_Start, skill.Condition, effect, skill.Method);
            return recordableSkill;
        }
    }

    public static class RecordableSkillEffect
    {
        public static ISkillEffect GetRecordableSkillEffect(ISkillEffect effect)
        {
            // Matches on the runtime type's simple name. For Heal this looks up
            // BraleZo.ReversiD.Skills.Effects.Recordable_Heal, so a new effect needs a Recordable_
            // class with that exact name in this namespace.
            var type = effect.GetType();
            var effectName = type.Name;
            try
            {
                var recordableEffectName = "Recordable_" + effectName;
                var fullname = "BraleZo.ReversiD.Skills.Effects" + "." + recordableEffectName;
                var recordableEffect = System.Type.GetType(fullname);
                ISkillEffect recordableEffectInstance = null;
                // Clock and CompositeEffect take structured arguments instead of a param string.
                // The Clock argument order matches the Recordable_Clock constructor that takes the
                // target skill def first. The composite's inner effects are handed over as they
                // are, not converted.
                if (effectName == "Clock")
                {
                    var cl = effect as Clock;
                    recordableEffectInstance = Activator.CreateInstance(recordableEffect, cl.Target, cl.ClockType, cl.Param) as ISkillEffect;
                }
                else if (effectName == "CompositeEffect")
                {
                    var cmp = effect as CompositeEffect;
                    recordableEffectInstance = Activator.CreateInstance(recordableEffect, cmp._def, cmp._effects) as ISkillEffect;
                }
                else
                {
                    // Every other effect is built through the recordable class's single-string
                    // constructor, using the original Param.
                    recordableEffectInstance = Activator.CreateInstance(recordableEffect, effect.Param) as ISkillEffect;
                }

                // A type that is not found makes CreateInstance throw. An instance that is not an
                // ISkillEffect becomes null here and is turned into an exception. Both cases end
                // in the catch, which returns the original effect.
                if (recordableEffectInstance == null)
                {
                    throw new Exception(string.Format("failed create RecordableSkillEffect with {0}", effectName));
                }
                return recordableEffectInstance;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(string.Format("failed create RecordableSkillEffect with {0}\n{1}", effectName, ex));
                return effect;
            }
        }
    }

    class Recordable_MockEffect : MockEffect
    {
        /// <summary>
        /// Ignores the param and calls the base parameterless constructor.
        /// </summary>
        public Recordable_MockEffect(string param = null) : base() { }
    }

    class Recordable_Buff : Buff
    {
        public Recordable_Buff(string param = null) : base(param) { }

        [Newtonsoft.Json.JsonConstructor]
        public Recordable_Buff(SkillRange range, Tribe tribe, float mlt_max_fx)
            : base(range, tribe, mlt_max_fx) { }

        /// <summary>
        /// Like Recordable_DeBuff, Recordable_Clock, Recordable_Penetrate, Recordable_Confusion,
        /// Recordable_Curse and Recordable_CompositeEffect, this Invoke only calls the base and
        /// records nothing, even while recording.
        /// </summary>
        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            base.Invoke(skill, turnModel, stateMachine, method);
        }
    }

    class Recordable_DeBuff : DeBuff
    {
        public Recordable_DeBuff(string param = null) : base(param) { }
        [Newtonsoft.Json.JsonConstructor]
        public Recordable_DeBuff(SkillRange range, Tribe tribe, FilterBySymbol filter)
            : base(range, tribe, filter) { }
        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            base.Invoke(skill, turnModel, stateMachine, method);
        }
    }

    class Recordable_Heal : Heal
    {
        public Recordable_Heal(string param = null) : base() { }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // When recording is off, only the base runs, so the effect behaves exactly as plain
            // Heal. The recording effects below use the same guard.
            if (!turnModel.IsRecording)
            {
                base.Invoke(skill, turnModel, stateMachine, method);
                return;
            }
            // IsUndeadTurn is read once, before the base call, so the before and after reads use
            // the same counter. That counter is HealToPoison_ToSelf when heals turn into poison
            // and Heal_ToSelf otherwise.
            bool isPoisonToHeal = turnModel.IsUndeadTurn;
            int healBefore = isPoisonToHeal ? turnModel.HealToPoison_ToSelf : turnModel.Heal_ToSelf;

            base.Invoke(skill, turnModel, stateMachine, method);

            if (skill.Region == turnModel.TurnRegion)
            {
                int healAfter = isPoisonToHeal ? turnModel.HealToPoison_ToSelf : turnModel.Heal_ToSelf;
                // Example: Heal_ToSelf at 20 before and 35 after records a heal of 15.
                int healValue = healAfter - healBefore;
                if (isPoisonToHeal)
                {
                    if (BattleRecords.Debugging)
                        UnityEngine.Debug.Log(">> healしたが毒に変換: " + healValue);
                    turnModel.BattleRecords.SetSkillHealToPoisonValue(skill, healValue);
                }
                else
                {
                    if (BattleRecords.Debugging)
                        UnityEngine.Debug.Log(">> healした: " + healValue);
                    turnModel.BattleRecords.SetSkillHealValue(skill, healValue);
                }
            }
            else
            {
                // On the other side's turn the value is read from EffectToValue under this skill's
                // key and only logged. Nothing is written to BattleRecords.
                int healValue = Mathf.RoundToInt(turnModel.EffectToValue[skill.UqId + skill.IsPrimary]);
                if (BattleRecords.Debugging)
                    if (isPoisonToHeal)
                        UnityEngine.Debug.Log(">> 相手ターンでオーラで回復したが毒に変換: " + healValue);
                    else
                        UnityEngine.Debug.Log(">> 相手ターンでオーラで回復した: " + healValue);
            }
        }
    }

    class Recordable_Drain : Drain
    {
        public Recordable_Drain(string param = null) : base() { }
        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            if (!turnModel.IsRecording)
            {
                base.Invoke(skill, turnModel, stateMachine, method);
                return;
            }

            int drainBefore = turnModel.DrainValue;

            base.Invoke(skill, turnModel, stateMachine, method);

            // The drained amount is how much DrainValue grew across the base call. It is passed as
            // both values to SetSkillDrainDamage.
            int drainValue = turnModel.DrainValue - drainBefore;

            if (BattleRecords.Debugging)
                UnityEngine.Debug.Log(">> Drainした: " + drainValue);
            turnModel.BattleRecords.SetSkillDrainDamage(skill, drainValue, drainValue);
        }
    }

    class Recordable_Protection : Protection
    {
        public Recordable_Protection(string param = null) : base() { }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            if (!turnModel.IsRecording)
            {
                base.Invoke(skill, turnModel, stateMachine, method);
                return;
            }

            base.Invoke(skill, turnModel, stateMachine, method);

            // Read after the base call. A penetrating hit records 1 instead of looking up the
            // skill's protection value.
            float prot = turnModel.IsPenetrating ? 1f : turnModel.GetProtectionOrCounterValue(skill);

            if (BattleRecords.Debugging)
                UnityEngine.Debug.Log(string.Format(">> 防御: {0}", prot));
            turnModel.BattleRecords.SetOpponentSkillProtectValue(skill, prot);
        }
    }

    class Recordable_Counter : Counter
    {
        public Recordable_Counter(string param = null) : base() { }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            if (!turnModel.IsRecording)
            {
                base.Invoke(skill, turnModel, stateMachine, method);
                return;
            }

            int dmgBefore = turnModel.SkillDMG_ToSelf;

            base.Invoke(skill, turnModel, stateMachine, method);

            // Damage to self is how much SkillDMG_ToSelf grew across the base call, forced to 0
            // when IsPenetrating. IsTrap then decides whether it is recorded as trap or counter
            // damage.
            int dmg = turnModel.IsPenetrating ? 0 : turnModel.SkillDMG_ToSelf - dmgBefore;

            if (skill.IsTrap)
            {
                turnModel.BattleRecords.SetOpponentSkillTrapDamage(skill, dmg);
                if (BattleRecords.Debugging)
                    UnityEngine.Debug.Log(string.Format(">> 罠ダメージ {0}", dmg));
            }
            else
            {
                turnModel.BattleRecords.SetOpponentSkillCounterDamage(skill, dmg);
                if (BattleRecords.Debugging)
                    UnityEngine.Debug.Log(string.Format(">> カウンターダメージ {0}", dmg));
            }
        }
    }

    class Recordable_Burn : Burn
    {
        public Recordable_Burn(string param = null) : base() { }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            if (!turnModel.IsRecording)
            {
                base.Invoke(skill, turnModel, stateMachine, method);
                return;
            }

            int dmgBefore = turnModel.SkillDMG_ToOpponent;

            base.Invoke(skill, turnModel, stateMachine, method);

            // Example: SkillDMG_ToOpponent at 40 before and 70 after records 30 skill damage.
            int dmg = turnModel.SkillDMG_ToOpponent - dmgBefore;

            turnModel.BattleRecords.SetSkillDamage(skill, dmg);
            if (BattleRecords.Debugging)
                UnityEngine.Debug.Log(">> スキルDamage与えた: " + dmg);
        }
    }

    class Recordable_Poison : Poison
    {
        public Recordable_Poison(string param = null) : base() { }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            if (!turnModel.IsRecording)
            {
                base.Invoke(skill, turnModel, stateMachine, method);
                return;
            }

            // As in Heal, IsUndeadOpponent picks the counter once. PoisonToHeal_ToOpponent is used
            // when the opponent turns poison into heal, and PoisonDMG_ToOpponent otherwise. The
            // difference goes to the matching record call.
            bool isHealToPoison = turnModel.IsUndeadOpponent;
            int poisonBefore = isHealToPoison ? turnModel.PoisonToHeal_ToOpponent : turnModel.PoisonDMG_ToOpponent;

            base.Invoke(skill, turnModel, stateMachine, method);

            int poisonAfter = isHealToPoison ? turnModel.PoisonToHeal_ToOpponent : turnModel.PoisonDMG_ToOpponent;

            int poisonValue = poisonAfter - poisonBefore;
            if (isHealToPoison)
            {
                if (BattleRecords.Debugging)
                    UnityEngine.Debug.Log(">> 毒Damage与えたがHealに変換された: " + poisonValue);
                turnModel.BattleRecords.SetSkillPoisonToHealValue(skill, poisonValue);
            }
            else
            {
                if (BattleRecords.Debugging)
                    UnityEngine.Debug.Log(">> 毒Damage与えた: " + poisonValue);
                turnModel.BattleRecords.SetSkillPoisonDamage(skill, poisonValue);
            }
        }
    }

    class Recordable_Avoid : Avoid
    {
        public Recordable_Avoid(string param = null) : base() { }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, System.Collections.Generic.List<ISkill> allSkills, ICalcMethod method)
        {
            if (!turnModel.IsRecording)
            {
                base.Invoke(skill, turnModel, stateMachine, allSkills, method);
                return;
            }

            base.Invoke(skill, turnModel, stateMachine, allSkills, method);

            // Records the UqIds of every skill in InvokedAvoidSkills as they stand after the base
            // call. A null list records nothing.
            if (turnModel.InvokedAvoidSkills != null)
            {
                var avoidSkillUqIds = turnModel.InvokedAvoidSkills.Select(s => s.UqId).ToList();
                turnModel.BattleRecords.SetSkillAltEffectAvoid(skill, avoidSkillUqIds);
                if (BattleRecords.Debugging)
                    UnityEngine.Debug.Log(">> スキル無効: ");
            }
        }
    }

    class Recordable_ExpandHP : ExpandHP
    {
        public Recordable_ExpandHP(string param = null) : base() { }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            if (!turnModel.IsRecording)
            {
                base.Invoke(skill, turnModel, stateMachine, method);
                return;
            }

            // Computed before the base call, so the rate is relative to Self_TotalHP as it stood
            // before. A method value of 250 against 200 HP gives 50 and a rate of 0.25. With
            // Self_TotalHP at 0, the float division gives infinity or NaN instead of throwing.
            int dmg = Mathf.RoundToInt(method.Value(turnModel)) - turnModel.Self_TotalHP;
            float rate = dmg / (float)turnModel.Self_TotalHP;

            base.Invoke(skill, turnModel, stateMachine, method);

            turnModel.BattleRecords.SetSkillAltEffectRate(skill, rate);
            if (BattleRecords.Debugging)
                UnityEngine.Debug.Log(">> 最大HP上昇した: " + rate);
        }
    }

    class Recordable_SkillParamChanger : SkillParamChanger
    {
        public Recordable_SkillParamChanger(string param = null) : base() { }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, List<ISkill> allSkills, ICalcMethod method)
        {
            if (!turnModel.IsRecording)
            {
                base.Invoke(skill, turnModel, stateMachine, allSkills, method);
                return;
            }

            // Reads the skill's own Method, not the method argument, before the base call. The
            // value is recorded only when the skill belongs to the side whose turn it is;
            // otherwise it is only logged.
            var rateBefore = skill.Method.Value(turnModel);

            base.Invoke(skill, turnModel, stateMachine, allSkills, method);

            if (skill.Region == turnModel.TurnRegion)
            {
                turnModel.BattleRecords.SetSkillAltEffectRate(skill, rateBefore);
                if (BattleRecords.Debugging)
                    UnityEngine.Debug.Log(">> スキル強化(自分ターン): " + rateBefore);
            }
            else
            {
                if (BattleRecords.Debugging)
                    UnityEngine.Debug.Log(">> スキル強化(相手ターン): " + rateBefore);
            }
        }
    }
    
    class Recordable_LockEntry : LockEntry
    {
        public Recordable_LockEntry(string param = null) : base() { }
        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            if (!turnModel.IsRecording)
            {
                base.Invoke(skill, turnModel, stateMachine, method);
                return;
            }
            var deck = turnModel.Deck_self;
            var candidates = deck.BackStage.AllEntries;
            // The target is chosen by method.Value from the self deck's BackStage entries before
            // the base call runs. This chosen entry is what gets recorded.
            var target = method.Value(turnModel, candidates);
            base.Invoke(skill, turnModel, stateMachine, method);
            turnModel.BattleRecords.SetOpponentSkillLock(skill, target);
            if (BattleRecords.Debugging)
                UnityEngine.Debug.Log("手駒ロック: " + target.Name_JP);
        }
    }

    class Recordable_CellModifier : CellModifier
    {
        public Recordable_CellModifier(string param = null) : base(param) { }
        [Newtonsoft.Json.JsonConstructor]
        public Recordable_CellModifier(List<ICellFilter> filters, CellKind modifyTo) : base(filters, modifyTo) { }
        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            if (!turnModel.IsRecording)
            {
                base.Invoke(skill, turnModel, stateMachine, method);
                return;
            }

            base.Invoke(skill, turnModel, stateMachine, method);

            // Read after the base call, which is when the registry holds this skill's cell change
            // info. The info is recorded as is.
            var reg = turnModel.CellModifyRegistroy;
            var info = reg.GetInfo(skill);
            turnModel.BattleRecords.SetSkillAltEffectCellChange(skill, info);
            if (BattleRecords.Debugging)
                UnityEngine.Debug.Log("セル変換: ");
        }
    }

    class Recordable_SkillExtention : SkillExtention
    {
        public Recordable_SkillExtention(string param = null) : base(param) { }
    }
    /// <summary>
    /// Derives from StatusUp and is built from the string param like the other plain effects.
    /// </summary>
    class Recordable_StatusUp : StatusUp
    {
        public Recordable_StatusUp(string param = null) : base(param) { }
    }

    class Recordable_Clock : Clock
    {
        /// <summary>
        /// The two constructors take the same types in different orders. GetRecordableSkillEffect
        /// uses the target-first order, and JSON uses the other.
        /// </summary>
        public Recordable_Clock(ISkillDef targetSkill, ClockType clockType, string paramstr) : base(targetSkill, clockType, paramstr) { }
        [Newtonsoft.Json.JsonConstructor]
        public Recordable_Clock(ClockType clockType, ISkillDef target, string param) : base(clockType, target, param) { }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            base.Invoke(skill, turnModel, stateMachine, method);
        }
    }

    class Recordable_Undead : Undead
    {
        public Recordable_Undead(string param = null) : base(param) {}

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            if (!turnModel.IsRecording)
            {
                base.Invoke(skill, turnModel, stateMachine, method);
                return;
            }

            if (BattleRecords.Debugging)
                UnityEngine.Debug.Log("アンデッド発動: target=" + this.Target + "skill.Region=" + skill.Region + " turn.region=" + turnModel.TurnRegion);

            base.Invoke(skill, turnModel, stateMachine, method);

            // Target is recorded only when the skill's region matches the turn region. On the
            // other side's turn the base still runs, but nothing is recorded.
            if (skill.Region == turnModel.TurnRegion)
            {
                turnModel.BattleRecords.SetSkillUndead(skill, this.Target);
            }
        }
    }

    class Recordable_Penetrate : Penetrate
    {
        public Recordable_Penetrate(string param = null) : base(param) {  }
        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            base.Invoke(skill, turnModel, stateMachine, method);
        }
    }

    class Recordable_Summon : Summon
    {
        public Recordable_Summon(string param = null) : base(param) { }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            if (!turnModel.IsRecording)
            {
                base.Invoke(skill, turnModel, stateMachine, method);
                return;
            }

            int countBefore = turnModel.SummonInfos.Count;

            base.Invoke(skill, turnModel, stateMachine, method);

            // Only entries added at the end during the base call are recorded. With 2 SummonInfos
            // before and 5 after, GetRange(2, 3) takes the last three.
            var infos = turnModel.SummonInfos.GetRange(countBefore, turnModel.SummonInfos.Count - countBefore);
            turnModel.BattleRecords.SetSkillSummon(skill, infos);
        }
    }

    class Recordable_Confusion : Confusion
    {
        public Recordable_Confusion(string param = null) : base(param) { }
        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            base.Invoke(skill, turnModel, stateMachine, method);
        }
    }

    class Recordable_Curse : Curse
    {
        public Recordable_Curse(string param = null) : base(param) { }
        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            base.Invoke(skill, turnModel, stateMachine, method);
        }
    }

    class Recordable_CompositeEffect : CompositeEffect
    {
        [Newtonsoft.Json.JsonConstructor]
        public Recordable_CompositeEffect(ISkillDef def, params ISkillEffect[] effects) : base(def, effects) { }
        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            base.Invoke(skill, turnModel, stateMachine, method);
        }
    }
}
