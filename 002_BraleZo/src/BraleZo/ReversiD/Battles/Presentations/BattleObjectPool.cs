/*
 * Builds and tears down the reusable view objects a battle needs: board cells, pieces, characters,
 * particle effects, status displays and the end-of-wave banners. Initialize chains one step per
 * pool. Most steps load a template, either an embedded resource or a battle particle from an asset
 * bundle, build the pool with a factory that clones that template, and often pre-create instances.
 * The final step of the chain sets IsInitialized. Each pool property stays null until its step has
 * run. Destroy empties every pool and destroys the kept templates, and it must run before
 * Initialize can build the pools again.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BraleZo.ReversiD.AssetBundles;
using Object = UnityEngine.Object;

namespace BraleZo.ReversiD.Battles.Presentations
{
    /// <summary>
    /// Static, so every pool and template is shared process-wide state; only this class can set the
    /// pool properties, through their private setters.
    /// </summary>
    public static class BattleObjectPool
    {
        /// <summary>
        /// Sizes passed as the first argument to each pool's constructor; the cell, particle,
        /// charge and attack-display pools also pre-create exactly this many instances, while
        /// pieces and characters pre-create more as battleTotal grows.
        /// </summary>
        private const int LENGTH_CELL = 72;
        private const int LENGTH_PIECE = 36;
        private const int LENGTH_CHARA = 25;
        private const int LENGTH_DMG = 15;
        private const int LENGTH_STAR = 10;
        private const int LENGTH_FB = 10;
        private const int LENGTH_DEADLYPOISON = 5;
        private const int LENGTH_DEADLYUPDATE = 5;
        private const int LENGTH_CONFUSION = 4;
        private const int LENGTH_CONFUSIONMINI = 4;
        private const int LENGTH_CHARGEVIEW = 4;
        private const int LENGTH_CURSE = 4;
        private const int LENGTH_ATKDISP = 2;
        private const int LENGTH_HPBAR_EFFECT = 2;
        private const int LENGTH_WAVE_DISPLAY = 1;

        /// <summary>
        /// Templates that stay alive after their pool is built, so Destroy can remove them; the
        /// curse, HP-bar and banner templates are locals destroyed as soon as their pool exists.
        /// </summary>
        private static GameObject particle_dmg;
        private static GameObject particle_star;
        private static GameObject particle_fb;
        private static GameObject particle_deadly_poison;
        private static GameObject particle_deadly_update;
        /// <summary>
        /// These two hold a pair of objects each and are torn down through their own Destroy method
        /// rather than Object.Destroy.
        /// </summary>
        private static ConfusionParticle particle_confusion;
        private static ConfusionParticle particle_confusion_mini;
        private static GameObject particle_charge;
        private static GameObject particle_charge_max;

        /// <summary>
        /// Set only by the last step of the Initialize chain and cleared at the start of Destroy,
        /// so a chain that stops partway leaves it false.
        /// </summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Each property is null until its Initialize step runs and again after Destroy; apart from
        /// the win banner, the banner pools are built for one mode only, so some of them stay null
        /// after Initialize.
        /// </summary>
        public static ObjectPool<GameBoardCellView> CellPool { get; private set; }
        public static ObjectPool<GameChara> CharaPool { get; private set; }
        public static ObjectPool<GamePiece> PiecePool { get; private set; }
        public static ObjectPool<ParticleSystem> DmgPool { get; private set; }
        public static ObjectPool<ParticleSystem> StarPool { get; private set; }
        public static ObjectPool<FireBall> FBPool { get; private set; }
        public static ObjectPool<DeadlyPoison> DeadlyPoisonPools { get; private set; }
        public static ObjectPool<GameObject> DeadlyUpdatePool { get; private set; }
        public static ObjectPool<ConfusionParticle> ConfusionPool { get; private set; }
        public static ObjectPool<ConfusionParticle> ConfusionMiniPool { get; private set; }
        public static ObjectPool<ChargeView> ChargeViewPool { get; private set; }
        public static ObjectPool<CurseDisplay> CursePool { get; private set; }
        public static ObjectPool<CurseDisplay> CurseMiniPool { get; private set; }
        public static ObjectPool<ATKDisplay> ATKDispPool { get; private set; }
        public static ObjectPool<GameObject> HPPoisonPool { get; private set; }
        public static ObjectPool<GameObject> HPHealPool { get; private set; }
        public static ObjectPool<GameObject> WaveDispExtraBattlePool { get; private set; }
        public static ObjectPool<GameObject> WaveDispFinalBattlePool { get; private set; }
        public static ObjectPool<GameObject> WaveDispWinPool { get; private set; }
        public static ObjectPool<GameObject> WaveDispLosePool { get; private set; }
        public static ObjectPool<GameObject> WaveDispStageClearPool { get; private set; }
        public static ObjectPool<GameObject> WaveDispGameOverPool { get; private set; }

		/// <summary>
		/// Returns a routine for the caller to drive; the iterator steps do no work until the
		/// returned enumerator is advanced. battleTotal scales the piece and character prefill, and
		/// isPvE picks which result banners get pools.
		/// </summary>
		public static IEnumerator Initialize(int battleTotal, bool isPvE = false)
        {
            // When already initialized, an empty routine is returned and both arguments are
            // ignored, so changing mode or battle count requires Destroy first.
            if (IsInitialized)
            {
                return Routine2.Empty();
            }

            // Steps are handed to Routine2.Serial in this order, with the flag-setting step last.
            // The PvE branch adds extra-battle, final-battle, stage-clear and game-over banners,
            // the other branch adds only the lose banner, and the win banner is built in both.
            return Routine2.Serial(
                InitializeCellPool(),
                InitializePiecePool(battleTotal),
                InitializeCharaPool(battleTotal),
                InitializeDmgPool(),
                InitializeStarPool(),
                InitializeFBPool(),
                InitializeDeadlyPoisonPool(),
                InitializeDeadlyUpdatePool(),
                InitializeConfusionPool(),
                InitializeConfusionMiniPool(),
                InitializeChargeViewPool(),
                InitializeCursePool(),
                InitializeCurseMiniPool(),
                InitializeATKDispPool(),
                InitializeHPPoisonPool(),
                InitializeHPHealPool(),
                InitializeWaveDispWinPool(),
                isPvE ? Routine2.Serial( InitializeWaveDispExtraBattlePool(),
                InitializeWaveDispFinalBattlePool(),
                InitializeWaveDispStageClearPool(),
                InitializeWaveDispGameOverPool() ) : Routine2.Empty(),
                isPvE ? Routine2.Empty() : InitializeWaveDispLosePool(),
                Routine2.Func(() => IsInitialized = true)
            );
        }

        /// <summary>
        /// Destroys every pool and retained template and nulls their references so a later
        /// Initialize can rebuild them.
        /// </summary>
        public static void Destroy()
        {
            // Nothing is torn down unless the Initialize chain reached its final step; pools built
            // by a chain that stopped earlier are left as they are.
            if (!IsInitialized)
            {
                return;
            }

            // Cleared before teardown begins; once this method returns, a new Initialize call
            // rebuilds every pool.
            IsInitialized = false;

            // These pools are created in every mode, so they are destroyed without a null check.
            CellPool.Destroy();
            CellPool = null;

            PiecePool.Destroy();
            PiecePool = null;

            CharaPool.Destroy();
            CharaPool = null;

            DmgPool.Destroy();
            DmgPool = null;

            StarPool.Destroy();
            StarPool = null;

            FBPool.Destroy();
            FBPool = null;

            DeadlyPoisonPools.Destroy();
            DeadlyPoisonPools = null;

            DeadlyUpdatePool.Destroy();
            DeadlyUpdatePool = null;

            ConfusionPool.Destroy();
            ConfusionPool = null;

            ConfusionMiniPool.Destroy();
            ConfusionMiniPool = null;

            ChargeViewPool.Destroy();
            ChargeViewPool = null;

            CursePool.Destroy();
            CursePool = null;

            CurseMiniPool.Destroy();
            CurseMiniPool = null;

            ATKDispPool.Destroy();
            ATKDispPool = null;

            HPPoisonPool.Destroy();
            HPPoisonPool = null;

            HPHealPool.Destroy();
            HPHealPool = null;

            WaveDispWinPool.Destroy();
            WaveDispWinPool = null;

            // The lose banner pool exists only outside PvE and the next four only in PvE, so each
            // one is checked before it is destroyed.
            if (WaveDispLosePool != null)
                WaveDispLosePool.Destroy();
            WaveDispLosePool = null;

            if ( WaveDispStageClearPool != null )
                WaveDispStageClearPool.Destroy();
            WaveDispStageClearPool = null;

            if ( WaveDispExtraBattlePool != null )
                WaveDispExtraBattlePool.Destroy();
            WaveDispExtraBattlePool = null;

            if( WaveDispFinalBattlePool != null)
                WaveDispFinalBattlePool.Destroy();
            WaveDispFinalBattlePool = null;

            if (WaveDispGameOverPool != null)
                WaveDispGameOverPool.Destroy();
            WaveDispGameOverPool = null;

			// Templates are destroyed after their pools; the curse, HP-bar and banner templates
			// were already destroyed during Initialize and have no field here.
			Object.Destroy( particle_dmg );
			particle_dmg = null;
			Object.Destroy( particle_star );
			particle_star = null;
			Object.Destroy( particle_fb );
			particle_fb = null;
			Object.Destroy( particle_deadly_poison );
			particle_deadly_poison = null;
			Object.Destroy( particle_deadly_update );
			particle_deadly_update = null;
			// Confusion templates go through ConfusionParticle.Destroy and are guarded against
			// null, unlike the Object.Destroy calls around them.
			if (particle_confusion != null )
				particle_confusion.Destroy();
			particle_confusion = null;
			if ( particle_confusion_mini != null )
				particle_confusion_mini.Destroy();
			particle_confusion_mini = null;
			Object.Destroy( particle_charge );
			particle_charge = null;
			Object.Destroy( particle_charge_max );
			particle_charge_max = null;
        }

        /// <summary>
        /// Board cell views need no loaded asset; the factory builds empty views named from the
        /// index, so index 0 gives "Cell_1".
        /// </summary>
        private static IEnumerator InitializeCellPool()
        {
            CellPool = new ObjectPool<GameBoardCellView>(
                LENGTH_CELL,
                "cellView",
                i => GameBoardFactory.CreateEmptyCellView(string.Format("Cell_{0}", i + 1)),
                cell => cell.Reset(),
                cell => { },
                Object.Destroy
            );

            // ToList forces the lazy Select to run; without it, New would never be called and no
            // cells would be pre-created. Range(1, 72) makes 72 calls, and the index values
            // themselves are unused. ReturnAll then hands the pre-created cells back to the pool.
            Enumerable.Range(1, LENGTH_CELL).Select(i => CellPool.New()).ToList();
            CellPool.ReturnAll();
            yield break;
        }

        /// <summary>
        /// Pieces are built by GameBoardFactory like cells, but the prefill grows with the number
        /// of battles.
        /// </summary>
        private static IEnumerator InitializePiecePool(int battleTotal)
        {
            PiecePool = new ObjectPool<GamePiece>(
                LENGTH_PIECE,
                "pieces",
                i => GameBoardFactory.CreateGamePiece(string.Format("Piece_{0}", i + 1)),
                piece => piece.Reset(),
                piece => { },
                Object.Destroy
            );

            // Eight extra per battle beyond the first: battleTotal 1 gives 36, battleTotal 3 gives
            // 36 + 2 * 8 = 52, and battleTotal 0 gives 28, fewer than the constructor size.
            int length = LENGTH_PIECE + ( battleTotal - 1 ) * 8;
            Enumerable.Range(1, length).Select(i => PiecePool.New()).ToList();
            PiecePool.ReturnAll();
            yield break;
        }

        /// <summary>
        /// Same shape as the piece pool, with names like "Chara1" (no underscore) and the
        /// character's own reset action.
        /// </summary>
        private static IEnumerator InitializeCharaPool(int battleTotal)
        {
            CharaPool = new ObjectPool<GameChara>(
                LENGTH_CHARA,
                "charas",
                i => GameBoardFactory.CreateChara(string.Format("Chara{0}", i+1)),
                chara => { chara.Reset(); },
                chara => { },
                Object.Destroy
            );

            // Same growth rule from a base of 25: battleTotal 3 gives 25 + 16 = 41.
            // Enumerable.Range throws if the result is negative, which happens from battleTotal -3
            // downward.
            int length = LENGTH_CHARA + ( battleTotal - 1 ) * 8;
            Enumerable.Range(1, length).Select(i => CharaPool.New()).ToList();
            CharaPool.ReturnAll();
            yield break;
        }

        /// <summary>
        /// Damage hit particles come from embedded resources through a loader that returns the
        /// prefab directly, so this step has no yield return.
        /// </summary>
        private static IEnumerator InitializeDmgPool()
        {
            var dmgPrefab = BattleEmbededResourceLoader.Load<GameObject>(BattleEmbededResource.Dmg);
            // CreateParticle turns the prefab into the template instance that ParticleFactory
            // clones; the star and fireball steps pass the same two numeric arguments.
            particle_dmg = UnityUtils.CreateParticle(dmgPrefab, 16, 0);

            // The reset action only deactivates the instance's GameObject; nothing else about the
            // particle is restored.
            DmgPool = new ObjectPool<ParticleSystem>(
                LENGTH_DMG,
                "dmgParticles",
                ParticleFactory( particle_dmg, "DMG" ),
                dmg => { dmg.gameObject.SetActive(false); },
                dmg => { },
                Object.Destroy
            );
            // Clones are made while the template is still active, so each one starts in the
            // template's state at that moment.
            Enumerable.Range(1, LENGTH_DMG).Select(i => DmgPool.New()).ToList();
            DmgPool.ReturnAll();
            // The template is deactivated only after the prefill, then given to SetHierarchy as
            // its ParticleSystem component.
            particle_dmg.SetActive(false);
            DmgPool.SetHierarchy(particle_dmg.GetComponent<ParticleSystem>());
            yield break;
        }

        /// <summary>
        /// Same pattern as the damage pool, for the star particle, with instances named "Star1",
        /// "Star2" and so on.
        /// </summary>
        private static IEnumerator InitializeStarPool()
        {
            var starPrefab = BattleEmbededResourceLoader.Load<GameObject>(BattleEmbededResource.Star);
            particle_star = UnityUtils.CreateParticle(starPrefab, 16, 0);

            StarPool = new ObjectPool<ParticleSystem>(
                LENGTH_STAR,
				"star",
                ParticleFactory( particle_star, "Star" ),
                dmg => { dmg.gameObject.SetActive(false); },
                dmg => { },
                Object.Destroy
            );
			Enumerable.Range(1, LENGTH_STAR).Select(i => StarPool.New()).ToList();
			StarPool.ReturnAll();
            particle_star.SetActive(false);
            StarPool.SetHierarchy(particle_star.GetComponent<ParticleSystem>());
            yield break;
        }

        /// <summary>
        /// Fireball pool. Unlike the damage and star pools, it also registers a shared sub-particle
        /// before it builds the main template.
        /// </summary>
        private static IEnumerator InitializeFBPool()
        {
            var subPrefab = BattleEmbededResourceLoader.Load<GameObject>(BattleEmbededResource.fbsub);
            var sub = UnityUtils.CreateParticle(subPrefab, 16, 0);

            // The sub-particle is handed to ParticleManager under FIREBALL_SUB as one shared
            // instance, not cloned per fireball.
            ParticleManager.Instance.RegisterBasicParticle(
                    BattleBasicParticle.FIREBALL_SUB,
                    sub.GetComponent<ParticleSystem>());

            var fbPrefab = BattleEmbededResourceLoader.Load<GameObject>(BattleEmbededResource.FireBall);
            particle_fb = UnityUtils.CreateParticle(fbPrefab, 16, 0);

            // FireballFactory adds a new FireBall component to each clone, so the pooled component
            // is created at clone time.
            FBPool = new ObjectPool<FireBall>(
                LENGTH_FB,
                "fireball",
                FireballFactory(particle_fb, "FireBall"),
                dmg => { dmg.gameObject.SetActive(false); },
                dmg => { },
                Object.Destroy
            );
            Enumerable.Range(1, LENGTH_FB).Select(i => FBPool.New()).ToList();
            FBPool.ReturnAll();
            // The sub-particle is parented under the template only after the prefill, so the
            // clones made above do not carry their own copy of it; Instantiate copies a template's
            // children.
            sub.transform.parent = particle_fb.transform;
            // The template itself is moved under the pool's container before it is deactivated.
            particle_fb.transform.parent = FBPool.Container.transform;
            particle_fb.SetActive(false);
            FBPool.SetHierarchy(particle_fb.GetComponent<FireBall>());
            yield break;
        }

        /// <summary>
        /// Deadly poison particle loaded from the battle skill bundle; the coroutine waits for that
        /// load before it builds anything.
        /// </summary>
        private static IEnumerator InitializeDeadlyPoisonPool()
        {
            var BundleLoader = AssetBundleLoadAssetOperation.Null;
			const string name = @"B_PS_DEADLY_2";
			// The assignment inside yield return stores the operation and yields it in one step,
			// so GetAsset below runs only after this coroutine is resumed.
			yield return BundleLoader = AssetBundleUtils.LoadBattleSkillParticle( name  );
			particle_deadly_poison = UnityEngine.Object.Instantiate( BundleLoader.GetAsset<GameObject>(), Vector3.zero , Quaternion.identity ) as GameObject;
			// The component is added to the template before any clone exists, so every instance
			// copies it and DeadlyPoisonFactory can fetch it with GetComponent instead of adding
			// one.
			particle_deadly_poison.AddComponent<DeadlyPoison>();

            // Clones are named "B_PS_DEADLY1" and up. The destroy action removes the
            // ParticleSystem component and then the DeadlyPoison component, not the GameObject
            // that holds them.
            DeadlyPoisonPools = new ObjectPool<DeadlyPoison>(
                LENGTH_DEADLYPOISON,
                "deadlyPoisons",
                DeadlyPoisonFactory(particle_deadly_poison, "B_PS_DEADLY"),
                deadly => deadly.gameObject.SetActive(false),
                deadly => { },
				deadly => { Object.Destroy( deadly.GetComponent<ParticleSystem>() ); Object.Destroy( deadly ); }
            );
            Enumerable.Range(1, LENGTH_DEADLYPOISON).Select(i => DeadlyPoisonPools.New()).ToList();
            DeadlyPoisonPools.ReturnAll();
            particle_deadly_poison.SetActive(false);
            DeadlyPoisonPools.SetHierarchy(particle_deadly_poison.GetComponent<DeadlyPoison>());
            yield break;
        }

        /// <summary>
        /// The deadly update effect is pooled as plain GameObjects cloned by GameObjectFactory and
        /// named "PS_DEADLY_UPDATE1" and up.
        /// </summary>
        private static IEnumerator InitializeDeadlyUpdatePool()
        {
            var name = "PS_DEADLY_UPDATE";
            var BundleLoader = AssetBundleLoadAssetOperation.Null;
            BundleLoader = AssetBundleUtils.LoadBattleParticle( name , true );
            // Waits on the bundle load; GetAsset is read only after this yield.
            yield return BundleLoader;
            particle_deadly_update = GameObject.Instantiate(BundleLoader.GetAsset<GameObject>(), Vector3.zero, Quaternion.identity) as GameObject;

            DeadlyUpdatePool = new ObjectPool<GameObject>(
                LENGTH_DEADLYUPDATE,
                "deadlyPoisonUpdaters",
                GameObjectFactory(particle_deadly_update, name),
                deadly => deadly.SetActive(false),
                deadly => { },
                Object.Destroy
            );
            Enumerable.Range(1, LENGTH_DEADLYUPDATE).Select(i => DeadlyUpdatePool.New()).ToList();
            DeadlyUpdatePool.ReturnAll();
            particle_deadly_update.SetActive(false);
            DeadlyUpdatePool.SetHierarchy(particle_deadly_update);
            yield break;
        }

        /// <summary>
        /// Each confusion instance is a pair of objects, the effect and its transition, loaded as
        /// two bundle assets one after the other.
        /// </summary>
        private static IEnumerator InitializeConfusionPool()
        {
            var name1 = "CNF_2DUI";
            var BundleLoader1 = AssetBundleLoadAssetOperation.Null;
            BundleLoader1 = AssetBundleUtils.LoadBattleParticle(name1, true);
            yield return BundleLoader1;

            var name2 = "CNF_2DUI_Transition";
            var BundleLoader2 = AssetBundleLoadAssetOperation.Null;
            BundleLoader2 = AssetBundleUtils.LoadBattleParticle(name2, true);
            yield return BundleLoader2;

            // The template pair is assembled from one instantiated copy of each asset;
            // ConfusionFactory later clones both halves for each instance.
            particle_confusion = new ConfusionParticle();
            particle_confusion.confusion = Object.Instantiate(BundleLoader1.GetAsset<GameObject>(), Vector3.zero, Quaternion.identity) as GameObject;
            particle_confusion.transition = Object.Instantiate(BundleLoader2.GetAsset<GameObject>(), Vector3.zero, Quaternion.identity) as GameObject;

            // The reset action deactivates the pair and parks both halves at (1000, 1000, 1000);
            // teardown goes through ConfusionParticle.Destroy.
            ConfusionPool = new ObjectPool<ConfusionParticle>(
                LENGTH_CONFUSION,
                "confusion",
                ConfusionFactory(particle_confusion, name1, name2),
                conf => { conf.SetActive(false); conf.confusion.transform.position = new Vector3( 1000f, 1000f, 1000f ); conf.transition.transform.position = new Vector3( 1000f, 1000f, 1000f ); },
                conf => { },
                conf => conf.Destroy()
            );
            // Four pairs, that is eight GameObjects, are pre-created before the template pair is
            // deactivated and passed to SetHierarchy.
            Enumerable.Range(1, LENGTH_CONFUSION).Select(i => ConfusionPool.New()).ToList();
            ConfusionPool.ReturnAll();
            particle_confusion.SetActive(false);
            ConfusionPool.SetHierarchy(particle_confusion);
            yield break;
        }

        /// <summary>
        /// Same as the confusion pool, using the mini assets, its own template field and its own
        /// pool.
        /// </summary>
        private static IEnumerator InitializeConfusionMiniPool()
        {
            var name1 = "CNF_2DUI_mini";
            var BundleLoader1 = AssetBundleLoadAssetOperation.Null;
            BundleLoader1 = AssetBundleUtils.LoadBattleParticle(name1, true);
            yield return BundleLoader1;

            var name2 = "CNF_2DUI_Transition_mini";
            var BundleLoader2 = AssetBundleLoadAssetOperation.Null;
            BundleLoader2 = AssetBundleUtils.LoadBattleParticle(name2, true);
            yield return BundleLoader2;

            particle_confusion_mini = new ConfusionParticle();
            particle_confusion_mini.confusion = Object.Instantiate(BundleLoader1.GetAsset<GameObject>(), Vector3.zero, Quaternion.identity) as GameObject;
            particle_confusion_mini.transition = Object.Instantiate(BundleLoader2.GetAsset<GameObject>(), Vector3.zero, Quaternion.identity) as GameObject;
            ConfusionMiniPool = new ObjectPool<ConfusionParticle>(
                LENGTH_CONFUSIONMINI,
                "confusionMini",
                ConfusionFactory(particle_confusion_mini, name1, name2),
                conf => { conf.SetActive(false); conf.confusion.transform.position = new Vector3(1000f, 1000f, 1000f); conf.transition.transform.position = new Vector3(1000f, 1000f, 1000f) ; },
                conf => { },
                conf => conf.Destroy()
            );
            Enumerable.Range(1, LENGTH_CONFUSIONMINI).Select(i => ConfusionMiniPool.New()).ToList();
            ConfusionMiniPool.ReturnAll();
            particle_confusion_mini.SetActive(false);
            ConfusionMiniPool.SetHierarchy(particle_confusion_mini);
            yield break;
        }

        /// <summary>
        /// Charge views pair a charge effect with a max-charge effect; both assets finish loading
        /// before either is instantiated.
        /// </summary>
        private static IEnumerator InitializeChargeViewPool()
        {
            var charge_name = "charge";
            var BundleLoader1 = AssetBundleLoadAssetOperation.Null;
            BundleLoader1 = AssetBundleUtils.LoadBattleParticle(charge_name, true);
            yield return BundleLoader1;

            var charge_max_name = "charge_max";
            var BundleLoader2 = AssetBundleLoadAssetOperation.Null;
            BundleLoader2 = AssetBundleUtils.LoadBattleParticle(charge_max_name, true);
            yield return BundleLoader2;

            particle_charge = Object.Instantiate(BundleLoader1.GetAsset<GameObject>(), Vector3.zero ,Quaternion.identity ) as GameObject;
            particle_charge_max = Object.Instantiate(BundleLoader2.GetAsset<GameObject>(), Vector3.zero, Quaternion.identity) as GameObject;

            // ChargeViewFactory reads ChargeViewPool.Container each time it runs, so it depends on
            // this assignment having finished before its first call; the prefill below makes that
            // first call.
            ChargeViewPool = new ObjectPool<ChargeView>(
                LENGTH_CHARGEVIEW,
                "charge",
                ChargeViewFactory(particle_charge, particle_charge_max, charge_name, charge_max_name),
                charge => charge.Reset(),
                charge => { },
                charge => charge.Destroy()
            );
            Enumerable.Range(1, LENGTH_CHARGEVIEW).Select(i => ChargeViewPool.New()).ToList();
            ChargeViewPool.ReturnAll();
            particle_charge.SetActive(false);
            // There is no SetHierarchy call here; both templates are deactivated and parented
            // under the pool's container directly.
            particle_charge.transform.parent = ChargeViewPool.Container.transform;
            particle_charge_max.SetActive(false);
            particle_charge_max.transform.parent = ChargeViewPool.Container.transform;
            yield break;
        }

        /// <summary>
        /// Curse display pool. The loaded prefab is wrapped in a CurseDisplay template, and
        /// CurseFactory copies that template through CurseDisplay.Clone.
        /// </summary>
        private static IEnumerator InitializeCursePool()
        {
            var name = "CRS_2DUI";
            var BundleLoader = AssetBundleLoadAssetOperation.Null;
            BundleLoader = AssetBundleUtils.LoadBattleParticle(name, true);
            yield return BundleLoader;
            var prefab = BundleLoader.GetAsset<GameObject>();
            var curseDisp = new CurseDisplay(Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject, false);
            // Built with the extra false argument that only the curse, HP-bar and banner pools
            // pass. These steps call neither New nor ReturnAll, and this pool's destroy action
            // does nothing.
            CursePool = new ObjectPool<CurseDisplay>(
                LENGTH_CURSE,
                "curse",
                false,
                CurseFactory(curseDisp, name),
                curse => curse.Reset(),
                conf => { },
                conf => { }
            );
            // The template is destroyed as soon as the pool object exists, so it is not kept in a
            // field and Destroy never touches it.
            curseDisp.Destroy();
            yield break;
        }

        /// <summary>
        /// Same as the curse pool, for the mini display. It reuses LENGTH_CURSE for its size, and
        /// the CurseDisplay constructor gets true where the full-size one gets false.
        /// </summary>
        private static IEnumerator InitializeCurseMiniPool()
        {
            var name = "CRS_2DUI_mini";
            var BundleLoader = AssetBundleLoadAssetOperation.Null;
            BundleLoader = AssetBundleUtils.LoadBattleParticle(name, true);
            yield return BundleLoader;
            var prefab_mini = BundleLoader.GetAsset<GameObject>();
            var curseDisp_mini = new CurseDisplay(Object.Instantiate(prefab_mini, Vector3.zero, Quaternion.identity) as GameObject, true);
            CurseMiniPool = new ObjectPool<CurseDisplay>(
                LENGTH_CURSE,
                "curseMini",
                 false,
                CurseFactory(curseDisp_mini, name),
                curse => curse.Reset(),
                conf => { },
                conf => { }
            );
            curseDisp_mini.Destroy();
            yield break;
        }

        /// <summary>
        /// Not an iterator: pool creation is wrapped in Routine2.Func. ATKDisplay instances are
        /// created with new and need no asset, so there is no load to wait on.
        /// </summary>
        private static IEnumerator InitializeATKDispPool()
        {
            return Routine2.Func(() =>
            {
                ATKDispPool = new ObjectPool<ATKDisplay>(
                    LENGTH_ATKDISP,
					"atkDisp",
                    i => new ATKDisplay(),
                    atkDisp => { atkDisp.Sleep(); },
                    atkDisp => { },
                    atkDisp => { atkDisp.Destroy(); }
                );

                Enumerable.Range(1, LENGTH_ATKDISP).Select(i => ATKDispPool.New()).ToList();
                ATKDispPool.ReturnAll();
            });
        }

        /// <summary>
        /// HP-bar poison effect, pooled as GameObjects with no prefill; the template is destroyed
        /// once the pool is constructed.
        /// </summary>
        private static IEnumerator InitializeHPPoisonPool()
        {
            var name = "Poison";
            var BundleLoader = AssetBundleLoadAssetOperation.Null;
            BundleLoader = AssetBundleUtils.LoadBattleParticle(name, true);
            yield return BundleLoader;
            var hpPoison = Object.Instantiate(BundleLoader.GetAsset<GameObject>(), Vector3.zero, Quaternion.identity) as GameObject;
            HPPoisonPool = new ObjectPool<GameObject>(
                LENGTH_HPBAR_EFFECT,
                "hpPoison",
                false,
                GameObjectFactory(hpPoison, name),
                go => { go.SetActive(false); },
                go => { },
                Object.Destroy
            );
            Object.Destroy( hpPoison );
            yield break;
        }

        /// <summary>
        /// Same as the poison effect, with the "Heal" asset and clones named "Heal1" and up.
        /// </summary>
        private static IEnumerator InitializeHPHealPool()
        {
            var name = "Heal";
            var BundleLoader = AssetBundleLoadAssetOperation.Null;
            BundleLoader = AssetBundleUtils.LoadBattleParticle(name, true);
            yield return BundleLoader;
            var hpHeal = Object.Instantiate(BundleLoader.GetAsset<GameObject>(), Vector3.zero, Quaternion.identity) as GameObject;
            HPHealPool = new ObjectPool<GameObject>(
                LENGTH_HPBAR_EFFECT,
                "hpHeal",
                false,
                GameObjectFactory(hpHeal, name),
                go => { go.SetActive(false); },
                go => { },
                Object.Destroy
            );
            Object.Destroy( hpHeal );
            yield break;
        }


        /// <summary>
        /// Win banner, built in every mode. It has size 1 and no prefill, and its template is
        /// destroyed right after the pool is built.
        /// </summary>
        private static IEnumerator InitializeWaveDispWinPool()
        {
            var name = "YOUWIN";
            var BundleLoader = AssetBundleLoadAssetOperation.Null;
            BundleLoader = AssetBundleUtils.LoadBattleParticle(name, true);
            yield return BundleLoader;
			var disp = Object.Instantiate(BundleLoader.GetAsset<GameObject>(), Vector3.zero, Quaternion.identity) as GameObject;
            WaveDispWinPool = new ObjectPool<GameObject>(
                LENGTH_WAVE_DISPLAY,
                "you_win",
                false,
                GameObjectFactory(disp, name),
                go => { go.SetActive(false); },
                go => { },
                Object.Destroy
            );
            Object.Destroy( disp );
            yield break;
        }

        /// <summary>
        /// Lose banner, requested only when isPvE is false; in PvE, WaveDispLosePool stays null.
        /// </summary>
        private static IEnumerator InitializeWaveDispLosePool()
        {
            var name = "YOULOSE";
            var BundleLoader = AssetBundleLoadAssetOperation.Null;
            BundleLoader = AssetBundleUtils.LoadBattleParticle(name, true);
            yield return BundleLoader;
			var disp = Object.Instantiate(BundleLoader.GetAsset<GameObject>(), Vector3.zero, Quaternion.identity) as GameObject;
            WaveDispLosePool = new ObjectPool<GameObject>(
                LENGTH_WAVE_DISPLAY,
                "you_lose",
                false,
                GameObjectFactory(disp, name),
                go => { go.SetActive(false); },
                go => { },
                Object.Destroy
            );
            Object.Destroy( disp );
            yield break;
        }

        /// <summary>
        /// Stage-clear banner, one of the four built only when isPvE is true.
        /// </summary>
        private static IEnumerator InitializeWaveDispStageClearPool()
        {
            var name = "STAGECLEAR";
            var BundleLoader = AssetBundleLoadAssetOperation.Null;
            BundleLoader = AssetBundleUtils.LoadBattleParticle(name, true);
            yield return BundleLoader;
			var disp = Object.Instantiate(BundleLoader.GetAsset<GameObject>(), Vector3.zero, Quaternion.identity) as GameObject;
            WaveDispStageClearPool = new ObjectPool<GameObject>(
                LENGTH_WAVE_DISPLAY,
                "stage_clear",
                false,
                GameObjectFactory(disp, name),
                go => { go.SetActive(false); },
                go => { },
                Object.Destroy
            );
            Object.Destroy( disp );
            yield break;
        }

        /// <summary>
        /// Game-over banner, PvE only like the stage-clear banner.
        /// </summary>
        private static IEnumerator InitializeWaveDispGameOverPool()
        {
            var name = "GAMEOVER";
            var BundleLoader = AssetBundleLoadAssetOperation.Null;
            BundleLoader = AssetBundleUtils.LoadBattleParticle(name, true);
            yield return BundleLoader;
			var disp = Object.Instantiate(BundleLoader.GetAsset<GameObject>(), Vector3.zero, Quaternion.identity) as GameObject;
            WaveDispGameOverPool = new ObjectPool<GameObject>(
                LENGTH_WAVE_DISPLAY,
                "game_over",
                false,
                GameObjectFactory(disp, name),
                go => { go.SetActive(false); },
                go => { },
                Object.Destroy
            );
            Object.Destroy( disp );
            yield break;
        }

        /// <summary>
        /// Extra-battle banner, PvE only; first of the PvE group in the Initialize chain.
        /// </summary>
        private static IEnumerator InitializeWaveDispExtraBattlePool()
        {
            var name = "EXTRABATTLE";
            var BundleLoader = AssetBundleLoadAssetOperation.Null;
            BundleLoader = AssetBundleUtils.LoadBattleParticle(name, true);
            yield return BundleLoader;
			var disp = Object.Instantiate(BundleLoader.GetAsset<GameObject>(), Vector3.zero, Quaternion.identity) as GameObject;
			WaveDispExtraBattlePool = new ObjectPool<GameObject>(
                LENGTH_WAVE_DISPLAY,
                "wave_extra",
                false,
                GameObjectFactory(disp, name),
                go => { go.SetActive(false); },
                go => { },
                Object.Destroy
            );
            Object.Destroy( disp );
            yield break;
        }

        /// <summary>
        /// Final-battle banner, PvE only.
        /// </summary>
        private static IEnumerator InitializeWaveDispFinalBattlePool()
        {
            var name = "FINALBATTLE";
            var BundleLoader = AssetBundleLoadAssetOperation.Null;
            BundleLoader = AssetBundleUtils.LoadBattleParticle(name, true);
            yield return BundleLoader;
			var disp = Object.Instantiate(BundleLoader.GetAsset<GameObject>(), Vector3.zero, Quaternion.identity) as GameObject;
			WaveDispFinalBattlePool = new ObjectPool<GameObject>(
                LENGTH_WAVE_DISPLAY,
                "wave_final",
                false,
                GameObjectFactory(disp, name),
                go => { go.SetActive(false); },
                go => { },
                Object.Destroy
            );
            Object.Destroy( disp );
            yield break;
        }

        /// <summary>
        /// Returns the factory that most GameObject pools share: each call clones obj and names the
        /// clone from the base name and the 1-based index.
        /// </summary>
        private static Func<int, GameObject> GameObjectFactory(Object obj, string name)
        {
            return i =>
            {
                var newObj = Object.Instantiate(obj) as GameObject;
                // The parentheses make i + 1 a number before concatenation: with name "Poison" and
                // i 0 this gives "Poison1", where without them it would give "Poison01".
                newObj.name = name + (i + 1);

                return newObj;
            };
        }

        /// <summary>
        /// Clones the template and returns its ParticleSystem component, which is what the damage
        /// and star pools store.
        /// </summary>
        private static Func<int, ParticleSystem> ParticleFactory(Object particle, string name)
        {
            return i =>
            {
                var newParticle = Object.Instantiate(particle) as GameObject;
                var particleComponent = newParticle.GetComponent<ParticleSystem>();
                newParticle.name = name + (i + 1);
                return particleComponent;
            };
        }

        /// <summary>
        /// Like ParticleFactory, but returns the DeadlyPoison component the template received
        /// before cloning.
        /// </summary>
        private static Func<int, DeadlyPoison> DeadlyPoisonFactory(Object particle, string name)
        {
            return i =>
            {
                var newParticle = Object.Instantiate(particle) as GameObject;
                var deadly = newParticle.GetComponent<DeadlyPoison>();
                newParticle.name = name + (i + 1);
                return deadly;
            };
        }

        /// <summary>
        /// Unlike DeadlyPoisonFactory, this adds a fresh FireBall component to each clone rather
        /// than finding an existing one.
        /// </summary>
        private static Func<int, FireBall> FireballFactory(Object particle, string name)
        {
            return i =>
            {
                var newParticle = Object.Instantiate(particle) as GameObject;
                var deadly = newParticle.AddComponent<FireBall>();
                newParticle.name = name + (i + 1);

                return deadly;
            };
        }

        /// <summary>
        /// Builds a new pair on each call by cloning each half of the template. The halves get
        /// separate names, so index 0 with the confusion names gives "CNF_2DUI1" and
        /// "CNF_2DUI_Transition1".
        /// </summary>
        private static Func<int, ConfusionParticle> ConfusionFactory(ConfusionParticle particle, string name1, string name2)
        {
            return i =>
            {
                var newParticle = new ConfusionParticle();
                newParticle.confusion = Object.Instantiate(particle.confusion) as GameObject;
                newParticle.confusion.name = name1 + (i + 1);
                newParticle.transition = Object.Instantiate(particle.transition) as GameObject;
                newParticle.transition.name = name2 + (i + 1);
                return newParticle;
            };
        }

        /// <summary>
        /// Leaves the copying to CurseDisplay.Clone and renames only the copy's _curseUI object.
        /// </summary>
        private static Func<int, CurseDisplay> CurseFactory(CurseDisplay curseDisp, string name)
        {
            return i =>
            {
                var newcurseDisp = curseDisp.Clone();
                newcurseDisp._curseUI.name = name + (i + 1);

                return newcurseDisp;
            };
        }

        /// <summary>
        /// Clones both charge templates on each call and wraps them in one ChargeView; the
        /// parameters shadow the static fields of the same names.
        /// </summary>
        private static Func<int, ChargeView> ChargeViewFactory(GameObject particle_charge, GameObject particle_charge_max, string charge_name, string charge_max_name)
        {
            return i =>
            {
                var newCharge = UnityEngine.Object.Instantiate(particle_charge) as GameObject;
                // Reads the static ChargeViewPool, so a call made while that property is null
                // throws a NullReferenceException.
                newCharge.transform.parent = ChargeViewPool.Container.transform;
                newCharge.name = charge_name + (i + 1);
                var newMaxCharge = UnityEngine.Object.Instantiate(particle_charge_max) as GameObject;
                newMaxCharge.transform.parent = ChargeViewPool.Container.transform;

                newMaxCharge.name = charge_max_name + (i + 1);
                var view = new ChargeView(newCharge, newMaxCharge);
                return view;
            };
        }
    }
}
