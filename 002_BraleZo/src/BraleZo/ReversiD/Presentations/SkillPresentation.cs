/*
 * Static helpers that build battle skill visuals as coroutines: particle prefabs resolved through
 * a cached mapper, board-cell particles taken from battle warmup, skill-name displays and cut-ins.
 * Initialize must finish before LoadFx or CreateFX, which otherwise log an error and stop.
 * CreateCutIn builds cut-ins ahead of time into a shared dictionary, AppearCutIn plays each one
 * once, and Destroy clears that dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Scenes.Battle;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using SimpleJSON;
using pumpkin.events;
using UnityEngine.UI;
using System.Linq;

namespace BraleZo.ReversiD.Presentations
{
    public static class SkillPresentation
    {
        private static SkillParticleMapper _skillParticleMapper;

        /// <summary>
        /// The mapper is loaded only once; a failed load leaves it null, so a later call tries
        /// again.
        /// </summary>
        public static IEnumerator Initialize()
        {
            if (_skillParticleMapper == null)
            {
                var op = AssetBundleUtils.LoadBattleParticleMapper();
                while (op.keepWaiting) yield return null;
                var asset = op.GetAsset<TextAsset>();
                if (asset == null || string.IsNullOrEmpty(asset.text))
                {
                    Debug.LogError("マッパーの初期化に失敗");
                }
                else
                {
                    _skillParticleMapper = new SkillParticleMapper(asset.text);
                }
            }
        }

        public static void Destroy()
        {
            skillToCutin.Clear();
        }

        /// <summary>
        /// The instance is renamed to its particle id and deactivated before the callback gets it,
        /// so the caller decides when it appears. The callback is skipped if no prefab was loaded.
        /// </summary>
        public static IEnumerator CreateFX(ISkillDef skill, Action<GameObject> callback)
        {
            return Routine2.Serial(
                LoadFx(skill, (prefab, fxID) =>
                {
                    var fx = UnityEngine.Object.Instantiate(prefab);
                    if (fx != null)
                    {
                        fx.name = fxID;
                        fx.SetActive(false);
                        if (callback != null) callback(fx);
                    }
                })
            );
        }

        public static IEnumerator LoadFx(ISkillDef skill, Action<GameObject, string> callback = null)
        {
            // Null and aura skills finish without calling back or logging.
            if (!(skill is NullSkillDef) && !skill.IsAura)
            {
                if (_skillParticleMapper == null)
                {
                    Debug.LogError("マッパーが初期化されていません。SkillPresentation.Initializeを実行する必要があります。");
                    yield break;
                }

                var fxId = _skillParticleMapper.GetParticleId(skill);
                if (fxId == null)
                {
                    Debug.LogError(String.Format("スキルパーティクルのバンドル特定に失敗: {0}", skill.Id));
                    yield break;
                }
                var bundle = AssetBundleUtils.LoadBattleSkillParticle(fxId);
                while (bundle.keepWaiting) yield return null;
                var prefab = bundle.GetAsset<GameObject>();
                if (prefab == null)
                {
                    Debug.LogError(String.Format("スキルパーティクルの取得に失敗: {0} {1}", skill.Id, fxId));
                    yield break;
                }

                if (callback != null) callback(prefab, fxId);
            }

            yield break;
        }

        public static IEnumerator AppearParticle(int battleId, ISkillDef skill, GameBoardCellView cellView)
        {
            var cardUqId = skill.UqId;
            // Only particles prepared during warmup for this card and this primary or secondary
            // slot are shown; all others end silently.
            if (!BattleWarmup.HasSkillParticle(battleId, cardUqId, skill.IsPrimary)) yield break;

            GameObject skillParticle = BattleWarmup.GetSkillParticle(battleId, cardUqId, skill.IsPrimary);
            if (skillParticle == null)
            {
                Debug.LogWarning(String.Format("skill particle is not found. {0}", skill));
                yield break;
            }
            if (skill.IsPrimary)
            {
                cellView.Particle_Primary = skillParticle;
            }
            else
            {
                cellView.Particle_Secondary = skillParticle;
            }
            // The particle is activated only after it is attached to the cell view.
            skillParticle.SetActive(true);

            yield return null;
        }

        /// <summary>
        /// Keyed by skill definition; a second CreateCutIn for the same key replaces the earlier
        /// cut-in.
        /// </summary>
        private static readonly Dictionary<ISkillDef, SkillCutin> skillToCutin = new Dictionary<ISkillDef, SkillCutin>();

        public static IEnumerator ShowSkillEffectDisplay(ISkillDef skill)
        {
            if (skill.Type == SkillType.BUFF || skill.Type == SkillType.PENETRATE)
            {
                return Routine.Empty();
            }
            var ret = SkillEffectName.Create(skill.Id);
            // Integer division centres the display horizontally, e.g. a width of 1081 gives x 540.
            ret.x = Screen.width / 2;
            ret.y = 340 * UniSWFUtils.fluidScale;
            return ret.PlayOneShoot();
        }

        public static IEnumerator CreateCutIn(ISkillDef def)
        {
            try
            {
                // The y value is the screen height minus a scaled margin, e.g. a height of 1920
                // with scale 1.5 gives 1920 - 390 = 1530.
                var cutin = SkillCutin.Create(def.Type, def.Id, def.Level, Mathf.RoundToInt(Screen.height - (260 * UniSWFUtils.fluidScale)));
                skillToCutin[def] = cutin;
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("カットインの生成に失敗: {0}", e));
            }
            yield return null;
        }

        public static IEnumerator AppearCutIn(ISkillDef skill)
        {
            if (skill == null)
            {
                Debug.LogError("skill cutin failed since skill is null");
                return Routine2.Empty();
            }
            // The lookup runs inside the Func when the routine executes, not when AppearCutIn is
            // called, so a cut-in created after this call is still found. The play sequence is
            // added to lazy, which follows the Func in the outer serial.
            var lazy = Routine2.Serial();
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    if (!skillToCutin.Keys.Contains(skill))
                    {
                        Debug.LogWarning(string.Format("skill cutin is not found in created list. {0}", skill));
                        return;
                    }
                    var cutin = skillToCutin[skill];
                    if (cutin == null)
                    {
                        Debug.LogWarning(string.Format("skill cutin is not found. {0}", skill));
                        return;
                    }
                    // Removing the entry means each cut-in plays once and is disposed after
                    // playing.
                    skillToCutin.Remove(skill);
                    lazy.Add(
                        Routine2.Serial(
                            Routine2.Func(() => AudioManager.PlayAudioEvent("sfx_btl011")),
                            cutin.Play(),
                            cutin.Dispose()
                            )
                        );
                }),
                lazy
            );
        }

    }
}
