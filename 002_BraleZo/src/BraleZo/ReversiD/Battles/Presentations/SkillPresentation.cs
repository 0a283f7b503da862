/*
 * Loads, instantiates and shows the battle visuals for skills: particle prefabs, floating effect
 * names and cut-ins. Initialize must run first; it loads the mapper text once into a static field,
 * and LoadFx refuses to work until that field is set. CreateFX wraps LoadFx to instantiate a
 * hidden clone of the prefab, while AppearParticle activates particles that BattleWarmup already
 * holds. Cut-ins are built ahead by CreateCutIn into a shared dictionary keyed by skill
 * definition, AppearCutIn removes each entry as it plays, and Destroy empties the dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Battles.Presentations
{
    public static class SkillPresentation
    {
        /// <summary>
        /// Stays null if loading fails, so a later Initialize call tries the load again.
        /// </summary>
        private static SkillParticleMapper _skillParticleMapper = null;
        /// <summary>
        /// Filled by CreateCutIn and drained by AppearCutIn; an entry whose cut-in is never shown
        /// stays until Destroy.
        /// </summary>
        private static readonly Dictionary<ISkillDef, SkillCutin> skillToCutin = new Dictionary<ISkillDef, SkillCutin>();

        public static IEnumerator Initialize()
        {
            if (null == _skillParticleMapper)
            {
                // Polls the bundle load once per frame until it finishes; a missing or empty text
                // asset only logs an error and leaves the mapper unset.
                var routine = AssetBundleUtils.LoadBattleParticleMapper();
                while (routine.keepWaiting) yield return null;

                var mapper = routine.GetAsset<TextAsset>();
                if (null == mapper || string.IsNullOrEmpty(mapper.text))
                {
                    Debug.LogError("マッパーの初期化に失敗");
                }
                else
                {
                    _skillParticleMapper = new SkillParticleMapper(mapper.text);
                }
            }
        }

        public static void Destroy()
        {
            skillToCutin.Clear();
        }

        /// <summary>
        /// The returned routine hands callback a clone named after the particle id and left
        /// inactive, so the caller decides when to show it; nothing is delivered if any load step
        /// fails or the clone is not a GameObject.
        /// </summary>
        public static IEnumerator CreateFX(ISkillDef skill, Action<GameObject> callback)
        {
            return Routine2.Serial(LoadFx(skill, (prefab, fxID) =>
                {
                    var go = UnityEngine.Object.Instantiate(prefab) as GameObject;
                    if (go != null)
                    {
                        go.name = fxID;
                        go.SetActive(false);
                        if (null != callback) callback(go);
                    }
                }));
        }

        /// <summary>
        /// Null skill definitions and aura skills end silently; every other failure logs an error,
        /// and in all of these cases callback is never called.
        /// </summary>
        public static IEnumerator LoadFx(ISkillDef skill, Action<GameObject, string> callback = null)
        {
            if (skill is NullSkillDef || skill.IsAura) yield break;

            if (_skillParticleMapper == null)
            {
                Debug.LogError("マッパーが初期化されていません。SkillPresentation.Initializeを実行する必要があります。");
                yield break;
            }

            var fxID = _skillParticleMapper.GetParticleId(skill);
            if (null == fxID)
            {
                Debug.LogError(string.Format("スキルパーティクルのバンドル特定に失敗: {0}", skill.Id));
                yield break;
            }

            var routine = AssetBundleUtils.LoadBattleSkillParticle(fxID);
            while (routine.keepWaiting) yield return null;

            var prefab = routine.GetAsset<GameObject>();
            if (null == prefab)
            {
                Debug.LogError(string.Format("スキルパーティクルの取得に失敗: {0} {1}", skill.Id, fxID));
                yield break;
            }

            if (null != callback) callback(prefab, fxID);
        }
        
        /// <summary>
        /// Uses the particle BattleWarmup holds for this card and primary or secondary slot and
        /// stores it in the matching slot of the cell view; a missing entry ends quietly, a null
        /// one with a warning.
        /// </summary>
        public static IEnumerator AppearParticle(int battleId, ISkillDef skill, GameBoardCellView cellView)
        {
            var cardUqId = skill.UqId;

            if (!BraleZo.ReversiD.Presentations.BattleWarmup.HasSkillParticle(battleId, cardUqId, skill.IsPrimary))
            {
                yield break;
            }
            
            var skillParticle = BraleZo.ReversiD.Presentations.BattleWarmup.GetSkillParticle(battleId, cardUqId, skill.IsPrimary);
            
            if (skillParticle == null)
            {
                Debug.LogWarning(string.Format("skill particle is not found. {0}", skill));
                yield break;
            }

            if (skill.IsPrimary) cellView.Particle_Primary = skillParticle;
            else cellView.Particle_Secondary = skillParticle;

            skillParticle.SetActive(true);

            yield return null;
        }

        /// <summary>
        /// BUFF and PENETRATE skills show no effect name. Otherwise the name is centred
        /// horizontally at 340 units scaled by fluidScale, so with fluidScale 1.5 it sits at y =
        /// 510.
        /// </summary>
        public static IEnumerator ShowSkillEffectDisplay(ISkillDef skill)
        {
            if (skill.Type == SkillType.BUFF || skill.Type ==  SkillType.PENETRATE )
            {
                return Routine.Empty();
            }

            var skillEffectName = SkillEffectName.Create(skill.Id);
            skillEffectName.x = Screen.width / 2;
            skillEffectName.y = 340f * UniSWFUtils.fluidScale;
            return skillEffectName.PlayOneShoot(0f);
        }

        public static IEnumerator CreateCutIn(ISkillDef def)
        {
            try
            {
                // The cut-in sits 260 scaled units below the screen height: on a 1080-pixel screen
                // with fluidScale 1 this rounds to 820.
                var cutin = SkillCutin.Create(def.Id, def.Level, Mathf.RoundToInt(Screen.height - 260f * UniSWFUtils.fluidScale));
                // Creating again for the same definition overwrites the earlier entry; an
                // exception is only logged, leaves the dictionary unchanged, and the routine still
                // yields once.
                skillToCutin[def] = cutin;
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("カットインの生成に失敗: {0}", e));
            }

            yield return null;
        }

        /// <summary>
        /// The dictionary lookup runs when the returned routine executes, not when this method is
        /// called, so a cut-in created in between is still found.
        /// </summary>
        public static IEnumerator AppearCutIn(ISkillDef skill)
        {
            if(skill == null) {
                Debug.LogError("skill cutin failed since skill is null");
                return Routine2.Empty();
            }

            // lazy starts empty and is filled inside the Func step, so the sound, play and dispose
            // sequence is added only when a cut-in exists; it is passed to Serial as the step
            // after that check.
            var lazy = Routine2.Serial();
            return Routine2.Serial(
                Routine2.Func(() => 
                {
                    if (!skillToCutin.Keys.Contains(skill)) {
                        Debug.LogWarning(string.Format("skill cutin is not found in created list. {0}", skill));
                        return;
                    }
                    
                    var cutin = skillToCutin[skill];
                    if (cutin == null) {
                        Debug.LogWarning(string.Format("skill cutin is not found. {0}", skill));
                        return;
                    }
                    
                    // Removing the entry before playing means a given cut-in is played and
                    // disposed at most once.
                    skillToCutin.Remove(skill);
                    lazy.Add(Routine2.Serial(
                        Routine2.Func(() => AudioManager.PlayAudioEvent("sfx_btl011")),
                        cutin.Play(),
                        cutin.Dispose()));
                }), 
                lazy);
        }
    }
}
