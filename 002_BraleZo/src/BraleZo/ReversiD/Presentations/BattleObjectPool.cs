/*
 * Builds and tears down static pools of board cells, pieces, characters, effect particles and
 * attack displays for a battle. Initialize returns one coroutine that chains each pool's setup
 * and, as its last step, sets IsInitialized; a call made while already initialized gets an empty
 * routine. Each particle pool first waits for an asset bundle load and keeps the instantiated
 * asset as a template in a private field. It then clones that template through a factory delegate,
 * creates its objects up front, returns them to the pool and hides the template. Destroy releases
 * every pool and template, but only once IsInitialized is true.
 */
using System;
using System.Collections;
using UnityEngine;
using UniLinq;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Data;
using BraleZo.ReversiD.Domains;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Presentations
{
    public static class BattleObjectPool
    {
        /// <summary>
        /// Instantiated assets used as templates for cloning; kept here so Destroy can remove them
        /// after the pools are released.
        /// </summary>
        private static UnityEngine.GameObject particle_dmg;
        private static UnityEngine.GameObject particle_star;
        private static UnityEngine.GameObject particle_fb;
        private static UnityEngine.GameObject particle_deadly_poison;
        private static UnityEngine.GameObject particle_deadly_update;

        /// <summary>
        /// Most of these sizes serve both as the capacity given to ObjectPool and as the number of
        /// objects created up front. Pieces and characters add more up-front objects per battle,
        /// and LENGTH_ATKDISP is only the up-front count.
        /// </summary>
        private const int LENGTH_CELL = 72;
        private const int LENGTH_PIECE = 36;
        private const int LENGTH_CHARA = 25;
        private const int LENGTH_DMG = 15;
        private const int LENGTH_STAR = 10;
        private const int LENGTH_FB = 10;
        private const int LENGTH_DEADLYPOISON = 5;
        private const int LENGTH_DEADLYUPDATE = 5;
        private const int LENGTH_ATKDISP = 2;

        /// <summary>
        /// Set only by the last step of the Initialize routine and cleared first in Destroy; it
        /// guards both methods against running twice.
        /// </summary>
        public static bool IsInitialized { get; private set; }
        public static ObjectPool<GameBoardCellView> CellPool { get; private set; }
        public static ObjectPool<GameChara> CharaPool { get; private set; }
        public static ObjectPool<GamePiece> PiecePool { get; private set; }
        public static ObjectPool<UnityEngine.ParticleSystem> DmgPool { get; private set; }
        public static ObjectPool<UnityEngine.ParticleSystem> StarPool { get; private set; }
        public static ObjectPool<FireBall> FBPool { get; private set; }
        public static ObjectPool<DeadlyPoison> DeadlyPoisonPools { get; private set; }
        public static ObjectPool<GameObject> DeadlyUpdatePool { get; private set; }
        public static ObjectPool<ATKDisplay> ATKDispPool { get; private set; }

        public static IEnumerator Initialize(int battleTotal)
        {
            if (!IsInitialized)
            {
                // The flag-setting Func comes after all nine initializers in the chain, so if the
                // routine is stopped early the flag stays false and Destroy will do nothing.
                return Routine2.Serial(
                    InitializeCellPool(),
                    InitializePiecePool(battleTotal),
                    InitializeCharaPool(battleTotal),
                    InitializeDmgPool(),
                    InitializeStarPool(),
                    InitializeFBPool(),
                    InitializeDeadlyPoisonPool(),
                    InitializeDeadlyUpdatePool(),
                    InitializeATKDispPool(),
                    Routine2.Func(() => 
                    {
                        IsInitialized = true;
                    })
                );
            }
            else
            {
                // Already initialized: return an empty routine so callers can still yield on the
                // result.
                return Routine2.Empty();
            }
        }

        public static void Destroy()
        {
            if (IsInitialized)
            {
                // Cleared before anything is released, so a repeated call stops at the guard. Each
                // property is nulled after its pool is destroyed, so a later Initialize builds a
                // fresh pool.
                IsInitialized = false;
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
                ATKDispPool.Destroy();
                ATKDispPool = null;
                // Templates are not pool items, so they are destroyed separately; Unity defers the
                // actual removal until the end of the frame.
                GameObject.Destroy(particle_dmg);
                particle_dmg = null;
                GameObject.Destroy(particle_star);
                particle_star = null;
                GameObject.Destroy(particle_fb);
                particle_fb = null;
                GameObject.Destroy(particle_deadly_poison);
                particle_deadly_poison = null;
                GameObject.Destroy(particle_deadly_update);
                particle_deadly_update = null;
            }
        }

        private static IEnumerator InitializeCellPool()
        {
            // For index i the factory names the cell Cell_ followed by i + 1, so index 0 gives
            // Cell_1.
            CellPool = new ObjectPool<GameBoardCellView>(
                LENGTH_CELL,
                i => GameBoardFactory.CreateEmptyCellView("Cell_" + (i + 1)),
                cell => cell.Reset(),
                cell => {},
                UnityEngine.GameObject.Destroy
            );

            // プール作成
            Enumerable.Range(1, LENGTH_CELL).Select(i => CellPool.New()).ToList();

            // The ToList above forces the lazy Select to run, so New is called LENGTH_CELL times;
            // without it no cells would be created before they are returned here.
            CellPool.ReturnAll();
            
            // Nothing here is asynchronous; yield break only makes this method an iterator that
            // finishes on its first step.
            yield break;
        }

        private static IEnumerator InitializePiecePool(int battleTotal)
        {
            PiecePool = new ObjectPool<GamePiece>(
                LENGTH_PIECE,
                i => GameBoardFactory.CreateGamePiece("Piece_" + (i + 1)),
                piece => piece.Reset(),
                piece => {},
                UnityEngine.GameObject.Destroy
            );
                
            // Each battle beyond the first adds 8 pieces: battleTotal 3 gives 36 + 2 × 8 = 52,
            // which is more than the LENGTH_PIECE capacity passed above. battleTotal 1 gives
            // exactly 36.
            var length = LENGTH_PIECE + (battleTotal - 1) * 8;
            
            // プール作成
            Enumerable.Range(1, length).Select(i => PiecePool.New()).ToList();

            PiecePool.ReturnAll();

            yield break;
        }

        private static IEnumerator InitializeCharaPool(int battleTotal)
        {
            CharaPool = new ObjectPool<GameChara>(
                LENGTH_CHARA,
                i => GameBoardFactory.CreateChara("Chara" + (i + 1)),
                chara => chara.Reset(),
                chara => {},
                UnityEngine.GameObject.Destroy
            );

            // Grows the same way as pieces: battleTotal 3 gives 25 + 2 × 8 = 41 characters.
            var length = LENGTH_CHARA + (battleTotal - 1) * 8;
                
            // プール作成
            Enumerable.Range(1, length).Select(i => CharaPool.New()).ToList();

            CharaPool.ReturnAll();

            yield break;
        }

        private static IEnumerator InitializeDmgPool()
        {
            // Polls keepWaiting once per frame until the bundle load completes, and only then
            // reads the asset.
            var loader = AssetBundleUtils.LoadBattleParticle("Dmg");
            while (loader.keepWaiting)
                yield return null;
            particle_dmg = UnityUtils.CreateParticle(loader.GetAsset<GameObject>());

            DmgPool = new ObjectPool<UnityEngine.ParticleSystem>(
                LENGTH_DMG,
                ParticleFactory(particle_dmg, "DMG"),
                dmg => dmg.gameObject.SetActive(false),
                dmg => {},
                dmg => UnityEngine.GameObject.Destroy(dmg.gameObject)
            );

            // ParticleFactory captured particle_dmg, so the template must exist before any clone
            // is created here.
            Enumerable.Range(1, LENGTH_DMG).Select(i => DmgPool.New()).ToList();
            
            DmgPool.ReturnAll();
            // The template is hidden only after cloning. Instantiate copies the active state at
            // call time, so the clones come from an active template.
            particle_dmg.SetActive(false);

            //hierarchy, particleの割り当て
            DmgPool.SetHierarchy(particle_dmg.GetComponent<UnityEngine.ParticleSystem>());
        }

        private static IEnumerator InitializeStarPool()
        {
            var loader = AssetBundleUtils.LoadBattleParticle("Star");
            while (loader.keepWaiting)
                yield return null;
            particle_star = UnityUtils.CreateParticle(loader.GetAsset<GameObject>());

            StarPool = new ObjectPool<UnityEngine.ParticleSystem>(
                LENGTH_STAR,
                ParticleFactory(particle_star, "Star"),
                dmg => dmg.gameObject.SetActive(false),
                dmg => {},
                UnityEngine.GameObject.Destroy
            );
                
            Enumerable.Range(1, LENGTH_STAR).Select(i => StarPool.New()).ToList();

            StarPool.ReturnAll();
            particle_star.SetActive(false);

            //hierarchy, particleの割り当て
            StarPool.SetHierarchy(particle_star.GetComponent<UnityEngine.ParticleSystem>());
        }

        private static IEnumerator InitializeFBPool()
        {
            var sub_loader = AssetBundleUtils.LoadBattleParticle("fbsub");
            // Yields the loader itself instead of polling keepWaiting as the other loaders do.
            yield return sub_loader;
            var particle_fireblasub = UnityUtils.CreateParticle(sub_loader.GetAsset<GameObject>());
            // The sub effect is registered with ParticleManager as a standalone basic particle
            // rather than pooled.
            ParticleManager.Instance.RegisterBasicParticle(
                BattleBasicParticle.FIREBALL_SUB,
                particle_fireblasub.GetComponent<UnityEngine.ParticleSystem>()
            );

            //FireBall
            var loader = AssetBundleUtils.LoadBattleParticle("FireBall");
            while (loader.keepWaiting)
                yield return null;
            particle_fb = UnityUtils.CreateParticle(loader.GetAsset<GameObject>());

            FBPool = new ObjectPool<FireBall>(
                LENGTH_FB,
                FireballFactory(particle_fb, "FireBall"),
                fb => fb.gameObject.SetActive(false),
                fb => {},
                ball => GameObject.Destroy(ball)
            );

            Enumerable.Range(1, LENGTH_FB).Select(i => FBPool.New()).ToList();

            FBPool.ReturnAll();
            // Reparenting happens after the clones were made, and Instantiate copies the hierarchy
            // as it stands at call time, so only the template carries the sub effect as a child.
            // The template then moves under the pool's container.
            particle_fireblasub.transform.parent = particle_fb.transform;
            particle_fb.transform.parent = FBPool.Container.transform;
            particle_fb.SetActive(false);

            //hierarchy, particleの割り当て
            FBPool.SetHierarchy(particle_fb.GetComponent<FireBall>());
        }

        private static IEnumerator InitializeDeadlyPoisonPool()
        {
            var spellName = "B_PS_DEADLY_2";
            var loader = AssetBundleUtils.LoadBattleSkillParticle(spellName);
            while (loader.keepWaiting)
                yield return null;
            // Instantiated directly rather than through UnityUtils.CreateParticle, which the Dmg,
            // Star and FireBall templates use.
            particle_deadly_poison = GameObject.Instantiate(loader.GetAsset<GameObject>()) as GameObject;

            // Clones are named B_PS_DEADLY1, B_PS_DEADLY2 and so on, without the _2 of the loaded
            // asset name.
            DeadlyPoisonPools = new ObjectPool<DeadlyPoison>(
                LENGTH_DEADLYPOISON,
                DeadlyPoisonFactory(particle_deadly_poison, "B_PS_DEADLY"),
                deadly => deadly.gameObject.SetActive(false),
                deadly => {},
                deadly => {
                    // Removes the ParticleSystem component first, then the object that holds it.
                    UnityEngine.GameObject.Destroy(deadly.GetComponent<UnityEngine.ParticleSystem>());
                    UnityEngine.GameObject.Destroy(deadly.gameObject);
                }
            );

            Enumerable.Range(1, LENGTH_DEADLYPOISON).Select(i => DeadlyPoisonPools.New()).ToList();
            
            DeadlyPoisonPools.ReturnAll();

            particle_deadly_poison.SetActive(false);
            DeadlyPoisonPools.SetHierarchy(particle_deadly_poison.GetComponent<DeadlyPoison>());
        }

        private static IEnumerator InitializeDeadlyUpdatePool() {
            var spellName = "PS_DEADLY_UPDATE";
            // Loaded with the battle particle loader, while the poison effect uses the skill
            // particle loader.
            var loader = AssetBundleUtils.LoadBattleParticle(spellName);
            while (loader.keepWaiting)
                yield return null;
            particle_deadly_update = GameObject.Instantiate(loader.GetAsset<GameObject>()) as GameObject;

            // Pool of bare GameObjects; clones are named PS_DEADLY_UPDATE1, PS_DEADLY_UPDATE2 and
            // so on.
            DeadlyUpdatePool = new ObjectPool<GameObject>(
                LENGTH_DEADLYUPDATE,
                GameObjectFactory(particle_deadly_update, spellName),
                deadly => deadly.SetActive(false),
                deadly => {},
                deadly => GameObject.Destroy(deadly)
            );
                
            Enumerable.Range(1, LENGTH_DEADLYUPDATE).Select(i => DeadlyUpdatePool.New()).ToList();

            DeadlyUpdatePool.ReturnAll();

            particle_deadly_update.SetActive(false);
            // Passes the GameObject itself, where the other particle pools pass a component.
            DeadlyUpdatePool.SetHierarchy(particle_deadly_update);
        }

        private static IEnumerator InitializeATKDispPool()
        {
            // Wrapped in Routine2.Func because nothing here waits on an asset load.
            return Routine2.Func(() => {
                // The capacity is the literal 10, while only LENGTH_ATKDISP (2) displays are
                // created up front. ATKDisplay is a plain object built with new, so the callbacks
                // call its own Sleep and Destroy instead of GameObject.Destroy.
                ATKDispPool = new ObjectPool<ATKDisplay>(
                    10,
                    i => new ATKDisplay(),
                    atkDisp => atkDisp.Sleep(),
                    atkDisp => {},
                    atkDisp => atkDisp.Destroy()
                );

                Enumerable.Range(1, LENGTH_ATKDISP).Select(i => ATKDispPool.New()).ToList();

                ATKDispPool.ReturnAll();
            });
        }

        /// <summary>
        /// Returns a closure over obj and name; each call clones obj and appends i + 1 to the name,
        /// so index 2 gives name followed by 3.
        /// </summary>
        private static Func<int, UnityEngine.GameObject> GameObjectFactory(UnityEngine.Object obj, string name)
        {
            return i => {
                var gameObject = UnityEngine.GameObject.Instantiate(obj) as UnityEngine.GameObject;
                gameObject.name = name + (i + 1);
                return gameObject;
            };
        }

        private static Func<int, UnityEngine.ParticleSystem> ParticleFactory(UnityEngine.Object particle, string name)
        {
            return i => {
                var gameObject = GameObject.Instantiate(particle) as GameObject;
                // The pool holds the clone's ParticleSystem component, not the GameObject.
                var particleSystem = gameObject.GetComponent<ParticleSystem>();
                gameObject.name = name + (i + 1);
                return particleSystem;
            };
        }

        private static Func<int, DeadlyPoison> DeadlyPoisonFactory(UnityEngine.Object particle, string name)
        {
            return i => {
                var gameObject = GameObject.Instantiate(particle) as GameObject;
                // The DeadlyPoison component is added to each clone as it is created, not copied
                // from the template.
                var deadlyPoison = gameObject.AddComponent<DeadlyPoison>();
                gameObject.name = name + (i + 1);
                return deadlyPoison;
            };
        }

        private static Func<int, FireBall> FireballFactory(UnityEngine.Object particle, string name)
        {
            return i => {
                var gameObject = GameObject.Instantiate(particle) as GameObject;
                // The FireBall component is added to each clone as it is created, not copied from
                // the template.
                var fireBall = gameObject.AddComponent<FireBall>();
                gameObject.name = name + (i + 1);
                return fireBall;
            };
        }
    }
}
