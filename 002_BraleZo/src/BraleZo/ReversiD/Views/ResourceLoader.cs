/*
 * Loads every battle asset named by BattleEmbededResource once from Unity's Resources folders and
 * serves it from a static cache. Initialize must run first: it maps each enum value except NONE to
 * a path made of a per-kind directory plus the enum name, and stores what Resources.Load returns.
 * Load casts a cached entry to the requested type, and Instantiate clones it.
 * InstantiateGoThenGetMonoBehaviour clones a prefab and fetches a component by type name.
 * GetAreaBlock turns an index into one of the area block assets.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Views
{
    // 逆オセロで使用するリソースのみ読み込み、キャッシュする、
    public static class ResourceLoader {
		/// <summary>
		/// These paths are relative to a Resources folder, as Resources.Load expects, and
		/// GetAssetDirectory chooses among them.
		/// </summary>
		private const string PREFAB_DIRECTORY = "GameBoardPrefabs/";
		private const string MESH_DIRECTORY = "GameBoardPrefabs/Mesh/";
		private const string TEXTURE_DIRECTORY = "GameBoardPrefabs/Textures/";
		private const string STAGE_DIRECTORY = "Stages/";
		private const string BLOCK_DIRECTORY = "Stages/Block/";
		private const string PARTICLE_DIRECTORY = "Particles/";
		private const string BATTLE_PARTICLE_DIRECTORY = "Particles/Battle/";
		private const string BATTLE_UI_PARTICLE_DIRECTORY = "Particles/Battle/BattleUI/";
		private const string MASKS_DIRECTORY = "Masks/";
		private const string MASKS_IMAGE_DIRECTORY = "Masks/Images/";
		private const string JSON_DIRECTORY = "Jsons/";

		/// <summary>
		/// This is null until Initialize runs, and its keys cover every enum value except NONE. An
		/// asset that Resources.Load cannot find is stored as a null value rather than left out.
		/// </summary>
		private static Dictionary<BattleEmbededResource, UnityEngine.Object> cache;


		public static void Initialize() {
			cache = Enum.GetValues(typeof(BattleEmbededResource)).Cast<BattleEmbededResource>().Where(ber => ber != BattleEmbededResource.NONE)
				.ToDictionary(assetId => assetId,
					assetId => Resources.Load(GetAssetPath(assetId)));
		}
		
		/// <summary>
		/// 指定したEnum名のリソースを取得する
		/// </summary>
		public static T Load<T>(BattleEmbededResource assetId) where T : UnityEngine.Object {
			// Keys absent from the cache, such as NONE, raise this exception; a cached object of
			// another type makes the cast below throw InvalidCastException.
			if(!cache.ContainsKey(assetId)) {
                throw new Exception(string.Format("{0}がキャッシュされてません。ResourceLoader.Initialize()を呼ぶ必要があります。",assetId));
			}
            return (T)cache[assetId];
		}
		
		/// <summary>
		/// 指定したEnum名のリソースのインスタンスを返す
		/// </summary>
		/// <returns>GameObjectのインスタンス</returns>
		public static T Instantiate<T>(BattleEmbededResource assetId) where T : UnityEngine.Object {
            // NONE short-circuits to null, so no lookup or clone happens for it; any other id
            // clones the cached object through Object.Instantiate.
            return assetId == BattleEmbededResource.NONE ? null : (T)GameObject.Instantiate(Load<T>(assetId));
		}

        public static MonoBehaviour InstantiateGoThenGetMonoBehaviour(BattleEmbededResource assetId, string className) {
            GameObject go = Instantiate<GameObject>(assetId);
            // Looks the component up by its type name string; a name with no matching component on
            // the clone throws rather than returning null.
            MonoBehaviour mb = go.GetComponent(className) as MonoBehaviour;
            if(mb == null) {
                throw new System.Exception("Not found the behavior has such a name " + className);
            }
            return mb;
        }

		public static BattleEmbededResource GetAreaBlock(int i){
			// Indices 1 to 3 map directly; anything else logs an error and falls back to
			// AreaBlock3, so 0 and 4 both give AreaBlock3.
			switch(i){
				case 1: return BattleEmbededResource.AreaBlock1;
				case 2: return BattleEmbededResource.AreaBlock2;
				case 3: return BattleEmbededResource.AreaBlock3;
			}
            Debug.LogError(string.Format("invalid areablock index: {0}", i));
			return BattleEmbededResource.AreaBlock3;

		}
		
		private static string GetAssetPath(BattleEmbededResource assetName){
            // Directory plus enum name, e.g. AreaBlock1 gives "Stages/Block/AreaBlock1".
            return string.Format("{0}{1}",GetAssetDirectory(assetName),assetName);
		}
		
		/// <summary>
		/// アセットの種類から対応するディレクトリを返す
		/// </summary>
		/// <param name="assetName">アセット名</param>
		/// <returns>アセットが含まれるディレクトリ名</returns>
		private static string GetAssetDirectory(BattleEmbededResource assetName)
		{
			// Each enum value must be listed here to load from the right folder; an unlisted value
			// logs an error and is looked up under the prefab directory.
			switch(assetName){
				// PREFAB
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
				case BattleEmbededResource.Cell_Modify_QUESTION: 
				case BattleEmbededResource.Cell_Modify_EMPTY: 
				case BattleEmbededResource.Cell_Modify_CharaBUFF_WithOwner: 
				case BattleEmbededResource.Cell_Modify_GOD_WithOwner: 
				case BattleEmbededResource.Cell_Modify_DEMON_WithOwner: 
				case BattleEmbededResource.Cell_Modify_DRAGON_WithOwner: 
				case BattleEmbededResource.Cell_Modify_HEAL_WithOwner: 
				case BattleEmbededResource.Cell_Modify_DMG_WithOwner: 
				case BattleEmbededResource.Tribe_GOD: 
				case BattleEmbededResource.Tribe_DEMON: 
				case BattleEmbededResource.Tribe_DRAGON: 
				case BattleEmbededResource.Tribe_ALL: 
				case BattleEmbededResource.Cell_HEAL: 
				case BattleEmbededResource.Cell_DMG_A: 
				case BattleEmbededResource.Cell_DMG_B: 
				case BattleEmbededResource.Cell_QUESTION: 
				case BattleEmbededResource.Cell_BLACKONLY: 
				case BattleEmbededResource.Cell_WHITEONLY: 
				case BattleEmbededResource.Flash_CharaBUFF: 
				case BattleEmbededResource.Flash_GOD: 
				case BattleEmbededResource.Flash_DEMON: 
				case BattleEmbededResource.Flash_DRAGON: 
				case BattleEmbededResource.Flash_DmgA: 
				case BattleEmbededResource.Flash_DmgB: 
				case BattleEmbededResource.Flash_HEAL:
				case BattleEmbededResource.PieceAtlas: 
				case BattleEmbededResource.puttableCell_slight: 
				case BattleEmbededResource.puttableCell: 
				case BattleEmbededResource.puttableCell_skill: 
				case BattleEmbededResource.puttableCell_combo: 
					return PREFAB_DIRECTORY;

				// TEXTURE
				case BattleEmbededResource.TribeGod:
				case BattleEmbededResource.TribeEvil:
				case BattleEmbededResource.TribeDragon: 
				case BattleEmbededResource.question: 
				case BattleEmbededResource.void_mini: 
				case BattleEmbededResource.void_effect: 
					return TEXTURE_DIRECTORY;
					
					
				//STAGE
				case BattleEmbededResource.WorldScene: 
				case BattleEmbededResource.combined: 
					return STAGE_DIRECTORY;
				
				//MESH
				case BattleEmbededResource.block_base_mesh: 
				case BattleEmbededResource.block_corner_mesh: 
					return MESH_DIRECTORY;

					
				case BattleEmbededResource.AreaBlock1:
				case BattleEmbededResource.AreaBlock2:
				case BattleEmbededResource.AreaBlock3: 
					return BLOCK_DIRECTORY;
				case BattleEmbededResource.effect_decrease:
				case BattleEmbededResource.effect_increase: 
					return BATTLE_UI_PARTICLE_DIRECTORY;
				case BattleEmbededResource.chat: 
					return JSON_DIRECTORY;

				default:	
                    Debug.LogError(string.Format("can't determine directory: {0}",assetName));
                    return PREFAB_DIRECTORY;
			}

		}


		
	}
}
