/*
 * Builds a cache of battle assets from Unity's Resources folder and hands out typed references or
 * fresh instances of them. Initialize loads every BattleEmbededResource value except NONE. It
 * finds each one by joining the directory chosen in GetAssetDirectory with the enum name, and it
 * uses the Unity type that GetAssetType picks from that directory. Load, the Instantiate overloads
 * and InstantiateGoThenGetMonoBehaviour all read that dictionary. Initialize must therefore run
 * before them and again after ClearAll drops the cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Views;

namespace BraleZo.ReversiD.Battles
{
    public static class BattleEmbededResourceLoader
    {
        /// <summary>
        /// Resource-relative directory prefixes. Each ends in a slash, so GetAssetPath can append
        /// the enum name directly.
        /// </summary>
        const string PREFAB_DIRECTORY = @"GameBoardPrefabs/";
        const string MESH_DIRECTORY = @"GameBoardPrefabs/Mesh/";
        const string TEXTURE_DIRECTORY = @"GameBoardPrefabs/Textures/";
        const string STAGE_DIRECTORY = @"Stages/";
        const string BLOCK_DIRECTORY = @"Stages/Block/";
        const string PARTICLE_DIRECTORY = @"Particles/";
        const string BATTLE_PARTICLE_DIRECTORY = @"Particles/Battle/";
        const string BATTLE_UI_PARTICLE_DIRECTORY = @"Particles/Battle/BattleUI/";
        const string MASKS_DIRECTORY = @"Masks/";
        const string MASKS_IMAGE_DIRECTORY = @"Masks/Images/";
        const string JSON_DIRECTORY = @"Jsons/";

        /// <summary>
        /// Maps each resource id to its loaded asset. It is null until Initialize runs and after
        /// ClearAll. An entry can hold null when Resources.Load finds nothing at the computed path.
        /// </summary>
        static Dictionary<BattleEmbededResource, UnityEngine.Object> cache;

        public static void Initialize()
        {
            // Loads every asset eagerly in one pass. NONE is skipped, so it never gets an entry
            // and Load(NONE) takes the not-cached exception path.
            cache = Enum.GetValues(typeof(BattleEmbededResource))                
                .Cast<BattleEmbededResource>()
                .Where(ber => ber != BattleEmbededResource.NONE)
                .ToDictionary(assetId => assetId, assetId => Resources.Load(GetAssetPath(assetId), GetAssetType(assetId)));
        }

        /// <summary>
        /// The type of each asset, by its directory: textures and meshes as such, the stage's
        /// combined material, and prefabs for the rest.
        /// </summary>
        private static Type GetAssetType(BattleEmbededResource assetName)
        {
            // combined lives in the stage directory, which otherwise yields GameObject, so it is
            // checked before the directory lookup.
            if (assetName == BattleEmbededResource.combined) return typeof(Material);
            var directory = GetAssetDirectory(assetName);
            // For example, TribeGod maps to the texture directory and loads as Texture2D,
            // block_base_mesh loads as Mesh, and WorldScene falls through to GameObject.
            return directory == TEXTURE_DIRECTORY ? typeof(Texture2D) : directory == MESH_DIRECTORY ? typeof(Mesh) : typeof(GameObject);
        }

        public static void ClearAll()
        {
            cache = null;
        }

        public static T Load<T>(BattleEmbededResource assetId) where T : UnityEngine.Object
        {
            // Throws for ids that Initialize skipped, such as NONE.
            if (!cache.ContainsKey(assetId)) {
                throw new Exception(string.Format("{0}がキャッシュされてません。ResourceLoader.Initialize()を呼ぶ必要があります。", assetId));
            }

            // The cast throws InvalidCastException when T does not match the type the asset was
            // loaded as. An entry that holds null comes back as null.
            return (T)cache[assetId];
        }

        public static T Instantiate<T>(BattleEmbededResource assetId) where T : UnityEngine.Object
        {
            // Returns early, because NONE has no cache entry and Load would throw for it.
            if(assetId == BattleEmbededResource.NONE) { return null; }
            return UnityEngine.Object.Instantiate(Load<T>(assetId));
        }

        /// <summary>
        /// The particle of the resource of that name, or null when no resource has the name.
        /// </summary>
        public static ParticleSystem Instantiate(string name)
        {
            BattleEmbededResource assetId;
            // Enum.TryParse is case-sensitive here and also accepts numeric strings. A name that
            // matches no value yields null instead of throwing.
            if (!Enum.TryParse(name, out assetId)) return null;
            var go = Instantiate<GameObject>(assetId);
            // Returns null when the resource is NONE. The result is also null when the
            // instantiated object has no ParticleSystem component.
            return go != null ? go.GetComponent<ParticleSystem>() : null;
        }

        public static MonoBehaviour InstantiateGoThenGetMonoBehaviour(BattleEmbededResource assetId, string className)
        {
            GameObject go = Instantiate<GameObject>(assetId);
            // GetComponent(string) looks the component up by its type name. A missing component,
            // or one that is not a MonoBehaviour, becomes null through the as-cast and is reported
            // by the exception below.
            MonoBehaviour mb = go.GetComponent(className) as MonoBehaviour;
            if (mb == null) throw new Exception("Not found the behavior has such a name " + className);
            return mb;
        }

        public static BattleEmbededResource GetAreaBlock(int i)
        {
            // Maps the indices 1 to 3 onto the three area block prefabs.
            switch (i) {
                case 1: return BattleEmbededResource.AreaBlock1;
                case 2: return BattleEmbededResource.AreaBlock2;
                case 3: return BattleEmbededResource.AreaBlock3;
                default:
                    Debug.LogError(string.Format("invalid areablock index: {0}", i));
                    // Any other index, such as 0 or 4, is logged and falls back to AreaBlock3, so
                    // callers always get a loadable id.
                    return BattleEmbededResource.AreaBlock3;
            }
        }

        private static string GetAssetPath(BattleEmbededResource assetName)
        {
            // The enum name is the file name. For example, AreaBlock2 gives
            // "Stages/Block/AreaBlock2".
            return string.Format("{0}{1}", GetAssetDirectory(assetName), assetName);
        }

        private static string GetAssetDirectory(BattleEmbededResource assetName)
        {
            // Values listed here choose the directory and, through GetAssetType, the loaded type.
            // A new enum value left out of this switch is logged and treated as a prefab.
            switch (assetName) {
                case BattleEmbededResource.AvoidFX:
                case BattleEmbededResource.GameChara:
                case BattleEmbededResource.GamePiece:
                case BattleEmbededResource.CharaThumb:
                case BattleEmbededResource.GameBoardView:   
                case BattleEmbededResource.GameBoardCellView:   
                case BattleEmbededResource.Aura_mini:
                case BattleEmbededResource.Aura:
                case BattleEmbededResource.PiecePopup:
                case BattleEmbededResource.AvoidMark:
                case BattleEmbededResource.Cell_Modify_CharaBUFF:
                case BattleEmbededResource.Cell_Modify_GOD:
                case BattleEmbededResource.Cell_Modify_DEMON:
                case BattleEmbededResource.Cell_Modify_DRAGON:
                case BattleEmbededResource.Cell_Modify_HEAL:
                case BattleEmbededResource.Cell_Modify_DMG:
                case BattleEmbededResource.Cell_Modify_SAVOID:
                case BattleEmbededResource.Cell_Modify_QUESTION:
                case BattleEmbededResource.Cell_Modify_EMPTY:
                case BattleEmbededResource.Cell_Modify_CharaBUFF_WithOwner:
                case BattleEmbededResource.Cell_Modify_GOD_WithOwner:
                case BattleEmbededResource.Cell_Modify_DEMON_WithOwner:
                case BattleEmbededResource.Cell_Modify_DRAGON_WithOwner:
                case BattleEmbededResource.Cell_Modify_HEAL_WithOwner:
                case BattleEmbededResource.Cell_Modify_DMG_WithOwner:
                case BattleEmbededResource.Cell_Modify_SAVOID_WithOwner:
                case BattleEmbededResource.Flash_CharaBUFF:
                case BattleEmbededResource.Flash_GOD:
                case BattleEmbededResource.Flash_DEMON:
                case BattleEmbededResource.Flash_DRAGON:
                case BattleEmbededResource.Flash_DmgA:
                case BattleEmbededResource.Flash_DmgB:
                case BattleEmbededResource.Flash_HEAL:
                case BattleEmbededResource.Flash_SAVOID:
                case BattleEmbededResource.PieceAtlas:
                case BattleEmbededResource.puttableCell_slight:
                case BattleEmbededResource.puttableCell:
                case BattleEmbededResource.puttableCell_skill:
                case BattleEmbededResource.puttableCell_combo:
                case BattleEmbededResource.selectedCell:
                case BattleEmbededResource.fbsub:
                case BattleEmbededResource.FireBall:
                case BattleEmbededResource.Dmg:
                case BattleEmbededResource.Star:
                case BattleEmbededResource.ComboLine:
                case BattleEmbededResource.ComboLineFire:
                case BattleEmbededResource.ComboCircle:
                case BattleEmbededResource.Clear:
                case BattleEmbededResource.PieceStar:
                case BattleEmbededResource.Smoke:
                case BattleEmbededResource.Win:
                case BattleEmbededResource.BonusTribeGod:
                case BattleEmbededResource.BonusTribeDemon:
                case BattleEmbededResource.BonusTribeDragon:
                case BattleEmbededResource.BonusTribeOthers:
                case BattleEmbededResource.CellHeal:
                case BattleEmbededResource.CellDamageA:
                case BattleEmbededResource.CellDamageB:
                case BattleEmbededResource.CellSavoid:
                    return PREFAB_DIRECTORY;

                case BattleEmbededResource.TribeGod: 
                case BattleEmbededResource.TribeEvil: 
                case BattleEmbededResource.TribeDragon:
                case BattleEmbededResource.question:
                case BattleEmbededResource.void_mini:
                case BattleEmbededResource.void_effect:
                    return TEXTURE_DIRECTORY;
                           
                   case BattleEmbededResource.WorldScene: 
                   case BattleEmbededResource.combined:   
                    return STAGE_DIRECTORY;
                    
                   case BattleEmbededResource.block_base_mesh:
                   case BattleEmbededResource.block_corner_mesh: 
                    return MESH_DIRECTORY;
                           
                   case BattleEmbededResource.AreaBlock1:
                   case BattleEmbededResource.AreaBlock2:
                   case BattleEmbededResource.AreaBlock3:
                    return BLOCK_DIRECTORY;
                    
                   case BattleEmbededResource.effect_decrease:
                   case BattleEmbededResource.effect_increase:
                   case BattleEmbededResource.promotion_lose:
                    return BATTLE_UI_PARTICLE_DIRECTORY;
                    
                default:
                    Debug.LogError(string.Format("can't determine directory: {0}", assetName));
                    return PREFAB_DIRECTORY;
            }
        }
    }
}
