/*
 * Static factory that builds effect particles by loading a prefab from Resources under
 * "Particles/PowerUpAndEvolution/" and instantiating a copy on the requested camera layer. Each
 * public method maps its input (tribe, item type, power-up degree or rarity) to a prefab name.
 * Some return one instance. Others create an empty container GameObject and parent a front effect
 * and a back effect under it. The names of the Title and Get enum members double as prefab names
 * through ToString. A null name makes the helper without a position skip creation, which is how a
 * degree or rarity leaves out an effect.
 */
using UnityEngine;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Utils
{
    /// <summary>
    /// エフェクトパーティクルを作成するクラス.
    /// </summary>
    public static class ParticleFactory
    {
        /// <summary>
        /// Member names are prefab names for the front "title" effects; the digit rises with rank
        /// (2C for the lowest shown rank, 4C for the highest).
        /// </summary>
        private enum Title
        {
            Title_2C,
            Title_3C,
            Title_4C,
        }
        
        /// <summary>
        /// Member names are prefab names for the back effects, ordered C, B, A, S by rank; they
        /// pair with Title members in the rarity and power-up mappings.
        /// </summary>
        private enum Get
        {
            Get_C,
            Get_B,
            Get_A,
            Get_S,
        }

        /// <summary>
        /// 試練ボスタイプ戦闘テストパーティクルを作成する.
        /// </summary>
        /// <param name="cameraLayer"></param>
        /// <returns></returns>
        public static GameObject CreateTribeTest(int cameraLayer)
        {
            // Reuses the rank-A back prefab rather than a prefab of its own.
            GameObject go = CreateParticleByName(Get.Get_A.ToString(), cameraLayer);
            return go;
        }

        /// <summary>
        /// 強化直前背景用エフェクトの作成.
        /// </summary>
        /// <param name="cameraLayer"></param>
        /// <returns></returns>
        public static GameObject CreatePowerUpBeforeBack(int cameraLayer)
        {
            GameObject go = CreateParticleByName("PowerUp_BackEffect", cameraLayer);
            return go;
        }

        /// <summary>
        /// 強化画面で素材が当たった時のパーティクルの作成.
        /// </summary>
        /// <param name="tribe">種族.</param>
        /// <param name="position">ワールド座標.</param>
        /// <param name="cameraLayer"></param>
        /// <returns></returns>
        public static GameObject CreatePowerUpMaterialParticle(Tribe tribe, Vector3 position, int cameraLayer)
        {
            // Stays null for any tribe outside the three cases; the error is logged and the call
            // still goes ahead with that null name.
            string name = null;
            switch (tribe)
            {
            case Tribe.GOD:
                name = "PowerUp_PeiceEffect_God";
                break;
            case Tribe.DEMON:
                name = "PowerUp_PeiceEffect_Evil";
                break;
            case Tribe.DRAGON:
                name = "PowerUp_PeiceEffect_Dragon";
                break;
            default:
                Debug.LogError("Tribe is invalid.");
                break;
            }

            // The position overload places the instance at the given world position with identity
            // rotation, and does not parent it.
            GameObject go = CreateParticleByName(name, cameraLayer, position);
            return go;
        }

        /// <summary>
        /// 強化結果パーティクルを作成する.
        /// </summary>
        /// <param name="degree"></param>
        /// <param name="frontCameraLayer"></param>
        /// <param name="backCameraLayer"></param>
        /// <returns></returns>
        public static GameObject CreatePowerUpLevelUp(PowerUpDegree degree, int frontCameraLayer, int backCameraLayer)
        {
            // The container only groups the two effects; destroying it removes both. Example:
            // SUCCESS gives a Title_3C front and a Get_B back. FAILURE gives null names to both,
            // so the container comes back with no children.
            GameObject go = new GameObject("PowerUpLevelUpEffects_" + degree.ToString());
            CreatePowerUpLevelUpFront(go, degree, frontCameraLayer);
            CreatePowerUpLevelUpBack(go, degree, backCameraLayer);
            return go;
        }

        /// <summary>
        /// 進化演出用インストパーティクルを作成する.
        /// </summary>
        /// <returns></returns>
        public static GameObject CreateEvolutionBefore(int cameraLayer)
        {
            return CreateParticleByName("Evolution_FrontEffect", cameraLayer);
        }

        /// <summary>
        /// 進化演出用の弾いたアイテムのパーティクルを作成する.
        /// </summary>
        /// <param name="position">ワールド座標.</param>
        /// <param name="cameraLayer"></param>
        /// <returns></returns>
        public static GameObject CreateEvolutionItem(EvolutionItemType type, Vector3 position, int cameraLayer)
        {
            // The default falls back to the same yellow prefab as METAL, so an unmapped item type
            // still shows an effect instead of failing.
            string particleName = null;

            switch (type)
            {
            case EvolutionItemType.JEWEL:
                particleName = "Evolution_ItemEffectBlue";
                break;
            case EvolutionItemType.MATERIAL:
                particleName = "Evolution_ItemEffectGreen";
                break;
            case EvolutionItemType.CARD:
                particleName = "Evolution_ItemEffectRed";
                break;
            case EvolutionItemType.METAL:
                particleName = "Evolution_ItemEffectYellow";
                break;

            default:
                particleName = "Evolution_ItemEffectYellow";
                break;
            }

            return CreateParticleByName(particleName, cameraLayer, position);
        }

        /// <summary>
        /// 進化結果用のパーティクルを作成する.
        /// </summary>
        /// <param name="frontCameraLayer"></param>
        /// <param name="backCameraLayer"></param>
        /// <returns></returns>
        public static GameObject CreateEvolutionResult(int frontCameraLayer, int backCameraLayer)
        {
            GameObject go = new GameObject("EvolutionResultEffects");
            // The named container_go argument binds to the overload without a position, so the
            // instance keeps the prefab's own placement and is parented under the container.
            CreateParticleByName(Title.Title_4C.ToString(), frontCameraLayer, container_go: go);
            // Passing 0 as the back layer skips the back effect, leaving only the front title.
            if (backCameraLayer != 0)
            {
                CreateParticleByName(Get.Get_S.ToString(), backCameraLayer, container_go: go);
            }
            
            return go;
        }
        
        /// <summary>
        /// カード入手演出パーティクルを作成する.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="frontCameraLayer"></param>
        /// <param name="backCameraLayer"></param>
        /// <returns></returns>
        public static GameObject CreateCardRarity(RarityType type, int frontCameraLayer, int backCameraLayer)
        {
            // The rarity is appended to the container's name, e.g. "CardRarityEffect_S_plus" for
            // S_plus.
            GameObject go = new GameObject("CardRarityEffect_" + type.ToString());
            
            switch (type)
            {
            case RarityType.C:
            case RarityType.C_plus:
                // C and C_plus get only a back effect and no front title. B, A and S pair
                // Title_2C/3C/4C with Get_B/A/S, and each plus variant matches its base rank.
                CreateParticleByName(Get.Get_C.ToString(), backCameraLayer, container_go: go);
                break;
                
            case RarityType.B:
            case RarityType.B_plus:
                CreateParticleByName(Title.Title_2C.ToString(), frontCameraLayer, container_go: go);
                CreateParticleByName(Get.Get_B.ToString(), backCameraLayer, container_go: go);
                break;
                
            case RarityType.A:
            case RarityType.A_plus:
                CreateParticleByName(Title.Title_3C.ToString(), frontCameraLayer, container_go: go);
                CreateParticleByName(Get.Get_A.ToString(), backCameraLayer, container_go: go);
                break;
                
            case RarityType.S:
            case RarityType.S_plus:
                CreateParticleByName(Title.Title_4C.ToString(), frontCameraLayer, container_go: go);
                CreateParticleByName(Get.Get_S.ToString(), backCameraLayer, container_go: go);
                break;
                
            default:
                // An unknown rarity is logged, and the empty container is still returned, so
                // callers always receive a non-null object.
                Debug.LogError("Invalid type." + type);
                break;
            }

            return go;
        }
        
        /// <summary>
        /// クラスアップのパーティクルを作成する.
        /// </summary>
        /// <param name="cameraLayer"></param>
        /// <returns></returns>
        public static GameObject CreateClassUp(int cameraLayer)
        {
            GameObject go = CreateParticleByName("ClassUp_BackEffect", cameraLayer);
            return go;
        }

        /// <summary>
        /// バトル画面の背景のスパークパーティクルを作成する.
        /// </summary>
        /// <param name="cameraLayer"></param>
        /// <returns></returns>
        public static GameObject CreateSparksParticle(int cameraLayer)
        {
            return CreateParticleByName("BatttleTopView_BackGroundSparks", cameraLayer);
        }

        /// <summary>
        /// ガチャBINGO背景のスパークパーティクルを作成する.
        /// </summary>
        /// <param name="cameraLayer"></param>
        /// <returns></returns>
        public static GameObject CreateGachaBingoParticle(int cameraLayer)
        {
            return CreateParticleByName("BINGO_BG_Stars", cameraLayer);
        }

        /// <summary>
        /// Loads the prefab, passes its transform and the layer to UnityUtils.SetLayer before
        /// cloning so the clone is made from the prefab as set, and optionally parents it under a
        /// container. Returns null without loading when name is null; both level-up helpers rely on
        /// this for FAILURE and unknown degrees.
        /// </summary>
        private static GameObject CreateParticleByName(string name, int layer, GameObject container_go = null)
        {
            if (name == null)
            {
                return null;
            }

            GameObject prefab = Resources.Load<GameObject>("Particles/PowerUpAndEvolution/" + name);
            UnityUtils.SetLayer(prefab.transform, layer);
            GameObject go = Object.Instantiate(prefab) as GameObject;

            if (container_go != null)
            {
                // Assigning transform.parent keeps the instance's world position, so a child keeps
                // the prefab's placement rather than being offset by the container.
                go.transform.parent = container_go.transform;
            }
            
            return go;
        }

        /// <summary>
        /// Unlike the overload above, this one has no null-name check before building the Resources
        /// path.
        /// </summary>
        private static GameObject CreateParticleByName(string name, int layer, Vector3 position, GameObject container_go = null)
        {
            GameObject prefab = Resources.Load<GameObject>("Particles/PowerUpAndEvolution/" + name);
            UnityUtils.SetLayer(prefab.transform, layer);
            GameObject go = Object.Instantiate(prefab, position, Quaternion.identity) as GameObject;

            if (container_go != null)
            {
                go.transform.parent = container_go.transform;
            }

            return go;
        }

        /// <summary>
        /// Picks the front title by degree. SUCCESS and EXCELLENT share Title_3C, so only the back
        /// effect tells them apart. FAILURE and unknown degrees leave name null, so nothing is
        /// created.
        /// </summary>
        private static GameObject CreatePowerUpLevelUpFront(GameObject container_go, PowerUpDegree degree, int cameraLayer)
        {
            string name = null;
            switch (degree)
            {
            case PowerUpDegree.NORMAL:
                name = Title.Title_2C.ToString();
                break;
            case PowerUpDegree.SUCCESS:
                name = Title.Title_3C.ToString();
                break;
            case PowerUpDegree.EXCELLENT:
                name = Title.Title_3C.ToString();
                break;
            case PowerUpDegree.MARVELOUS:
                name = Title.Title_4C.ToString();
                break;
            case PowerUpDegree.FAILURE:
                name = null;
                break;
            default:
                Debug.LogError("Invalid degree.");
                break;
            }

            return CreateParticleByName(name, cameraLayer, container_go);
        }
        
        /// <summary>
        /// Picks the back effect by degree, one Get rank each: NORMAL→C, SUCCESS→B, EXCELLENT→A,
        /// MARVELOUS→S. FAILURE and unknown degrees leave name null and produce no instance.
        /// </summary>
        private static GameObject CreatePowerUpLevelUpBack(GameObject container_go, PowerUpDegree degree, int cameraLayer)
        {
            string name = null;
            switch (degree)
            {
            case PowerUpDegree.NORMAL:
                name = Get.Get_C.ToString();
                break;
            case PowerUpDegree.SUCCESS:
                name = Get.Get_B.ToString();
                break;
            case PowerUpDegree.EXCELLENT:
                name = Get.Get_A.ToString();
                break;
            case PowerUpDegree.MARVELOUS:
                name = Get.Get_S.ToString();
                break;
            case PowerUpDegree.FAILURE:
                name = null;
                break;
            default:
                Debug.LogError("Invalid degree.");
                break;
            }

            return CreateParticleByName(name, cameraLayer, container_go);
        }
    }
}
