/*
 * Keeps one shared ParticleManager that owns two sets of battle effects: template ParticleSystems
 * registered per BattleBasicParticle type, and board effects keyed by a skill's unique id and
 * placed on grid cells. Basic effects are either taken from BattleObjectPool pools and handed back
 * by delayed coroutines, or cloned from a registered template and timed out by a LifeTime
 * component. Board effects are recorded in ActiveBoardParticles before their asset finishes
 * loading, so a destroy request can arrive while Particle is still null. Every play goes through
 * PlayParticle, which restarts a system and can fast-forward it to a shared phase of
 * PARTICLE_CYCLE_TIME seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pumpkin.display;
using UnityEngine;
using UnityEngine.SceneManagement;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Presentations;
using Newtonsoft.Json;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.AssetBundles;
using Routine2 = BraleZo.ReversiD.Utils.Routine2;
using Object = UnityEngine.Object;

namespace BraleZo.ReversiD.Battles.Presentations
{
    // パーティクルに関するメソッドや処理をまとめたクラス
    //=================================
    public class ParticleManager
    {
        /// <summary>
        /// Public and mutable, and read at each call of the two-argument PlayParticle, so a change
        /// affects every later play. With the value 2, a system started at 7.3 s of real time is
        /// simulated 1.3 s ahead, the same phase as one started at 9.3 s.
        /// </summary>
        public static int PARTICLE_CYCLE_TIME = 2; // Simulateの呼び出しサイクル（秒）：この周期でパーティクルの位置を再調整することによってプレイヤーごとの位置のずれを緩和する

        /// <summary>
        /// Holds templates only: _CreateBasicParticle clones them, and the registered objects
        /// themselves are not played here. The first registration of a type wins.
        /// </summary>
        private readonly Dictionary<BattleBasicParticle, ParticleSystem> basicParticles; // 各プレイヤー共通の基本エフェクト（マジックナンバー使用禁止対応）

        //================================================================================
        // シングルトン化
        //================================================================================
        public static ParticleManager Instance { get; private set; }

        //================================================================================
        // プロパティ
        //================================================================================
        // 盤面上に常駐しているパーティクル
        public Dictionary<string, ParticleInfo> ActiveBoardParticles { get; private set; }

        //================================================================================
        // 初期化
        //================================================================================
        static ParticleManager()
        {
            // Created eagerly by the static constructor, so Instance is set from the first use of
            // the type, and the private constructor prevents other instances.
            Instance = new ParticleManager();
        }

        private ParticleManager()
        {
            ActiveBoardParticles = new Dictionary<string, ParticleInfo>();
            basicParticles = new Dictionary<BattleBasicParticle, ParticleSystem>();
        }

        //================================================================================
        // パーティクルプロパティアクセッサ
        //================================================================================
        // 登録されているか
        public bool Has(string skillUqId)
        {
            // True as soon as ShowOnBoardFX has registered the id, even while its asset is still
            // loading and Particle is null.
            return ActiveBoardParticles.ContainsKey(skillUqId);
        }

        public bool Has(BattleBasicParticle type)
        {
            return basicParticles.ContainsKey(type);
        }

        //================================================================================
        // パーティクル使用
        //================================================================================
        // 汎用パーティクルを登録
        public void RegisterBasicParticle(BattleBasicParticle type, ParticleSystem particle)
        {
            if (Has(type))
            {
                return;
            }

            if (basicParticles.ContainsKey(type))
            {
                return;
            }

            // Clones made by Object.Instantiate copy this setting, so they do not start on their
            // own and begin only when the Create methods call PlayParticle.
            particle.playOnAwake = false;
            basicParticles.Add(type, particle);
        }

        // 汎用パーティクルを除外（必要性があるかは未確認）
        public void UnRegisterBasicParticle(BattleBasicParticle type)
        {
            if (!Has(type))
            {
                return;
            }

            // Only forgets the template; unlike DestroyBasicParticle it leaves the object alive.
            basicParticles.Remove(type);
        }

        // デッドリーアップデート背景
        public static GameObject CreateDeadlyUpdateParticle(Transform location)
        {
            // The pool may hand back null, in which case nothing is shown and the caller gets
            // null.
            var deadly = BattleObjectPool.DeadlyUpdatePool.New();
            if (deadly == null)
            {
                return null;
            }

            deadly.transform.parent = location;
            // Placed 2 units above the given transform's origin, with scale and rotation reset so
            // a reused pooled object does not keep its previous placement.
            deadly.transform.localPosition = new Vector3(0, 2, 0);
            deadly.transform.localScale = Vector3.one;
            deadly.transform.localRotation = Quaternion.identity;
            deadly.SetActive(true);

            var ps = deadly.GetComponentsInChildren<ParticleSystem>();
            ps.ToList().ForEach(p => { PlayParticle(p); });
            
            // The object goes back to the pool after 2.5 s regardless of its particles' duration,
            // so the returned reference should not be kept or reparented past that time.
            UnityUtils.StartCoroutine(
                Routine2.Then(
                    2.5f,
                    Routine2.Func(() =>
                    {
                        BattleObjectPool.DeadlyUpdatePool.Return(deadly);
                    })
                )
            );
            return deadly;
        }

        // 盤面外の前面演出に使用する汎用エフェクトを生成

        // MainCamレイヤーに生成する場合
        public GameObject CreateBasicParticle_On_MainCam(BattleBasicParticle type, Vector3 location, float lifeTime = 1f)
        {
            // Pooled types come back without a LifeTime component; other types are clones that
            // destroy themselves after lifeTime when it is positive.
            var particle = _CreateBasicParticle(type, lifeTime);
            if (particle == null)
            {
                return null;
            }
            particle.transform.position = location;
            UnityUtils.SetLayer(particle.gameObject, 15);
            
            // An object without a ParticleSystem on its root is only activated instead of
            // restarted.
            var particleCmponent = particle.GetComponent<ParticleSystem>();
            if (particleCmponent != null)
            {
                PlayParticle(particleCmponent);
            }
            else
            {
                particle.SetActive(true);
            }

            // Only STAR is handed back to its pool here, lifeTime seconds after this call.
            switch (type)
            {
                case BattleBasicParticle.STAR:
                    UnityUtils.StartCoroutine(
                        Routine2.Then(
                            lifeTime,
                            Routine2.Func(() =>
                            {
                                BattleObjectPool.StarPool.Return(particleCmponent);
                            })
                        )
                    );
                    break;
                default:
                    break;
            }
            return particle;
        }

        // OverlayParticlesCameraレイヤーに生成する場合
        public GameObject CreateBasicParticle_On_OVLPCam(BattleBasicParticle type, Vector2 location, float lifeTime = 1f)
        {
            // Same flow as the MainCam variant, but the object is handed to OverlayParticlesCamera
            // with a 2D position instead of being positioned and relayered here.
            var go = _CreateBasicParticle(type, lifeTime);
            if (go == null)
            {
                return null;
            }

            OverlayParticlesCamera.AddGameObject(go, location);

            var particle = go.GetComponent<ParticleSystem>();
            if (particle != null)
            {
                PlayParticle(particle);
            }
            else
            {
                go.SetActive(true);
            }
            
            // Each pooled type returns to its own pool after lifeTime seconds: DMG as its
            // ParticleSystem component and the HP bar types as the GameObject, matching what each
            // pool's New returned in _CreateBasicParticle. Types not listed are template clones
            // removed by LifeTime.
            switch (type)
            {
                case BattleBasicParticle.DMG:
                    UnityUtils.StartCoroutine(
                        Routine2.Then(
                            lifeTime,
                            Routine2.Func(() =>
                            {
                                BattleObjectPool.DmgPool.Return(particle);
                            })
                        )
                    );
                    break;
                case BattleBasicParticle.HPBAR_POISON:
                    UnityUtils.StartCoroutine(
                        Routine2.Then(
                            lifeTime,
                            Routine2.Func(() =>
                            {
                                BattleObjectPool.HPPoisonPool.Return(go);
                            })
                        )
                    );
                    break;
                case BattleBasicParticle.HPBAR_HEAL:
                    UnityUtils.StartCoroutine(
                        Routine2.Then(
                            lifeTime,
                            Routine2.Func(() =>
                            {
                                BattleObjectPool.HPHealPool.Return(go);
                            })
                        )
                    );
                    break;
            }
            return go;
        }
        
        // Poolptionに登録されたBasicなパーティクルゲームオブジェクトを生成する
        private GameObject _CreateBasicParticle(BattleBasicParticle type, float lifeTime)
        {
            // The four pooled types return early, so the lifeTime argument and the ParticleSystem
            // check below apply only to types cloned from a registered template.
            switch (type)
            {
                case BattleBasicParticle.DMG:
                    return BattleObjectPool.DmgPool.New().gameObject;
                case BattleBasicParticle.STAR:
                    return BattleObjectPool.StarPool.New().gameObject;
                case BattleBasicParticle.HPBAR_POISON:
                    return BattleObjectPool.HPPoisonPool.New();
                case BattleBasicParticle.HPBAR_HEAL:
                    return BattleObjectPool.HPHealPool.New();
            }

            var particleFromBasic = GetBasicParticle(type);
            if (particleFromBasic == null)
            {
                return null;
            }

            var particle = Object.Instantiate(particleFromBasic.gameObject);
            if (particle == null)
            {
                return null;
            }
            
            // With a lifeTime of zero or less no LifeTime is added, and the caller is left to
            // destroy the clone.
            if (lifeTime > 0)
            {
                var life = particle.AddComponent<LifeTime>();
                life.Time = lifeTime;
            }
            
            var ps = particle.GetComponent<ParticleSystem>();
            if (ps == null)
            {
                UnityEngine.Debug.LogError($"particle type<<{type}>>'s not found.");
                return null;
            }
            return particle;
        }

        private ParticleSystem GetBasicParticle(BattleBasicParticle type)
        {
            // Returns null for a type never registered through RegisterBasicParticle, which makes
            // both Create methods return null for that type.
            if (!basicParticles.ContainsKey(type))
            {
                UnityEngine.Debug.LogError("オリジナルパーティクルが存在しない");
                return null;
            }

            return basicParticles[type];
        }

        private void DestroyBasicParticle(BattleBasicParticle type)
        {
            if (!basicParticles.ContainsKey(type))
            {
                return;
            }

            var particle = basicParticles[type];
            // Both the GameObject and the component are destroyed, and any exception is ignored so
            // the entry is still removed below.
            try
            {
                Object.Destroy(particle.gameObject);
                Object.Destroy(particle);
            }
            catch
            {
            }
            basicParticles.Remove(type);
        }

        //================================================================================
        // パーティクル制御
        //================================================================================
        // パーティクルを再生
        public static void PlayParticle(ParticleSystem particle, bool reqSync = false)
        {
            PlayParticle(particle, PARTICLE_CYCLE_TIME, reqSync);
        }

        // パーティクルを再生
        public static void PlayParticle(ParticleSystem particle, float cycletime, bool reqSync)
        {
            particle.gameObject.SetActive(true);
            // Stopping and clearing with children drops particles left over from an earlier play,
            // which matters for pooled objects that are reused.
            particle.Stop(true);
            particle.Clear(true);
            // Simulate with restart true rebuilds the state from zero and advances it by the given
            // seconds. With reqSync this is real time modulo cycletime, so systems started at
            // different moments line up in phase: cycletime 2 at 13.5 s gives 1.5 s. Without it
            // the system starts from the beginning.
            particle.Simulate((reqSync) ? (Time.realtimeSinceStartup % cycletime) : 0, true, true);
            particle.Play(true);
        }

        //================================================================================
        // 特殊パーティクル生成
        //================================================================================
        // スキルIDからFXIDを生成する
        public static string GetFxIdBySkill(ISkill skill, TrapComboStatusManager tcm)
        {
            // An active trap overrides the skill type and always gets "B_T1"; the && short-circuit
            // means tcm is consulted only for trap skills.
            if (skill.IsTrap && tcm.IsActiveTrap(skill))
            {
                return "B_T1";
            }

            // A null result means the skill has no board effect; several types show one only when
            // IsKeep is true.
            switch (skill.Type)
            {
                case SkillType.PROTECTION:
                    {
                        // A protection skill whose definition triggers on a flipped piece gets
                        // "B_PR_" followed by its protection type; any other protection gets
                        // "B_PR2_" with the same suffix.
                        var prefix = SkillUtils.IsPieceFlippedTrigger(skill.SkillDef) ? "B_PR_" : "B_PR2_";
                        return prefix + SkillUtils.GetProtectionType(skill.SkillDef);
                    }

                case SkillType.COUNTER:
                    // Trap counters get no id here; an active one has already received "B_T1"
                    // above.
                    return skill.IsTrap ? null : "B_CTR_" + SkillUtils.GetProtectionType(skill.SkillDef);

                case SkillType.BUFF:
                    return skill.IsKeep ? "B_BF" : null;

                case SkillType.DEBUFF:
                    return "B_DBF";

                case SkillType.POISON:
                    // The deadly id contains "B_PS_DEADLY", which makes ShowOnBoardFX take the
                    // object from DeadlyPoisonPools instead of loading an asset bundle.
                    return SkillUtils.IsDeadlyPoison(skill.SkillDef) ? "B_PS_DEADLY_1" : "B_PS";

                case SkillType.HEAL:
                    return skill.IsKeep ? "B_HL" : null;

                case SkillType.PARAM_CHANGE:
                    {
                        if (!skill.IsKeep)
                        {
                            return null;
                        }
                        // Only heal and poison parameter changes have an effect; any other changed
                        // type yields null.
                        var type = SkillUtils.GetSkillParamChangeType(skill);
                        switch (type)
                        {
                            case SkillType.HEAL:
                                return "B_EH_HEAL";

                            case SkillType.POISON:
                                return "B_EH_POISON";

                            default:
                                return null;
                        }
                    }

                case SkillType.UNDEAD:
                    return "B_UND";

                case SkillType.PENETRATE:
                    return skill.IsKeep ? "B_PEN" : null;

                case SkillType.CONFUSION:
                    return "B_CNF";

                case SkillType.CURSE:
                    return skill.IsKeep ? "B_CRS" : null;

                case SkillType.SUMMON:
                    return skill.IsKeep ? "B_SMN" : null;

                default:
                    return null;
            }
        }

        // 盤面エフェクトを生成
        // localPosにはrow,colを含めてはいけない
        public System.Collections.IEnumerator ShowOnBoardFX(string fxID, GameBoardCellView cell, Vector3 localPos, Vector3 localScale, Quaternion localRot, string skillUqId, bool noRegist = false)
        {
            // With noRegist nothing is recorded, so Has, GetBoardParticle and the
            // DestroyBoardParticle overloads never see this particle; it is reachable only through
            // its name or the cell's children.
            bool addToList = !noRegist;
            if (addToList && Has(skillUqId))
            {
                UnityEngine.Debug.LogError("重複した呼び出し:" + skillUqId);
                // A second call with an id already recorded is refused before anything is created,
                // so the first particle stays the only one for that id.
                yield break;
            }

            if (addToList)
            {
                // Recorded before the asset loads so a destroy request during loading finds the
                // id; DestroyBoardParticle then returns early because Particle is still null.
                RegisterBoardParticle(skillUqId, fxID, cell.Col, cell.Row);
            }

            GameObject particle;
            if (fxID.Contains("B_PS_DEADLY"))
            {
                // Deadly poison comes from a pool instead of the asset bundle and is given the
                // cell transform through Location as well as being parented below it.
                var poison = BattleObjectPool.DeadlyPoisonPools.New();
                var go = poison.gameObject;
                go.SetActive(true);
                poison.Location = cell.transform;
                particle = go;
            }
            else
            {
                var loader = AssetBundleUtils.LoadBattleSkillParticle(fxID);
                // パーティクル生成フレームまで待つ
                while (loader.keepWaiting)
                {
                    yield return null;
                }
                if (loader.error != null)
                {
                    UnityEngine.Debug.LogError($"盤面パーティクル<{fxID}>の生成に失敗\n{loader.error}");
                    // On a load error nothing is instantiated and the record registered above
                    // keeps a null Particle.
                    yield break;
                }
                var p = loader.GetAsset<GameObject>();
                particle = Object.Instantiate(p);
            }

            var t = particle.transform;
            // Setting the parent first makes the local values relative to the cell, which is why
            // localPos must not already include the cell's row and column.
            t.parent = cell.transform;
            t.localPosition = localPos;
            t.localScale = localScale;
            t.localRotation = localRot;

            particle.tag = Tags.BOARD_PARTICLE.ToString();
            particle.layer = 0;

            // GameObejctのpath末尾にスキルID（uqid）をつけて
            // 一意にDestroyできるようにする
            particle.name = $"{fxID}_{cell.Col},{cell.Row}_{skillUqId}";
            if (addToList)
            {
                // The record may be gone if it was removed while the asset loaded, for example by
                // DestroyActiveBoardParticleAll clearing the dictionary; the particle then stays
                // on the cell with no record and only the error is logged.
                if (ActiveBoardParticles.ContainsKey(skillUqId))
                {
                    ActiveBoardParticles[skillUqId].Particle = particle;
                }
                else
                {
                    UnityEngine.Debug.LogError($"パーティクルの登録に失敗: skillUqId:{skillUqId} particle:{particle.name}");
                }
            }

            var ps = particle.GetComponentsInChildren<ParticleSystem>();
            // Board effects are always played with phase sync, so effects of the same kind on
            // different cells run in step.
            ps.ToList().ForEach(p => { PlayParticle(p, true); });
        }

        private void RegisterBoardParticle(string skillUqId, string particleId, int col, int row)
        {
            // A duplicate keeps the first record and only logs a warning.
            if (Has(skillUqId))
            {
                UnityEngine.Debug.LogWarning($"{skillUqId} already registerd");
                return;
            }

            ActiveBoardParticles.Add(skillUqId, new ParticleInfo(skillUqId, particleId, col, row));
        }

        // 盤面上に生成した（生成する予定の）エフェクトを除外する
        public void DestroyBoardParticle(ILocation location)
        {
            // Every record on the cell is removed, whatever skill it belongs to; the list is
            // copied first because each removal changes ActiveBoardParticles.
            var guIds = ActiveBoardParticles.Values.Where(i => i.Col == location.Col && i.Row == location.Row).ToList();
            if (guIds.Count == 0)
            {
                return;
            }

            guIds.ForEach(DestroyBoardParticle);
        }

        // パーティクルを自身で除外する場合はこちら
        public void DestroyBoardParticle(string skillUqId)
        {
            if (!ActiveBoardParticles.ContainsKey(skillUqId))
            {
                // 生成が間に合わなかった場合はここに入ることがあるよ
                return;
            }

            DestroyBoardParticle(ActiveBoardParticles[skillUqId]);
        }

        private void DestroyBoardParticle(ParticleInfo pInfo)
        {
            // A record whose asset has not loaded yet is left in place, so ShowOnBoardFX can still
            // attach the particle when loading finishes.
            var particle = pInfo.Particle;
            if (particle == null)
            {
                // 生成が間に合わなかった場合はここに入ることがあるよ
                return;
            }

            // Deadly poison goes back to DeadlyPoisonPools as its DeadlyPoison component instead
            // of being destroyed, matching how ShowOnBoardFX took it from the pool.
            if (pInfo.ParticleId.Contains("B_PS_DEADLY_"))
            {
                BattleObjectPool.DeadlyPoisonPools.Return(particle.GetComponent<DeadlyPoison>());
            }
            else
            {
                Object.Destroy(particle.GetComponent<ParticleSystem>());
                Object.Destroy(particle);
            }

            // Removed by the record's own UqId, which lets the ILocation overload work from
            // records without knowing their keys.
            if (ActiveBoardParticles.ContainsKey(pInfo.UqId))
            {
                ActiveBoardParticles.Remove(pInfo.UqId);
            }
        }

        // プロパティアクセッサ
        public GameObject GetBoardParticle(string skillUqId)
        {
            // Null both for an unknown id and for a registered effect whose asset is still
            // loading.
            return !ActiveBoardParticles.ContainsKey(skillUqId) ? null : ActiveBoardParticles[skillUqId].Particle;
        }

        // すべてのパーティクル空エフェクトを除外する
        public void DestroyActiveBoardParticleAll()
        {
            if (ActiveBoardParticles != null)
            {
                // Keys are copied because DestroyBoardParticle removes entries; records without a
                // Particle survive that call, and Clear then drops them as well.
                ActiveBoardParticles.Keys.ToList().ForEach(DestroyBoardParticle);
                ActiveBoardParticles.Clear();
            }
        }

        // 汎用パーティクルを使用する場合はこのメソッドでデストロイする
        public void DestroyBasicParticleAll()
        {
            if (basicParticles != null)
            {
                // Destroys every template object; afterwards both Create methods return null for
                // non-pooled types until templates are registered again.
                basicParticles.Keys.ToList().ForEach(DestroyBasicParticle);
                basicParticles.Clear();
            }
        }

        private void DestroyAll()
        {
            DestroyActiveBoardParticleAll();
            DestroyBasicParticleAll();
        }

        public static void Destroy()
        {
            if (Instance == null)
            {
                return;
            }

            // Objects currently lent out by the Create methods for basic effects are not touched;
            // their own timers still return them.
            Instance.DestroyAll();
        }
    }

    /// <summary>
    /// パーティクル情報をまとめたクラス
    /// </summary>
    public class ParticleInfo
    {
        /// <summary>
        /// Particle stays null until ShowOnBoardFX attaches the spawned object, and JsonIgnore
        /// keeps that GameObject out of Json.NET serialization, leaving only the ids and the cell
        /// position.
        /// </summary>
        public ParticleInfo(string uqid, string particleId, int col, int row)
        {
            UqId = uqid;
            Col = col;
            Row = row;
            ParticleId = particleId;
        }

        /// <summary>
        /// パーティクル
        /// </summary>
        [JsonIgnore]
        public GameObject Particle { get; set; }

        /// <summary>
        /// ユニークID
        /// </summary>
        public string UqId { get; set; }

        /// <summary>
        /// 列
        /// </summary>
        public int Col { get; set; }

        /// <summary>
        /// 行
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// パーティクルID
        /// </summary>
        public string ParticleId { get; set; }
    }
}
