/*
 * Spawns, plays and tracks Unity particle effects for a battle board through one static instance.
 * Basic effects come either from object pools (DMG, STAR) or from template ParticleSystems
 * registered per BattleBasicParticle and cloned on demand. Board effects are loaded by string id,
 * parented to a cell and recorded in ActiveBoardParticles under a skill's unique id, so they can
 * later be destroyed by id or by cell. GetFxIdBySkill maps a skill to the id that ShowOnBoardFX
 * expects, each creation path restarts its systems through PlayParticle, and Destroy tears down
 * both registries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Presentations {
    
    public class ParticleManager {
        /// <summary>
        /// Templates keyed by type. Only the first registration for a type is kept, and entries are
        /// cloned rather than played directly.
        /// </summary>
        private readonly Dictionary<BattleBasicParticle, ParticleSystem> basicParticles;

        /// <summary>
        /// Private, so the instance made by the static constructor is the only one.
        /// </summary>
        private ParticleManager() {
            this.ActiveBoardParticles = new Dictionary<string, ParticleInfo>();
            this.basicParticles = new Dictionary<BattleBasicParticle, ParticleSystem>();
        }

        public static ParticleManager Instance { get; private set; }
        /// <summary>
        /// Board effects keyed by skill unique id. An entry is added before its GameObject exists
        /// and receives Particle once loading finishes.
        /// </summary>
        public Dictionary<string, ParticleInfo> ActiveBoardParticles { get; private set; }

        public bool Has(string skillUqId) {
            return this.ActiveBoardParticles.ContainsKey(skillUqId);
        }

        public bool Has(BattleBasicParticle type) {
            return this.basicParticles.ContainsKey(type);
        }

        public void RegisterBasicParticle(BattleBasicParticle type, ParticleSystem particle) {
            if (this.Has(type)) {
                return;
            }

            if (this.basicParticles.ContainsKey(type)) {
                return;
            }

            // Keeps the template from playing when activated; the visible effects are the clones
            // made in _CreateBasicParticle.
            particle.playOnAwake = false;
            this.basicParticles.Add(type, particle);
        }

        public void UnRegisterBasicParticle(BattleBasicParticle type) {
            if (!this.Has(type)) {
                return;
            }

            this.basicParticles.Remove(type);
        }

        /// <summary>
        /// Takes an object from DeadlyUpdatePool, places it 2 units above location in local space,
        /// plays every child ParticleSystem and hands it back to the pool after 2.5 seconds.
        /// Returns null when the pool yields nothing, and the returned object belongs to the pool
        /// again after that delay.
        /// </summary>
        public static GameObject CreateDeadlyUpdateParticle(Transform location) {

            var deadly = BattleObjectPool.DeadlyUpdatePool.New();
            if (deadly == null) return null;

            deadly.transform.parent = location;
            deadly.transform.localPosition = new Vector3(0, 2.0f, 0);
            deadly.transform.localScale = Vector3.one;
            deadly.transform.localRotation = Quaternion.identity;
            deadly.SetActive(true);

            var ps = deadly.GetComponentsInChildren<ParticleSystem>();
            ps.ToList().ForEach(p => ParticleManager.PlayParticle(p));

            UnityUtils.StartCoroutine(Routine2.Then(2.5f, Routine2.Func(() =>
            {
                BattleObjectPool.DeadlyUpdatePool.Return(deadly);
            })));

            return deadly;
        }

        /// <summary>
        /// World-space variant that places the effect at location on layer 15 and plays it. A STAR
        /// comes from its pool and goes back after 1 second whatever lifeTime says.
        /// </summary>
        public ParticleSystem CreateBasicParticle3D(BattleBasicParticle type, Vector3 location, float lifeTime=1f) {

            var particle = this._CreateBasicParticle(type, lifeTime);
            if (particle == null) return null;

            particle.transform.position = location;
            particle.gameObject.SetLayer(15);

            ParticleManager.PlayParticle(particle);

            if (type == BattleBasicParticle.STAR) {
                UnityUtils.StartCoroutine(Routine2.Then(1, Routine2.Func(() =>
                {
                    BattleObjectPool.StarPool.Return(particle);
                })));
            }

            return particle;
        }

        /// <summary>
        /// Screen-space variant that hands the effect to OverlayParticlesCamera at location instead
        /// of setting a world position. A DMG comes from its pool and is returned after 1.0 second.
        /// </summary>
        public ParticleSystem CreateBasicParticle2D(BattleBasicParticle type, Vector2 location, float lifeTime=1f) {

            var particle = this._CreateBasicParticle(type, lifeTime);
            if (particle == null) return null;

            OverlayParticlesCamera.AddGameObject(particle.gameObject, location);

            ParticleManager.PlayParticle(particle);

            if (type == BattleBasicParticle.DMG) {
                UnityUtils.StartCoroutine(Routine2.Then(1.0f, Routine2.Func(() =>
                {
                    BattleObjectPool.DmgPool.Return(particle);
                })));
            }

            return particle;
        }

        /// <summary>
        /// Pooled types return straight from their pool, so lifeTime only applies to types cloned
        /// from a registered template. Returns null if the template is missing, the clone fails or
        /// the clone has no ParticleSystem on its root.
        /// </summary>
        private ParticleSystem _CreateBasicParticle(BattleBasicParticle type, float lifeTime) {

            switch (type) {
                case BattleBasicParticle.DMG:
                    return BattleObjectPool.DmgPool.New();
                case BattleBasicParticle.STAR:
                    return BattleObjectPool.StarPool.New();
            }

            var basicParticle = this.GetBasicParticle(type);
            if (basicParticle == null) {
                return null;
            }

            var instance = GameObject.Instantiate(basicParticle.gameObject);
            if (instance == null) {
                return null;
            }

            // With lifeTime 0 or less no LifeTime component is attached; the default of 1f
            // attaches one with Time 1.
            if (lifeTime > 0)
            {
                var lt = instance.AddComponent<LifeTime>();
                lt.Time = lifeTime;
            }

            var particle = instance.GetComponent<ParticleSystem>();
            if(particle == null) {
                Debug.LogError(string.Format("particle type<<{0}>>'s not found.", type));
                return null;
            }

            return particle;

        }

        /// <summary>
        /// Logs an error and returns null when no template is registered for type.
        /// </summary>
        private ParticleSystem GetBasicParticle(BattleBasicParticle type) {

            if (!this.basicParticles.ContainsKey(type)) {
                Debug.LogError("オリジナルパーティクルが存在しない");
                return null;
            }

            return this.basicParticles[type];
        }

        /// <summary>
        /// Destroys the template's GameObject and component, ignoring any exception, then drops the
        /// entry even if destruction threw.
        /// </summary>
        private void DestroyBasicParticle(BattleBasicParticle type) {

            if (!this.basicParticles.ContainsKey(type)) {
                return;
            }

            var particle = this.basicParticles[type];

            try
            {
                UnityEngine.Object.Destroy(particle.gameObject);
                UnityEngine.Object.Destroy(particle);
            }
            catch
            {
            }

            this.basicParticles.Remove(type);
        }

        /// <summary>
        /// Restarts particle and its children from a cleared state: activate, stop, clear,
        /// simulate, then play. With reqSync the restart simulates realtimeSinceStartup seconds, so
        /// systems started at different moments are positioned as if they began at startup and stay
        /// in step; otherwise they start from time 0.
        /// </summary>
        public static void PlayParticle(ParticleSystem particle, bool reqSync = false) {
            particle.gameObject.SetActive(true);
            particle.Stop(true);
            particle.Clear(true);
            particle.Simulate(reqSync ? Time.realtimeSinceStartup : 0, true, true);
            particle.Play(true);
        }

        /// <summary>
        /// Returns the board effect id for a skill, or null when it should show none. Trap skills
        /// on the player's turn get "B_T1" before the type is checked. For example, a non-trap
        /// PROTECTION whose SkillDef is a piece-flipped trigger gives "B_PR_" followed by its
        /// protection type; otherwise the prefix is "B_PR2_".
        /// </summary>
        public static string GetFxIdBySkill(ISkill skill, bool isPlayersTurn) {

            if (skill.IsTrap && isPlayersTurn) {
                return "B_T1";
            }

            switch( skill.Type ) {
                case SkillType.PROTECTION:
                    var pId = SkillUtils.IsPieceFlippedTrigger(skill.SkillDef) ? "B_PR_" : "B_PR2_";
                    return pId + SkillUtils.GetProtectionType(skill.SkillDef);

                case SkillType.COUNTER:
                    // Counter traps show nothing here; only the player's-turn trap case above
                    // gives them an id.
                    return skill.IsTrap ? null : "B_CTR_" + SkillUtils.GetProtectionType(skill.SkillDef);

                // BUFF, HEAL and PENETRATE give an id only while the skill IsKeep.
                case SkillType.BUFF :
                    return (skill.IsKeep) ? "B_BF" : (string)null;

                case SkillType.DEBUFF :
                    return "B_DBF";

                case SkillType.POISON :
                    return SkillUtils.IsDeadlyPoison(skill.SkillDef) ? "B_PS_DEADLY_1" : "B_PS";

                case SkillType.HEAL :
                    return (skill.IsKeep) ? "B_HL" : (string)null;

                // Kept PARAM_CHANGE skills give an id only when their board filter targets HEAL or
                // POISON.
                case SkillType.PARAM_CHANGE :
                    if (!skill.IsKeep) {
                        return null;
                    }
                    var filter= SkillUtils.GetHasSkillOnBoardFilter(skill);
                    if (filter == null) {
                        return null;
                    }

                    switch (filter.TargetSkillType) {
                        case SkillType.HEAL:
                            return "B_EH_HEAL";
                        case SkillType.POISON:
                            return "B_EH_POISON";
                        default:
                            return null;
                    }

                case SkillType.UNDEAD :
                    return "B_UND";

                case SkillType.PENETRATE :
                    return skill.IsKeep ? "B_PEN" : (string)null;
            }
            return null;
        }

        /// <summary>
        /// Coroutine that creates a board effect under cell and, unless noRegist, records it under
        /// skillUqId. The entry is registered before the possibly slow asset load, so a second call
        /// for the same id during loading is rejected as a duplicate. Deadly poison ids take a
        /// pooled DeadlyPoison whose Location is the cell; other ids load an asset bundle and
        /// instantiate it. The transform values are local to the cell.
        /// </summary>
        public IEnumerator ShowOnBoardFX(string fxID, GameBoardCellView cell, Vector3 localPos, Vector3 localScale, Quaternion localRot, string skillUqId, bool noRegist = false) {

            var register = !noRegist;
            if (register && this.Has(skillUqId)) {
                Debug.LogError("重複した呼び出し:" + skillUqId);
                yield break;
            }

            if (register) {
                this.RegisterBoardParticle(skillUqId, fxID, cell.Col, cell.Row);
            }

            GameObject instance;
            if (fxID.Contains("B_PS_DEADLY")) {
                var p = BattleObjectPool.DeadlyPoisonPools.New();
                var poisonObject = p.gameObject;
                poisonObject.SetActive(true);
                p.Location = cell.transform;
                instance = poisonObject;
            }
            else {
                var op = AssetBundleUtils.LoadBattleSkillParticle(fxID);
                while (op.keepWaiting) {
                    yield return null;
                }
                if (op.error != null) {
                    Debug.LogError(string.Format("盤面パーティクル<{0}>の生成に失敗\n{1}", fxID, op.error));
                    yield break;
                }
                var asset = op.GetAsset<GameObject>();
                instance = (GameObject)GameObject.Instantiate(asset);
            }

            var tr = instance.transform;
            tr.parent = cell.transform;
            tr.localPosition = localPos;
            tr.localScale = localScale;
            tr.localRotation = localRot;
            instance.tag = Tags.BOARD_PARTICLE.ToString();
            instance.layer = 0;
            // For example, fxID B_HL at column 3, row 4 with id s1 is named B_HL_3,4_s1.
            instance.name = string.Format("{0}_{1},{2}_{3}", fxID, cell.Col, cell.Row, skillUqId);

            // Attaches the GameObject to the entry registered earlier, which DestroyBoardParticle
            // needs in order to find and remove it.
            if (register) {
                if (this.ActiveBoardParticles.ContainsKey(skillUqId)) {
                    this.ActiveBoardParticles[skillUqId].Particle = instance;
                }
                else {
                    Debug.LogError(string.Format("パーティクルの登録に失敗: skillUqId:{0} particle:{1}", skillUqId, instance.name));
                }
            }

            var ps = instance.GetComponentsInChildren<ParticleSystem>();
            // reqSync keeps all board effects in step regardless of when each was loaded.
            ps.ToList().ForEach(p => ParticleManager.PlayParticle(p, reqSync: true));

            yield break;
        }

        /// <summary>
        /// Adds an entry with no Particle yet; a repeated id only logs a warning.
        /// </summary>
        private void RegisterBoardParticle(string skillUqId, string particleId, int col, int row) {
            if (this.Has(skillUqId)) {
                Debug.LogWarning(string.Format("{0} already registerd", skillUqId));
                return;
            }
            this.ActiveBoardParticles.Add(skillUqId, new ParticleInfo(skillUqId, particleId, col, row));
        }

        public void DestroyBoardParticle(ILocation location) {

            // ToList copies the matches first because each destroy removes its entry from the
            // dictionary being searched.
            var infos = this.ActiveBoardParticles.Values.Where(i => i.Col == location.Col && i.Row == location.Row).ToList();
            if (infos.Count == 0) {
                return;
            }

            infos.ForEach(this.DestroyBoardParticle);
        }

        public void DestroyBoardParticle(string skillUqId) {
            if (!this.ActiveBoardParticles.ContainsKey(skillUqId)) {
                return;
            }
            this.DestroyBoardParticle(this.ActiveBoardParticles[skillUqId]);
        }

        /// <summary>
        /// Entries whose Particle is still null are left in place. Deadly poison goes back to its
        /// pool via its DeadlyPoison component; anything else has its ParticleSystem and GameObject
        /// destroyed.
        /// </summary>
        private void DestroyBoardParticle(ParticleInfo pInfo) {
            var particle = pInfo.Particle;
            if (particle == null) {
                return;
            }

            if (pInfo.ParticleId.Contains("B_PS_DEADLY_")) {
                BattleObjectPool.DeadlyPoisonPools.Return(particle.GetComponent<DeadlyPoison>());
            }
            else {
                UnityEngine.Object.Destroy(particle.GetComponent<ParticleSystem>());
                UnityEngine.Object.Destroy(particle);
            }

            if (this.ActiveBoardParticles.ContainsKey(pInfo.UqId)) {
                this.ActiveBoardParticles.Remove(pInfo.UqId);
            }
        }

        public GameObject GetBoardParticle(string skillUqId) {
            return this.ActiveBoardParticles.ContainsKey(skillUqId) ? this.ActiveBoardParticles[skillUqId].Particle : null;
        }

        /// <summary>
        /// Iterates over a copy of the keys because each destroy removes an entry. Clear then drops
        /// any entries left behind because they had no Particle.
        /// </summary>
        public void DestroyActiveBoardParticleAll() {
            if (this.ActiveBoardParticles != null) {
                this.ActiveBoardParticles.Keys.ToList().ForEach(this.DestroyBoardParticle);
                this.ActiveBoardParticles.Clear();
            }
        }

        /// <summary>
        /// Same copy-then-clear pattern for the templates.
        /// </summary>
        public void DestroyBasicParticleAll() {
            if (this.basicParticles != null) {
                this.basicParticles.Keys.ToList().ForEach(this.DestroyBasicParticle);
                this.basicParticles.Clear();
            }
        }

        private void DestroyAll() {
            this.DestroyActiveBoardParticleAll();
            this.DestroyBasicParticleAll();
        }

        /// <summary>
        /// Empties both registries but keeps Instance, so the manager can be reused afterwards.
        /// </summary>
        public static void Destroy() {
            if (ParticleManager.Instance == null) {
                return;
            }
            ParticleManager.Instance.DestroyAll();
        }

        /// <summary>
        /// Creates the single instance when the type is first used.
        /// </summary>
        static ParticleManager() {
            ParticleManager.Instance = new ParticleManager();
        }
    }

    /// <summary>
    /// Records a board effect's skill id, effect id and cell so it can be found by id or by cell.
    /// </summary>
    public class ParticleInfo {
        public ParticleInfo(string uqid, string particleId, int col, int row) {
            this.UqId = uqid;
            this.Col = col;
            this.Row = row;
            this.ParticleId = particleId;
        }

        /// <summary>
        /// Excluded from JSON serialization, so a serialized ParticleInfo carries only its id,
        /// effect id and cell.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public GameObject Particle { get; set; }

        public string UqId { get; set; }
        public int Col { get; set; }
        public int Row { get; set; }
        public string ParticleId { get; set; }
    }
}
