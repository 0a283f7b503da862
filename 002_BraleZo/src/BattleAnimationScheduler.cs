/*
 * Loads animation timings from the Jsons/animation resource into a static table keyed by each
 * entry's at string, and picks how long each battle animation step runs. Initialize must run
 * first: each call resets the effect setting, CurrentAt and Path, but only the first successful
 * call parses the table. AttachEndTime looks up a step's entry and picks the short or long time
 * from the visitor's turn, skill and trap state. It then applies fixed overrides and wraps the
 * routine so that CurrentAt records the step.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Bridge;

public static class BattleAnimationScheduler
{
    public static Dictionary<string, AnimationData> Data
    {
        get;
        private set;
    }

    public static bool WithRichEffect
    {
        get;
        set;
    }

    public static string Path
    {
        get;
        set;
    }

    public static string CurrentAt
    {
        get;
        private set;
    }

    public static void Initialize()
    {
        BattleAnimationScheduler.WithRichEffect = MainBattleBridge.GetSettingBattleEffect();
        BattleAnimationScheduler.CurrentAt = string.Empty;
        BattleAnimationScheduler.Path = string.Empty;

        // Data is cached across calls. If parsing fails or ToDictionary throws on two entries with
        // the same at value, Data stays null and the next call tries again.
        if (BattleAnimationScheduler.Data == null)
        {
            var textAsset = Resources.Load("Jsons/animation") as TextAsset;
            if (textAsset == null)
            {
                throw new Exception("animation json's not found.");
            }

            BattleAnimationScheduler.Data
                = JSON.Parse(textAsset.text)
                        .Childs
                            .Select(node =>
                            {
                                var adata = new AnimationData();

                                // HasShort marks whether a short time exists, so an entry without
                                // one falls back to the long time.
                                var has_short = node["short"] != null;
                                adata.HasShort = has_short;
                                adata.At = node["at"].Value;
                                adata.Time_long = node["long"].AsFloat;
                                if (has_short)
                                {
                                    adata.Time_short = node["short"].AsFloat;
                                }
                                adata.Comment = node["comment"].Value;

                                return adata;
                            })
                            .ToDictionary(adata => adata.At, adata => adata);
        }
    }

    /// <summary>
    /// Requires Initialize to have filled Data.
    /// </summary>
    public static string Serialize()
    {
        var jarray = new JSONArray
            ();
        BattleAnimationScheduler.Data.Values.ToList().ForEach(data =>
            {
                jarray.Add(data.ToJSON());
            });

        return jarray.ToString();
    }

    public static IEnumerator AttachEndTime(string at, IEnumerator i, bool noSkill, RoutingVisitor visitor)
    {
        // Only a Routine2 can be wrapped; any other enumerator is returned untouched and CurrentAt
        // is not updated.
        var routine = i as Routine2;
        if (routine == null)
        {
            return i;
        }

        if (at == "END")
        {
            return Routine2.Parallel(
                Routine2.Func(() => BattleAnimationScheduler.CurrentAt = at),
                routine
                );
        }

        // An unknown step is logged and returned unwrapped, so CurrentAt is not updated.
        if (BattleAnimationScheduler.Data.ContainsKey(at) == false)
        {
            Debug.LogError(string.Format("the data for state <{0}>'s not found.", at));
            return routine;
        }

        var data = BattleAnimationScheduler.Data[at];
        
        // Short timing applies when rich effects are off, when it is not the player's turn, or
        // when noSkill is set, but 3D ignores noSkill. Example: with rich effects on, on the
        // player's turn, with noSkill true, 4A gets 0.01 while 3D keeps Time_long.
        var immediately = !WithRichEffect || !visitor.IsPlayersTurn || noSkill;
        if (at == "3D")
        {
            immediately = !WithRichEffect || !visitor.IsPlayersTurn;
        }
        
        var time = immediately && data.HasShort ? data.Time_short : data.Time_long;
        if (at == "3H" && visitor.Invoke_3H_Reason == Reason.HAS_CELL_SAVOID)
        {
            time = 0.5f;
        }
        if (at == "4A" && immediately)
        {
            time = 0.01f;
        }
        if (at == "4B" && immediately)
        {
            if (noSkill == true)
            {
                return Routine2.Parallel(Routine2.Func(() => BattleAnimationScheduler.CurrentAt = at),
                    routine);
            }
        }
        if (at == "5A" && visitor.ShootEnd)
        {
            return Routine2.Parallel(Routine2.Func(() => BattleAnimationScheduler.CurrentAt = at),
                routine);
        }

        // These trap rules run after the earlier overrides. On a non-player turn 3D gains 0.3, so
        // a short time of 0.5 becomes 0.8, while 4B and 4C drop to 0.01.
        if (visitor.IsPlacedSkillTrap && !visitor.IsPlayersTurn)
        {
            if (at == "3D")
            {
                time += 0.3f;
            }
            else if (at == "4B" || at == "4C")
            {
                time = 0.01f;
            }
        }

        // This check comes later, so a 4C time set to 0.01 by the trap rule becomes 0.1 when the
        // invoked skill counts as a buff.
        if (at == "4C" && IsSKillBuff(visitor.Invoked_4C) && visitor.CanInvokePlacedSkill)
        {
            time = 0.1f;
        }

        if (at == "4E" && IsComboBuff(visitor))
        {
            time = 0.1f;
        }

        // A time equal to zero skips EndTime, and the routine runs as it is.
        if (time.IsEqualsFloat(0f))
        {
            return Routine2.Parallel(Routine2.Func(() => BattleAnimationScheduler.CurrentAt = at),
                routine);
        }
        return Routine2.Parallel(
                    Routine2.Func(() => BattleAnimationScheduler.CurrentAt = at),
                    routine.EndTime(time));
    }

    private static bool IsComboBuff(RoutingVisitor visitor)
    {
        // Only the last entry of Invoked_Combos is checked.
        return HasCombo(visitor) && IsSKillBuff(visitor.Invoked_Combos.Last());
    }

    /// <summary>
    /// BUFF, PENETRATE and EXPAND_HP skills count as buffs unless their SkillDef is a ClockBombDef;
    /// a null skill does not count.
    /// </summary>
    private static bool IsSKillBuff(ISkill skill)
    {
        return skill != null && (
            skill.SkillDef is ClockBombDef == false && (
                skill.Type == SkillType.BUFF || skill.Type == SkillType.PENETRATE || skill.Type == SkillType.EXPAND_HP)
        );
    }

    private static bool HasCombo(RoutingVisitor visitor)
    {
        return visitor.Invoked_Combos != null && visitor.Invoked_Combos.Count > 0;
    }
}
