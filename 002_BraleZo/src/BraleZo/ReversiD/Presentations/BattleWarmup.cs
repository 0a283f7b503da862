/*
 * Preloads and caches battle assets so their first use does not stall. A hidden, inactive
 * container holds dummy board prefabs and particle systems that have been run once. Per-battle
 * pools map each card's unique id to a prebuilt piece, character and skill particles. SWF bundles
 * are loaded and recorded so they can be force-unloaded later. WarmUp calls Initialize once, and
 * Initialize must run before any pool or container access. Most public methods return IEnumerator
 * sequences built with Routine2 that the caller runs as coroutines, and Destroy releases
 * everything this class holds.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Presentations;
using static BraleZo.ReversiD.Battles.Presentations.BattleObjectPool;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Battles;

namespace BraleZo.ReversiD.Presentations {
    public static class BattleWarmup {
        private const string PREFAB_DIRECTORY = "GameBoardPrefabs/";
        /// <summary>
        /// Root object for every warmup instance. While it is non-null, WarmUp treats the warmup as
        /// already done and returns at once. It is made inactive, so nothing parented under it
        /// renders.
        /// </summary>
        private static GameObject warmupContainer = null;
        private static Transform warmupTrans = null;
        /// <summary>
        /// Two-level map: battle id, then card UqId, then that card's pooled assets. It is null
        /// until Initialize runs.
        /// </summary>
        private static Dictionary<int, Dictionary<string, CharaAssetPool>> InstancePools = null;
        /// <summary>
        /// Every SWF descriptor passed to LoadSwf or LoadSwfs, so Destroy can force-unload them
        /// all. List.Contains and Remove compare these arrays by reference, so each LinkageSWF
        /// field is recorded at most once.
        /// </summary>
        private static readonly List<string[]> _loadedSwfs = new List<string[]>();
        /// <summary>
        /// Always instantiated as dummies by WarmUp, in every game mode.
        /// </summary>
        private static List<BattleEmbededResource> _commonPrefabNames = new List<BattleEmbededResource> {
            BattleEmbededResource.puttableCell,
            BattleEmbededResource.puttableCell_slight,
            BattleEmbededResource.puttableCell_skill,
            BattleEmbededResource.puttableCell_combo
        };
        /// <summary>
        /// Added to the dummy list only when the game mode is not first play.
        /// </summary>
        private static List<BattleEmbededResource> _battlePrefabNames = new List<BattleEmbededResource>
        {
            BattleEmbededResource.Flash_CharaBUFF,
            BattleEmbededResource.Flash_GOD,
            BattleEmbededResource.Flash_DEMON,
            BattleEmbededResource.Flash_DRAGON,
            BattleEmbededResource.Flash_DmgA,
            BattleEmbededResource.Flash_DmgB,
            BattleEmbededResource.Flash_HEAL,
            BattleEmbededResource.Flash_SAVOID
        };

        /// <summary>
        /// These particles are only instantiated and simulated.
        /// </summary>
        private static List<string> _basicParticleNames = new List<string>() { "ComboCircle", "ComboLine", "ComboLineFire", "ClockBombCountZero" };
        /// <summary>
        /// These particles are also handed to ParticleManager under the mapped enum value once they
        /// have been simulated.
        /// </summary>
        private static Dictionary<string, BattleBasicParticle> _basicParticleNamesForRegister = new Dictionary<string, BattleBasicParticle>() {
                { "PieceStar", BattleBasicParticle.STAR2 },
                { "Smoke", BattleBasicParticle.SMOKE }
        };

        private static readonly NumberStyle[] NUMBER_CACHE_TARGETS = { NumberStyle.ORANGE114, NumberStyle.WHITE114 };
        /// <summary>
        /// Holds one display per entry of NUMBER_CACHE_TARGETS, at the same index. They are filled
        /// in InitializeSwfBundles_BattleCommon and destroyed in Destroy.
        /// </summary>
        private static readonly BitmapFontDisplay[] numberCache = new BitmapFontDisplay[NUMBER_CACHE_TARGETS.Length];

        /*******************************************************/
        private static Dictionary<int, GameObject> subContainers = new Dictionary<int, GameObject>();


        /*******************************************************/
        public static void Initialize() {
            warmupContainer = new GameObject("_warmup_");
            warmupContainer.transform.position = new Vector3(0f, 70f ,0f);
            // Deactivated before any children are added, so dummies and pooled objects stay
            // invisible.
            warmupContainer.SetActive(false);
            warmupTrans = warmupContainer.transform;
            // Replaces any earlier pool map without destroying its objects; ClearPool is what
            // destroys them.
            InstancePools = new Dictionary<int, Dictionary<string, CharaAssetPool>>();
        }


        public static void Destroy() {
            // The container goes first; the font cache, the pools and the number displays are
            // released after it.
            DestroyContainer();
            DestroyFontCache();
            ClearPool();

            for (int i = 0; i < numberCache.Length; i++) {
                if (numberCache[i] != null) {
                    numberCache[i].Destroy();
                    numberCache[i] = null;
                }
            }

            // Every SWF recorded by LoadSwf or LoadSwfs is unloaded and the record is emptied.
            // UnloadUnusedAssets then frees assets that nothing references any more.
            LinkageSWF.ForceUnloadSwfs(_loadedSwfs.ToArray());
            _loadedSwfs.Clear();
            Resources.UnloadUnusedAssets();
        }


        public static void ClearPool() {
            if (InstancePools == null) return;

            // The ToList snapshots let the loops destroy objects without enumerating a live
            // collection. For every pooled card the piece, the character and each skill particle
            // are destroyed.
            InstancePools.Values.ToList().ForEach(dic => {
                if (dic == null) return;

                dic.Values.ToList().ForEach(pool => {
                    if (pool == null) return;
                    UnityEngine.GameObject.Destroy(pool.Piece);
                    UnityEngine.GameObject.Destroy(pool.Chara);

                    if (pool.Particles != null) {
                        pool.Particles.ToList().ForEach(pair => {
                            UnityEngine.GameObject.Destroy(pair.Value);
                        });
                    }
                });
            });

            // The outer map stays non-null but empty, so GetPool can keep working until Initialize
            // replaces it.
            InstancePools.Clear();
        }


        /// <summary>
        /// Destroying the root also takes the per-battle child containers with it, so subContainers
        /// only needs clearing.
        /// </summary>
        static void DestroyContainer() {
            UnityEngine.GameObject.Destroy(warmupContainer);
            warmupContainer = null;
            warmupTrans = null;
            subContainers.Clear();
        }


        /// <summary>
        /// This is not an iterator method, so the early return, Initialize, the dummy creation and
        /// the character particle simulation all run as soon as it is called. Only the returned
        /// routine is deferred. With alsoBasicParticles false, that routine only loads the battle
        /// particle bundle.
        /// </summary>
        public static IEnumerator WarmUp(bool alsoBasicParticles = true) {
            // A second call before Destroy does nothing and returns an empty routine.
            if (warmupContainer != null) return Routine2.Empty();
            Initialize();

            // The same rotation is applied as localRotation to every dummy prefab.
            var eulerAngles = new UnityEngine.Vector3(90f, 0f, 0f);
            var prefabs = new List<BattleEmbededResource>(_commonPrefabNames);
            // First play yields the 4 common dummies; every other mode yields 4 + 8 = 12.
            if (!ApplicationSettings.IsGameModeFirstPlay) {
                prefabs.AddRange(_battlePrefabNames);
            }
            foreach (var commonPreNm in prefabs) {
                CreateDummy(commonPreNm, eulerAngles);
            }

            var warmupObj = BattleEmbededResourceLoader.Instantiate<UnityEngine.GameObject>(BattleEmbededResource.GameChara);
            warmupObj.transform.parent = warmupContainer.transform;
            // The GameChara prefab is expected to have its particle system on its first child,
            // which is simulated once.
            ParticleSystem warmupParticle = warmupObj.transform.GetChild(0).GetComponent<ParticleSystem>();
            WarmupParticle(warmupParticle);

            // Serial order means the battle particle bundle has finished loading before the basic
            // particles are instantiated.
            return Routine2.Serial(
                LoadBattleParticle(),

                (alsoBasicParticles) ? WarmUp_BasicPaticles() : Routine2.Empty()
            );
        }
        

        public static IEnumerator WarmUp_BasicPaticles() {
            // The 4 plain names and the 2 register keys give 6 particles, handled one after
            // another. Each one is instantiated and simulated, and then UnloadUnusedAssets runs
            // before the next.
            yield return Routine2.Serial(_basicParticleNames.Concat(_basicParticleNamesForRegister.Keys.ToList()).ToList().Select(prtName => Routine2.Serial(
                Routine2.Func(() => {
                    var particle = BattleEmbededResourceLoader.Instantiate(name: prtName);
                    WarmupParticle(particle);
                    // The bool test on the Unity object skips registering when instantiation
                    // produced nothing.
                    if (particle && _basicParticleNamesForRegister.ContainsKey(prtName)) {
                        ParticleManager.Instance.RegisterBasicParticle(_basicParticleNamesForRegister[prtName], particle);
                    }
                }),

                Routine2.Func(() => UnityEngine.Resources.UnloadUnusedAssets())
            )));
        }

        /// <summary>
        /// A null or destroyed particle is ignored. Otherwise Simulate(1f) advances it by one
        /// second of playback.
        /// </summary>
        static void WarmupParticle(ParticleSystem particle) {
            if (!particle) return;
            particle.Simulate(1f);
        }

        /// <summary>
        /// As an iterator, the bundle load starts only when the routine is first advanced, not when
        /// WarmUp builds its sequence.
        /// </summary>
        static IEnumerator LoadBattleParticle() {
            yield return AssetBundleUtils.LoadBattleParticle();
        }


        /// <summary>
        /// Bakes each card's piece image into its atlas cell, one card at a time, and then unloads
        /// unused assets. PieceAtlas must be ready before CreateCharaAssetPool runs, or that method
        /// throws.
        /// </summary>
        public static IEnumerator AtlasTask(Dictionary<string, PieceAtlasCellInfo> map) {
            return Routine2.Serial(
                Routine2.Serial(from aInfo in map
                    select AtlasTask_internal(aInfo.Value, false)),

                Routine2.Func(() => Resources.UnloadUnusedAssets())
            );
        }


        /// <summary>
        /// Same sequence as AtlasTask, except each cell is cleared before baking so the new image
        /// is not drawn over the old one.
        /// </summary>
        public static IEnumerator UpdateAtlasTask(Dictionary<string, PieceAtlasCellInfo> map) {
            return Routine2.Serial(
                Routine2.Serial(from aInfo in map
                    select AtlasTask_internal(aInfo.Value, true)),

                Routine2.Func(() => Resources.UnloadUnusedAssets())
            );
        }


        /// <summary>
        /// Loads the "Piece" asset of the card's character bundle and writes it into the atlas
        /// texture at the cell index from the card's address. A load error or an unknown atlas name
        /// is logged and ends only this card's routine, so the serial sequence goes on with the
        /// next card.
        /// </summary>
        static IEnumerator AtlasTask_internal(PieceAtlasCellInfo atlasCellInfo, bool isUpdate = false) {
            var op = AssetBundleUtils.LoadChara(atlasCellInfo.CardID, "Piece");
            yield return op;
            if (op.error != null) {
                UnityEngine.Debug.LogError(string.Format("{0}のアトラス書き込みに失敗したのでスキップ\n{1}", atlasCellInfo.CardID, op.error));
                yield break;
            }
            var address = atlasCellInfo.Address;
            var atlas = PieceAtlas.GetAtlasByName(address.AtlasName);
            if (atlas == null) {
                UnityEngine.Debug.LogError(string.Format("アトラスの取得に失敗 address.AtlasName:{0}", address.AtlasName));
                yield break;
            }
            // The destination is the atlas renderer's main texture, which is written in place.
            var dst = atlas.gameobject.GetComponent<Renderer>().material.mainTexture as Texture2D;
            var idx = address.AtlasCellIndex;

            var src = op.GetAsset<Texture2D>();
            if (isUpdate) {
                PieceAtlasGenerator.Clear(dst, idx);
            }
            PieceAtlasGenerator.Bake(dst, src, atlasCellInfo.Tribe, idx);
        }


        /// <summary>
        /// Instantiates one embedded resource, optionally sets its local rotation, zeroes its local
        /// position before parenting and hangs it under the warmup container.
        /// </summary>
        static void CreateDummy(BattleEmbededResource prefabPath, Nullable<Vector3> rot = null) {
            var prefab = BattleEmbededResourceLoader.Instantiate<GameObject>(prefabPath);
            if (rot != null) {
                prefab.transform.localRotation = UnityEngine.Quaternion.Euler((Vector3)rot);
            }
            prefab.transform.localPosition = Vector3.zero;
            prefab.transform.parent = warmupTrans;
        }


        public static IEnumerator WarmupPlayersTurn(GameMaster gameMaster, bool forceInit) {
            // A PvP guest gets nothing here while TurnCount is 2 or less; for example, turn 2
            // returns empty and turn 3 proceeds.
            if (ApplicationSettings.IsGameModePvP &&
                !PvP.Instance.IsHost && gameMaster.TurnCount <= 2) {
                return Routine2.Empty();
            }

            // In first play only the player's next remaining card is pooled, under the current
            // battle id.
            if (ApplicationSettings.IsGameModeFirstPlay) {
                int battleId = gameMaster.Battle.BattleID;
                return PreInstantiate(battleId, cards: new List<ICard>() { gameMaster.PlayersDeck.RestCards[0] }, region: gameMaster.PlayersRegion, isPlayersCard:true);
            } else {
                return WarmupPlayersTurnTask(gameMaster, forceInit);
            }
        }


        /// <summary>
        /// Does work only for the guest side of a PvP match, and always with forceInit so every
        /// wave is pooled.
        /// </summary>
        public static IEnumerator WarmupPlayersTurn_ForPvPGuest(GameMaster gameMaster) {
            if (!ApplicationSettings.IsGameModePvP) return Routine2.Empty();

            if (PvP.Instance.IsHost) {
                return Routine2.Empty();
            } else {
                return WarmupPlayersTurnTask(gameMaster, forceInit: true);
            }
        }


        static IEnumerator WarmupPlayersTurnTask(GameMaster gameMaster, bool forceInit) {
            int battleId = gameMaster.Battle.BattleID;
            Region playersRegion = gameMaster.PlayersRegion;
            MutableDeckModel playersDeck = gameMaster.PlayersDeck;
            if (forceInit) {
                // Each wave number 1..WavesWithExtra is used as a battle id, and that battle's
                // whole player backstage is pooled, all waves in parallel. For example,
                // WavesWithExtra 3 pools battles 1, 2 and 3 at once.
                return Routine2.Parallel((from int i in Enumerable.Range(1, gameMaster.BattleEnv.WavesWithExtra) select PreInstantiate(i, playersRegion, true)).ToArray());
            } else if (playersDeck.HasRestCard) {
                return PreInstantiate(battleId, new List<ICard>() { playersDeck.RestCards[0] }, playersRegion, true);
            } else {
                return Routine2.Empty();
            }
        }


        /// <summary>
        /// Creates an empty card map the first time a battle id is seen, so the result is non-null
        /// once Initialize has run.
        /// </summary>
        public static Dictionary<string, CharaAssetPool> GetPool(int battleId) {
            if (!InstancePools.ContainsKey(battleId)) {
                InstancePools.Add(battleId, new Dictionary<string, CharaAssetPool>());
            }
            return InstancePools[battleId];
        }


        /// <summary>
        /// Does not create entries: an unpooled card is logged as an error and gives null.
        /// </summary>
        public static CharaAssetPool RetrieveCharaAssetPool(int battleId, string charaUqid) {
            Dictionary<string, CharaAssetPool> assetpool = GetPool(battleId);
            if (!assetpool.ContainsKey(charaUqid)) {
                UnityEngine.Debug.LogError(string.Format("プールされてない battleId:{0} charaUqid:{1}", battleId, charaUqid));
                return null;
            }
            return assetpool[charaUqid];
        }


        public static IEnumerator PreInstantiate(int battleId, Region region, bool isPlayersCard) {
            // Always reads the PLAYER deck's backstage entries for the given battle id.
            List<ICard> list = DeckRegistry.Instance.GetDeck(PlayerType.PLAYER, battleId).BackStage.Entries;
            return PreInstantiate(battleId, list, region, isPlayersCard, reqDetailVeiw:true);
        }


        /// <summary>
        /// A null card list gives an empty routine. Cards whose UqId is already pooled are filtered
        /// out, and the rest are created one after another, each with its skill particles.
        /// </summary>
        public static IEnumerator PreInstantiate(int battleId, List<ICard> cards, Region region, bool isPlayersCard, bool reqDetailVeiw = true) {
            if (cards == null) return Routine2.Empty();
            var pool = GetPool(battleId);
            return Routine2.Serial((from card
                in cards.Where(c => !pool.ContainsKey(c.UqId))
                select CreateCharaAssetPool(battleId, card, region, isPlayersCard, reqDetailVeiw, reqSkillParticle: true)).Cast<IEnumerator>()
            );
        }


        public static IEnumerator CreateCharaAssetPool(
            int battleId, ICard card, Region region, bool isPlayersCard, bool reqDetailVeiw = true,
            bool reqSkillParticle = true, GamePiece gamepiece = null, bool isPreventedCharaComboSkill = false
        ) {
            // Throws when the piece atlas is not ready, so an atlas task has to complete first.
            if (!PieceAtlas.IsPrepared) throw new Exception("駒アトラスがまだない");

            if (card == null) return Routine2.Empty();
            var pool = GetPool(battleId);
            if (pool == null) return Routine2.Empty();

            string uqid = card.UqId;
            // A card that is already pooled yields an empty routine, so repeated calls do not
            // build duplicates.
            if (pool.ContainsKey(uqid)) return Routine2.Empty();

            // A caller-supplied piece is reused; otherwise one is taken from PiecePool.
            GamePiece piece = gamepiece ?? PiecePool.New();
            piece.Region = region;
            piece.transform.localScale = UnityEngine.Vector3.zero; // レイアウト完了までは非表示

            // Summoned cards are handed to SummonPresentation before the detail view, character or
            // pool entry are made here.
            if (card.IsSummoned) {
                return SummonPresentation.CreateSummoned(piece, card, null, battleId, null, null);
            }

            if (reqDetailVeiw) BattlePresentation.CreateCharaDetail(piece, card, card.UqId);
            var chara = CharaPool.New();
            // The UqId suffix makes each pooled character's object name distinct per card.
            chara.name = chara.name + ":" + uqid;
            // The secondary skill drives RegisterChara and the second particle warmup.
            var skill = card.Skill_Secondary;

            return Routine2.Serial(
                piece.RegisterChara(charaID: card.Id,
                                      cardUqId: card.UqId,
                                      isPlayersPiece: isPlayersCard,
                                      tribe: card.Tribe,
                                      skillID: (!isPreventedCharaComboSkill) ? skill.Id : "AVOID",
                                      skillLv: skill.Level,
                                      hasRichVoice: card.HasRichVoice,
                                      voiceId: card.CharacterVoice),

                chara.SetTex(charaID:card.Id),

                Routine2.Func(() => {
                    var battle = GetContainer(battleId);
                    // A piece that already has a parent keeps it; otherwise it goes under this
                    // battle's container.
                    piece.transform.parent = piece.transform.parent != null ? piece.transform.parent : battle.transform;
                    chara.transform.parent = battle.transform;
                    if (pool.ContainsKey(uqid)) return;  // create中の間にコレクション変更可能性有り
                    pool.Add(uqid, new CharaAssetPool(piece, chara));
                }),

                (!reqSkillParticle) ? Routine2.Empty() : Routine2.Serial(
                    WarmUpPrefabs_Skill(battleId, card.UqId, card.Skill_Primary),
                    WarmUpPrefabs_Skill(battleId, card.UqId, skill)
                )
            );
        }


        /// <summary>
        /// Destroys the card's skill particles and drops its pool entry, while its piece and
        /// character are left as they are. A null or empty id, or a card not in the pool, does
        /// nothing.
        /// </summary>
        public static void RemoveCharaAssetPool(int battleId, string cardUqId) {
            if (string.IsNullOrEmpty(cardUqId)) return;
            var pool = GetPool(battleId);
            if (pool == null) return;
            if (!pool.ContainsKey(cardUqId)) return;
            var charaAsset = RetrieveCharaAssetPool(battleId, cardUqId);
            RemoveParticles(charaAsset.Particles);
            pool.Remove(cardUqId);
        }


        /// <summary>
        /// Unlike ClearPool, this returns characters to their pool instead of destroying them and
        /// leaves pieces untouched. The battle's emptied map stays registered.
        /// </summary>
        public static void ClearPoolByBattleId_forCharaAndParticles(int battleId) {
			if (InstancePools == null) return;
			Dictionary<string, CharaAssetPool> list = GetPool(battleId);
			if (list == null) return;

			list.Values.ToList().ForEach(chara => {
                chara.Chara.ReturnToPool();
                RemoveParticles(chara.Particles);
            });

            list.Clear();
        }


        /// <summary>
        /// Both the PRIMARY and SECONDARY keys are read with the indexer, so the dictionary must
        /// contain both.
        /// </summary>
        public static void RemoveParticles(Dictionary<CharaAssetPool.SkillType, UnityEngine.GameObject> particles) {
            if (particles != null) {
                if (particles[CharaAssetPool.SkillType.PRIMARY] != null ) UnityEngine.GameObject.Destroy(particles[CharaAssetPool.SkillType.PRIMARY]);
                if (particles[CharaAssetPool.SkillType.SECONDARY] != null ) UnityEngine.GameObject.Destroy(particles[CharaAssetPool.SkillType.SECONDARY]);
            }
        }


        /// <summary>
        /// True only when the requested slot holds an object whose name contains the card UqId. For
        /// example, a particle renamed to "name:abc" matches card "abc", because
        /// WarmUpPrefabs_Skill adds that suffix. An unpooled card also logs an error through
        /// RetrieveCharaAssetPool.
        /// </summary>
        public static bool HasSkillParticle(int battleId, string cardUqId, bool isPrimary) {
            CharaAssetPool assetpool = RetrieveCharaAssetPool(battleId, cardUqId);
            if (assetpool == null) return false;
            var particles = assetpool.Particles;
            if (particles == null) return false;
            return particles.Any(p => p.Value != null && p.Key == ((isPrimary) ? CharaAssetPool.SkillType.PRIMARY : CharaAssetPool.SkillType.SECONDARY) && p.Value.name.Contains(cardUqId));
        }



        /// <summary>
        /// The slot may hold null if no particle was created or if DisableParticles destroyed it.
        /// </summary>
        public static UnityEngine.GameObject GetSkillParticle(int battleId, string cardUqId, bool isPrimary) {
            CharaAssetPool assetpool = RetrieveCharaAssetPool(battleId, cardUqId);
            if (assetpool == null) return null;
            var particles = assetpool.Particles;
            if (particles == null) return null;
            return isPrimary ? particles[CharaAssetPool.SkillType.PRIMARY] : particles[CharaAssetPool.SkillType.SECONDARY];
        }


        public static IEnumerator WarmUpPrefabs_Skill(int battleId, string cardUqId, ISkillDef skill) {
            // Aura skills, NullSkillDef, and the EXTENTION and STATUSUP types get no particle
            // warmup.
            if (skill.IsAura || skill is NullSkillDef || skill.Type == SkillType.EXTENTION || skill.Type == SkillType.STATUSUP) return Routine2.Empty();
            return Routine2.Serial(
                SkillPresentation.CreateFX(skill, (UnityEngine.GameObject skillParticle) => {
                    if (skillParticle == null) {
                        UnityEngine.Debug.LogError(string.Format("try to create skill particle <<{0}/{1}>> for {2}, but it's null.", skill.Name, skill.Id, cardUqId));
                        return;
                    }

                    // Each particle is parented under its battle's container and tagged with the
                    // card UqId, which HasSkillParticle relies on.
                    skillParticle.transform.parent = GetContainer(battleId).transform;
                    skillParticle.name = skillParticle.name + ":" + cardUqId;
                    var asset = RetrieveCharaAssetPool(battleId, cardUqId);
                    if (asset == null) {
                        UnityEngine.Debug.LogError(string.Format("created skill particle <<{0}/{1}>> for {2}, but the pool doesn't exist.", skill.Name, skill.Id, cardUqId));
                        return;
                    }
                    // The slot is chosen by skill.IsPrimary, not by which skill argument the
                    // caller passed.
                    if (skill.IsPrimary) asset.Particles[CharaAssetPool.SkillType.PRIMARY] = skillParticle;
                    else asset.Particles[CharaAssetPool.SkillType.SECONDARY] = skillParticle;
                })
            );
        }


        /// <summary>
        /// Builds one child container per battle id the first time it is asked for. warmupContainer
        /// must already exist.
        /// </summary>
        static GameObject GetContainer(int battleId) {
            if (!subContainers.ContainsKey(battleId)) {
                var container = new GameObject("battle" + battleId);
                container.transform.parent = warmupContainer.transform;
                subContainers[battleId] = container;
            }
            return subContainers[battleId];
        }


        /// <summary>
        /// For every pooled card of the battle, a primary particle that some board cell currently
        /// uses as Particle_Primary is destroyed and its slot cleared. A primary particle not used
        /// on the board is only deactivated. The secondary particle, when present, is always
        /// deactivated.
        /// </summary>
        public static void DisableParticles(int battleId) {
            var assetpool = GetPool(battleId);
            if (assetpool == null) return;
            assetpool.Keys.ToList().ForEach(poolKey => {
                var asset = assetpool[poolKey];
                var particles = asset.Particles;
                if (particles == null) return;

                if (particles[CharaAssetPool.SkillType.PRIMARY] != null) {
                    var primary = particles[CharaAssetPool.SkillType.PRIMARY];
                    if (primary != null) {
                        if (GameBoardView.Instance.AllCells.Any(cell => cell.Particle_Primary == primary)) {
                            UnityEngine.GameObject.Destroy(primary);
                            particles[CharaAssetPool.SkillType.PRIMARY] = null;
                        } else {
                            primary.SetActive(false);
                        }
                    }
                }
                if (particles[CharaAssetPool.SkillType.SECONDARY] != null) particles[CharaAssetPool.SkillType.SECONDARY].SetActive(false);
            });
        }


        /// <summary>
        /// Registers text under the BATTLE scene key so DestroyFontCache can release it in one
        /// call. Skill descriptions of both decks use the gothic font at 32 and are skipped when
        /// null; Japanese card names use the mincho font at 48.
        /// </summary>
        public static void CreateFontCache(GameMaster master) {
            master.PlayersDeck.AllCards.ForEach(c => {
                if (c.Skill_Primary.Description != null) {
                    TTFFontCacheManager.Instance.Register(c.Skill_Primary.Description, ReversidText.FONT_GOTHIC, 32, TTFFontCacheManager.SceneKey.BATTLE);
                }
                if (c.Skill_Secondary.Description != null) {
                    TTFFontCacheManager.Instance.Register(c.Skill_Secondary.Description, ReversidText.FONT_GOTHIC, 32, TTFFontCacheManager.SceneKey.BATTLE);
                }
                TTFFontCacheManager.Instance.Register(c.Name_JP, ReversidText.FONT_MINCYO, 48, TTFFontCacheManager.SceneKey.BATTLE);
            });
            master.OpponentsDeck.AllCards.ForEach(c => {
                if ( c.Skill_Primary.Description != null ) {
                    TTFFontCacheManager.Instance.Register(c.Skill_Primary.Description, ReversidText.FONT_GOTHIC, 32, TTFFontCacheManager.SceneKey.BATTLE);
                }
                if (c.Skill_Secondary.Description != null) {
                    TTFFontCacheManager.Instance.Register(c.Skill_Secondary.Description, ReversidText.FONT_GOTHIC, 32, TTFFontCacheManager.SceneKey.BATTLE);
                }
                TTFFontCacheManager.Instance.Register(c.Name_JP, ReversidText.FONT_MINCYO, 48, TTFFontCacheManager.SceneKey.BATTLE);
            });

            // Adds glyphs for the digits and the decimal point at the description size.
            TTFFontCacheManager.Instance.Register("01234567890.", ReversidText.FONT_GOTHIC, 32, TTFFontCacheManager.SceneKey.BATTLE);
        }


        public static void DestroyFontCache() {
            // Failures are logged and swallowed so that Destroy still goes on to clear the pools
            // and unload the SWFs.
            try {
                TTFFontCacheManager.Instance.UnRegister(TTFFontCacheManager.SceneKey.BATTLE);
            } catch (Exception spawn) {
                UnityEngine.Debug.LogError(spawn);
            }
        }


        /// <summary>
        /// Loads the player, enemy, HP bar and progress UI bundles and records them for Destroy.
        /// </summary>
        public static IEnumerator InitializeSwfBundles_PreBattleCommon() {
            yield return LoadSwfs(
                LinkageSWF.BATTLE_PLAYER_UI,
                LinkageSWF.BATTLE_ENEMY_UI,
                LinkageSWF.BATTLE_HP_BAR,
                LinkageSWF.BATTLE_PROGRESS
            );
        }


        public static IEnumerator InitializeSwfBundles_BattleCommon() {
            yield return LoadSwfs(
                LinkageSWF.COMMON_NUMBER,
                LinkageSWF.COMMON_SKILL_ICON,
                LinkageSWF.BATTLE_UI,
                LinkageSWF.BATTLE_UI_COMMON,
                LinkageSWF.COMMON_SKILL,
                LinkageSWF.COMMON_ICON,
                LinkageSWF.BATTLE_EFFECT,
                LinkageSWF.BATTLE_RESULT
            );

            // ナンバー先読み
            for (var i = 0; i < NUMBER_CACHE_TARGETS.Length; i++) {
                // Each number display is sized and given every digit so its glyphs are prepared,
                // then taken off the display list. It stays alive in numberCache until Destroy.
                var dummy = BitmapFontDisplay.Create(NUMBER_CACHE_TARGETS[i], Align.CENTER, 0.9f);
                numberCache[i] = dummy;
                numberCache[i].Size = 100.0f;
                numberCache[i].String = "1234567890";
                UniSWFUtils.RemoveFromDisplayList(dummy);
            }

            // 最初から遊ぶを除く
            if (ApplicationSettings.IsGameModeFirstPlay || MainBattleBridge.FromIntro) yield break;

            // The tutorial bundle is requested only for a quest that still needs its tutorial;
            // otherwise null is passed in its place.
            yield return LoadSwfs(
                LinkageSWF.MAIN_ASSETS,

                ApplicationSettings.IsGameModeQuest && MainBattleBridge.NeedQuestTutorial()
                    ? LinkageSWF.TUTORIAL
                    : null
            );
        }


        public static IEnumerator InitializeSwfBundles_OpeningBattle() {
            yield return LoadSwfs(
                LinkageSWF.INTRO_TEXT,
                LinkageSWF.BATTLE_FIRSTPLAY,
                LinkageSWF.BATTLE_PVP_START
            );
        }


        // 対戦前のスタンプスワイプ
        public static IEnumerator InitializeSwfBundles_OpponentStamp() {
            yield return LoadSwf(LinkageSWF.BATTLE_CHAT);
        }


        // ヘルプ画面
        public static IEnumerator InitializeSwfBundles_HowToBattle() {
            yield return LoadSwf(LinkageSWF.BATTLE_FIRSTPLAY);
        }


        // 投了画面
        public static IEnumerator InitializeSwfBundles_BattleGiveup() {
            yield return LoadSwf(LinkageSWF.BATTLE_CLEAR);
        }


        public static IEnumerator InitializeSwfBundles_BattleEnd(bool isResultLose, bool isRetryable = true) {
            // Loads the clear screen bundle in every case, and the piece bundle for a win or a run
            // that cannot be retried. PvP stops there. For example, a retryable quest loss loads
            // BATTLE_CLEAR, MAIN_NUMBERS and TAB_BAR, while a win loads BATTLE_CLEAR, MAIN_PIECE
            // and then seven more.
            yield return LoadSwf(LinkageSWF.BATTLE_CLEAR);

            if (!isResultLose || !isRetryable) {
                yield return LoadSwf(LinkageSWF.MAIN_PIECE);
            }

            // ここからランダムマッチの結果はロードしない
            if (ApplicationSettings.IsGameModePvP) yield break;

            if (isResultLose) {
                yield return LoadSwfs(
                    LinkageSWF.MAIN_NUMBERS,
                    LinkageSWF.TAB_BAR
                );
            } else {
                yield return LoadSwfs(
                    LinkageSWF.CHARACTER,
                    LinkageSWF.CARD_DETAIL,
                    LinkageSWF.MAIN_NUMBERS,
                    LinkageSWF.TUTORIAL,

                    LinkageSWF.CARD_DETAIL_BG,
                    LinkageSWF.GACHA,

                    LinkageSWF.TAB_BAR
                );
            }
        }


        public static IEnumerator InitializeSwfBundles_QuestStart() {
            yield return LoadSwfs(
                LinkageSWF.BATTLE_START,
                LinkageSWF.COMMON_ICON
            );
        }


        public static IEnumerator InitializeSwfBundles_PvPCommon() {
            // Loads the chat bundle through the stamp routine first, then the PvP chat, stamp,
            // icon and class-match plate bundles.
            yield return InitializeSwfBundles_OpponentStamp();

            yield return LoadSwfs(
                LinkageSWF.BATTLE_CHAT_UI,
                LinkageSWF.COMMON_STAMP_UI,

                // PvP
                LinkageSWF.BATTLE_PVP,
                LinkageSWF.COMMON_ICON,
                LinkageSWF.COMMON_CLASSMATCH_PLATE
            );
        }


        public static IEnumerator InitializeSwfBundles_PvPStart() {
            yield return LoadSwfs(
                    LinkageSWF.BATTLE_PVP_START,
                    LinkageSWF.COMMON_ICON,
                    LinkageSWF.MAIN_NUMBERS
                );
        }


        public static IEnumerator InitializeSwfBundles_PvPEnd() {
            yield return LoadSwfs(
                LinkageSWF.MAIN_ASSETS,

                LinkageSWF.BATTLE_PVP,
                LinkageSWF.FRIEND,
                LinkageSWF.MAIN_NUMBERS,
                LinkageSWF.BATTLE_CLEAR,
                LinkageSWF.MAIN_PIECE,
                LinkageSWF.PVP_BATTLE,
                LinkageSWF.COMMON_ICON,

                // classmatch
                LinkageSWF.COMMON_CLASSMATCH_PLATE,
                LinkageSWF.COMMON_CLASSMATCH_TEXT
            );
        }


        /// <summary>
        /// Unloads only the two listed SWFs and removes them from the record, so Destroy does not
        /// force-unload them again. The removal matches on reference, and these are the same
        /// LinkageSWF arrays that LoadSwf and LoadSwfs record.
        /// </summary>
        public static void UnloadUnusedAssets() {
            var swfs = new List<string[]>()
            {
                LinkageSWF.COMMON_CLASSMATCH_PLATE,
                LinkageSWF.BATTLE_PVP_START
            };

            for (var i = 0; i < swfs.Count; i++) {
                LinkageSWF.UnloadSwfs(swfs[i]);
                _loadedSwfs.Remove(swfs[i]);
            }
        }


        /// <summary>
        /// Records the descriptor once and returns the load operation, which the caller yields on
        /// to wait for the bundle.
        /// </summary>
        static AssetBundleSearchAssetOperation LoadSwf(string[] pathAndSwfName) {
            if (!_loadedSwfs.Contains(pathAndSwfName)) {
                _loadedSwfs.Add(pathAndSwfName);
            }
            return LinkageSWF.LoadSwf(pathAndSwfName);
        }


        /// <summary>
        /// Records each descriptor that is not already listed, then starts a single operation for
        /// the whole batch.
        /// </summary>
        static AssetBundleSearchAssetsOperation LoadSwfs(params string[][] pathAndSwfNames) {
            foreach (var pathAndSwfName in pathAndSwfNames) {
                if (!_loadedSwfs.Contains(pathAndSwfName)) {
                    _loadedSwfs.Add(pathAndSwfName);
                }
            }
            return LinkageSWF.LoadSwfs(pathAndSwfNames);
        }
    }
}
