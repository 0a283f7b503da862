/*
 * Static helpers for skills: parsing JSON and strings into enums, finding a condition or calc
 * method on a skill or inside its group, classifying skill definitions by their Method and
 * Condition text, and building or trimming skill ids. Several helpers also change a
 * TurnStateMachine. They can rebuild clock-bomb skills as one-turn lifetime skills and register
 * them in its states, remove curse skills from the "2M" state, and mark dead together the copies
 * of a skill listed in "5D" and "7D".
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Skills.Effects;
using SimpleJSON;
using UnityEngine;

public static class SkillUtils
{
    public static T ToEnum<T>(this JSONNode param)
    {
        // The value is upper-cased before the case-sensitive Enum.Parse, so JSON text in any
        // casing matches upper-case member names; text that matches no member throws.
        return (T)System.Enum.Parse(typeof(T), param.Value.ToUpper());
    }

    public static string ToSkillGroupID(this string skillId)
    {
        // Only the last "_digits" segment after an id part like "_S12", "_C3" or "_7" is removed,
        // because the greedy .* takes the longest prefix: "CARD_SC10_2" gives "CARD_SC10",
        // "X_1_2_3" gives "X_1_2", and an id with no match is returned unchanged.
        string result = Regex.Replace(skillId, @"(.*_(S|T|A)?C?\d+)_\d+", "$1");
        return result;
    }

    public static T GetCondition<T>(this ISkill skill)
    {
        T t = default(T);

        // Gives default(T), which is null for reference types, when the skill is null or nothing
        // matches.
        if (skill == null)
            return t;

        // The skill's own condition is checked first. After that, only the direct children of an
        // AndCondGroup are searched, in order, and the first match is returned; nested groups are
        // not entered.
        if (skill.Condition is T)
            return (T)skill.Condition;

        var cond = skill.Condition as AndCondGroup;
        if (cond != null)
        {
            foreach (var subCond in cond.Children)
            {
                if (subCond is T)
                    return (T)subCond;
            }
        }
        return t;
    }

    /// <summary>
    /// Works like GetCondition, but on Method and CalcMethodGroup, and is called as a plain static
    /// method instead of an extension.
    /// </summary>
    public static T GetMethod<T>(ISkill skill) where T : ICalcMethod
    {
        T t = default(T);

        if (skill == null)
            return t;

        if (skill.Method is T)
            return (T)skill.Method;

        var method = skill.Method as CalcMethodGroup;
        if (method != null)
        {
            foreach (var subMethod in method.Children)
            {
                if (subMethod is T)
                    return (T)subMethod;
            }
        }
        return t;
    }

    /// <summary>
    /// Skill.GetSkillCondition and Skill.GetSkillCalcMethod in the form their callers use: on the
    /// skill, giving the T looked for.
    /// </summary>
    public static T GetSkillCondition<T>(this ISkill skill) where T : class, ISkillCondition
    {
        // The as cast gives null instead of throwing when Skill returns something that is not a T.
        return Skill.GetSkillCondition<T>(skill) as T;
    }

    public static T GetSkillCalcMethod<T>(this ISkill skill) where T : class, ICalcMethod
    {
        return Skill.GetSkillCalcMethod<T>(skill) as T;
    }

    public static bool IsDeadlyPoison(ISkillDef skillDef)
    {
        // The match is a substring test on the Method text, so any method name that contains
        // "GrowingByTurn" counts; a null def or Method gives false.
        return skillDef != null && skillDef.Method != null && skillDef.Method.Contains("GrowingByTurn");
    }

    public static bool IsPieceFlippedTrigger(this ISkillDef skillDef)
    {
        // A watcher def is first swapped for its OriginDef, so a watcher reports the condition of
        // the skill it watches.
        if (IsClockWatcher(skillDef))
            skillDef = ((AbstractClockSkillDef)skillDef).OriginDef;
        return skillDef != null && skillDef.Condition != null && skillDef.Condition.Contains("FlippedSelf");
    }

    public static bool IsChargeType(ISkillDef skillDef)
    {
        return skillDef != null && skillDef.Method != null && skillDef.Method.Contains("ByChargedValue");
    }

    public static bool IsCompositeSkill(ISkill skill)
    {
        // skill must not be null, since Effect is read directly.
        return skill.Effect is CompositeEffect;
    }

    public static SkillFilter GetHasSkillOnBoardFilter(ISkill skill)
    {
        var cond = skill.Condition as HasSkillOnBoard;
        // Gives null when the condition is not a HasSkillOnBoard, including when one sits inside a
        // condition group.
        return cond == null ? null : cond.SkillFilter;
    }

    public static ProtectionType GetProtectionType(this ISkillDef skillDef)
    {
        // Method must match exactly; any other text, including null, falls through to UNKNOWN, but
        // skillDef itself must not be null.
        switch (skillDef.Method)
        {
            case "ByPhysicalDamaged": return ProtectionType.ATK;
            case "BySkillDamaged": return ProtectionType.SKILL;
            case "ByTotalDamaged": return ProtectionType.BOTH;
        }
        return ProtectionType.UNKNOWN;
    }

    public static PenetrateType GetPenetrateType(ISkillDef skillDef)
    {
        // Each missing piece ends early with UNKNOWN: a type other than PENETRATE, no Param, or no
        // "param" node.
        if (skillDef.Type != SkillType.PENETRATE)
            return PenetrateType.UNKNOWN;

        var param = skillDef.Param;
        if (param == null)
            return PenetrateType.UNKNOWN;

        var penetrateParam = param["param"];
        if (penetrateParam == null)
            return PenetrateType.UNKNOWN;

        // A "mlt" multiplier above 1 marks attack-based penetration; a missing or lower value
        // falls back to NO_BUFF.
        return penetrateParam["mlt"] != null && penetrateParam["mlt"].AsFloat > 1f ? PenetrateType.WITH_BUFF : PenetrateType.NO_BUFF;
    }

    /// <summary>
    /// Returns def unchanged unless it is a kept clock skill that is neither a watcher, an aura nor
    /// a trap and has a known clock.type. Such a def is wrapped as a LifeTimeClockDef for LIFETIME,
    /// or as a ClockBombDef for any other known type.
    /// </summary>
    public static ISkillDef ReplaceSkillDefForClockSkill(ISkillDef def)
    {
        // Watcher defs come back as they are, so passing one in again never wraps it a second
        // time.
        if (def is ClockBombWatcherDef)
            return def;
        if (def is LifeTimeWatcherDef)
            return def;

        if (def.IsAura)
            return def;
        if (def.IsTrap)
            return def;

        // キープ済み以外のクロックスキル
        if (!def.Keep)
            return def;

        var clockType = SkillParamParser.Parse<ClockType>("clock.type", def.Param, ClockType.UNKNOWN);
        if (clockType == ClockType.UNKNOWN)
        {
            // The error is logged and def is returned as is, so a kept clock skill without
            // clock.type stays an ordinary def.
            Debug.LogError(string.Format("clockパラメータがないクロックスキル定義:\n{0}", def));
            return def;
        }

        IClockSkillDef clockSkillDef;
        if (clockType == ClockType.LIFETIME)
            clockSkillDef = new LifeTimeClockDef(def);
        else
            clockSkillDef = new ClockBombDef(def);

        return clockSkillDef;
    }

    /// <summary>
    /// Each case checks Type plus flags. CTR_S and PR_S exclude traps, HL_S and PS_S exclude auras,
    /// and UND_S checks only IsPrimary; unlisted verification types return false.
    /// </summary>
    public static bool SkillVerification(this ISkill skill, SkillVerificationType verificationType)
    {
        switch (verificationType)
        {
            case SkillVerificationType.CTR_S:
                if (skill.Type == SkillType.COUNTER && skill.IsPrimary && !skill.IsTrap)
                    return true;
                break;
            case SkillVerificationType.CTR_T:
                if (skill.Type == SkillType.COUNTER && skill.IsTrap)
                    return true;
                break;
            case SkillVerificationType.HL_A:
                if (skill.Type == SkillType.HEAL && skill.IsAura)
                    return true;
                break;
            case SkillVerificationType.HL_S:
                if (skill.Type == SkillType.HEAL && skill.IsPrimary && !skill.IsAura)
                    return true;
                break;
            case SkillVerificationType.PR_A:
                if (skill.Type == SkillType.PROTECTION && skill.IsAura)
                    return true;
                break;
            case SkillVerificationType.PR_S:
                if (skill.Type == SkillType.PROTECTION && skill.IsPrimary && !skill.IsTrap)
                    return true;
                break;
            case SkillVerificationType.PS_A:
                if (skill.Type == SkillType.POISON && skill.IsAura)
                    return true;
                break;
            case SkillVerificationType.PS_S:
                if (skill.Type == SkillType.POISON && skill.IsPrimary && !skill.IsAura)
                    return true;
                break;
            case SkillVerificationType.UND_S:
                if (skill.Type == SkillType.UNDEAD && skill.IsPrimary)
                    return true;
                break;
            default:
                return false;
        }
        return false;
    }

    public static ClockViewType GetClockSkillType(ISkillDef def)
    {
        // A clock def and its watcher def map to the same view type; anything else, including
        // null, is UNKNOWN.
        return def is LifeTimeClockDef ? ClockViewType.LIFETIME :
            def is LifeTimeWatcherDef ? ClockViewType.LIFETIME :
            def is ClockBombDef ? ClockViewType.CLOCK_BOMB :
            def is ClockBombWatcherDef ? ClockViewType.CLOCK_BOMB :
            ClockViewType.UNKNOWN;
    }

    public static bool IsClockWatcher(this ISkillDef def)
    {
        return def is LifeTimeWatcherDef || def is ClockBombWatcherDef;
    }

    /// <summary>
    /// Each skill is rebuilt from a clone of its def with "_conv" appended to the UqId, so "X"
    /// becomes "X_conv". Its clock entries under "param" and "const" are replaced by a "var" clock
    /// of type lifetime lasting 1 turn, and the def is then passed through
    /// ReplaceSkillDefForClockSkill before SkillFactory builds the new skill.
    /// </summary>
    public static IEnumerable<ISkill> ConvertClockbombToLifetime(IEnumerable<ISkill> clockbombs, TurnStateMachine stateMachine, ModelVisitor mVisitor, bool reqFirstTimeInvoke)
    {
        // The input is copied first and the result is forced with ToList, so the registration
        // below happens exactly once per skill, during this call, not lazily when the result is
        // enumerated.
        return clockbombs.ToList().Select(skill =>
        {
            var def = skill.SkillDef.Clone();
            def.Override_UqId(def.UqId + "_conv");
            var param = JSON.Parse(def.ParamStr);
            if (param["param"] != null && param["param"]["clock"] != null)
                param["param"].Remove("clock");
            if (param["const"] != null && param["const"]["clock"] != null)
                param["const"].Remove("clock");
            // "var" is created only when it is absent, so its other entries survive, while its
            // clock entry is always overwritten.
            if (param["var"] == null)
                param["var"] = new JSONClass();
            param["var"]["clock"] = new JSONClass();
            param["var"]["clock"]["type"] = "lifetime";
            param["var"]["clock"]["turn"].AsInt = 1;
            def.Override_Param(param);
            var newDef = ReplaceSkillDefForClockSkill(def);
            var lifetime = SkillFactory.Create(newDef);
            // Protection skills are registered in a single state chosen by GetProtectionType: "7D"
            // for SKILL and "5D" for any other result. Every other skill type is registered in
            // each state named in the def's InvokeTiming.
            if (def.Type == SkillType.PROTECTION)
            {
                var state = GetProtectionType(def) == ProtectionType.SKILL ? "7D" : "5D";
                stateMachine.GetState(state).RegisterInvokingSkill(lifetime, false);
            }
            else
                def.InvokeTiming.ForEach(state => stateMachine.GetState(state).RegisterInvokingSkill(lifetime, false));
            // The new skill is also added to AllSkills and passed to
            // TurnState.CreateLifeTimeSkillIfNeed. With reqFirstTimeInvoke it is invoked once
            // right away, with itself as the invoking skill.
            stateMachine.AllSkills.Add(lifetime);
            TurnState.CreateLifeTimeSkillIfNeed(lifetime, stateMachine, mVisitor);
            if (reqFirstTimeInvoke)
                lifetime.Invoke(lifetime, mVisitor, stateMachine);
            return lifetime;
        }).ToList();
    }

    public static bool IsClockBombSkill(ISkill startedSkill)
    {
        return startedSkill.SkillDef is ClockBombDef;
    }

    public static bool IsLifeTimeClockSkill(this ISkill startedSkill)
    {
        return startedSkill.SkillDef is LifeTimeClockDef;
    }
    public static void RemoveCurse(string uqId, TurnStateMachine stateMachine, bool isSimulation)
    {
        var state = stateMachine.GetState("2M");
        
        // A skill is removed only when its Method is an IndependentCalcMethodGroup whose first
        // entry is a SpecificPicker holding a card with the given UqId; skills of any other shape
        // are kept.
        state.InvokingSkills.RemoveAll(skill =>
        {
            var independentC = skill.Method as IndependentCalcMethodGroup;
            if (independentC == null)
                return false;
            var picker = independentC[0] as SpecificPicker;
            if (picker == null)
                return false;
            var card = picker.Value<ICard>();
            if (card != null && card.UqId == uqId)
                return true;
            return false;
        });
    }

    public static T StringToEnum<T>(string str)
    {
        // Unlike ToEnum, this parse ignores case, so "buff" and "BUFF" give the same member.
        return (T)System.Enum.Parse(typeof(T), str, true);
    }
    
    public static string SkillTypeToGroupId(SkillType type)
    {
        // Types with no listed code return null instead of throwing.
        switch(type)
        {
            case SkillType.BUFF: return "BF";
            case SkillType.DEBUFF: return "DBF";
            case SkillType.DAMAGE: return "DMG";
            case SkillType.COUNTER: return "CTR";
            case SkillType.POISON: return "PS";
            case SkillType.PROTECTION: return "PR";
            case SkillType.HEAL: return "HL";

            //追加枠
            case SkillType.PARAM_CHANGE: return "EH";
            case SkillType.AVOID: return "AV";
            case SkillType.LOCK_BS: return "BSL";
            case SkillType.DRAIN: return "DR";
            case SkillType.EXPAND_HP: return "IHP";
            case SkillType.CELL_MODIFY: return "CC";
            case SkillType.EXTENTION: return "SLU";
            case SkillType.STATUSUP: return "HAUP";
            case SkillType.UNDEAD: return "UND";
            case SkillType.PENETRATE: return "PEN";
            case SkillType.SUMMON: return "SMN";
            case SkillType.CONFUSION: return "CNF";
            case SkillType.CURSE: return "CRS";
        }

        return null;
    }

    /// <summary>
    /// Only the part after the separator is compared with effectStr, ignoring case. For example,
    /// separator ':', effectStr "DMG" and fullString "a,b:dmg,c:heal" keep "a" (no separator), turn
    /// "b:dmg" into "b", drop "c:heal", and return "a,b".
    /// </summary>
    public static string ExtractMetaParam(char separator, string effectStr, string fullString)
    {
        effectStr = effectStr.ToLower();
        var splitedStr = fullString.Split(',').Select(s =>
        {
            if (!s.Contains(separator))
                return s;

            string[] splitedSkillID = s.Split(separator);
            if (effectStr == splitedSkillID[1].ToLower())
                return splitedSkillID[0];
            else
                return string.Empty;
        }).Where(s=>!string.IsNullOrEmpty(s)).ToArray();

        // Gives null when no item survives; otherwise the surviving items are joined with commas.
        string paramIDString = splitedStr.Length > 0 ? (splitedStr.Length > 1 ? string.Join(",", splitedStr) : splitedStr[0] ) : null;
        return paramIDString;
    }

    public static string AddCompositeSkillUqIDPostfix(string uqid, int index)
    {
        return uqid + "_comp" + index;
    }

    public static string TrimCompositeSkillUqIDPostfix(string uqid)
    {
        if (string.IsNullOrEmpty(uqid))
            return uqid;
        
        // Reverses AddCompositeSkillUqIDPostfix by deleting every "_comp<digits>" wherever it
        // occurs, so "X_comp2" becomes "X"; null or empty input is returned as is.
        return Regex.Replace(uqid, @"_comp\d+", string.Empty);
    }

    internal static void KillSeparatedCounter(TurnStateMachine stm)
    {
        var acWillStarteds = stm.GetState("5D").InvokingSkills;
        var spWillStarteds = stm.GetState("7D").InvokingSkills;
        // Entries with the same UqId across "5D" and "7D", or twice in one of them, are grouped.
        // If any copy in a group is dead, every copy is marked dead: "K" dead in "5D" and alive in
        // "7D" leaves both dead. A UqId listed only once is left alone.
        acWillStarteds.Concat(spWillStarteds)
                      .GroupBy(skill => skill.UqId)
                      .Where(group => group.Count() > 1)
                      .Where(group => group.Any(skill => skill.IsDead))
                      .ToList()
                      .ForEach(group =>
                      {
                          foreach (var skill in group)
                          {
                              skill.IsDead = true;
                          }
                      });
    }

    internal static SkillType GetSkillParamChangeType(ISkill skill)
    {
        var param = JSON.Parse(skill.SkillDef.ParamStr);
        // A missing "skill" key parses as an empty string, which is then mapped by
        // EffectStrToSkillType.
        string skillParam = SkillParamParser.Parse<string>("skill", param, string.Empty);
        return CommonDefinition.EffectStrToSkillType(skillParam);
    }

    internal static bool IsBothCounter(ISkill skill)
    {
        // True for a counter whose Method is exactly "ByTotalDamaged".
        return skill.Type == SkillType.COUNTER && GetProtectionType(skill.SkillDef) == ProtectionType.BOTH;
    }
}
