/*
 * Holds up to three mesh-based atlases in static slots. Each is an instantiated object whose
 * vertices are grouped in cells of VSIZE (20) and whose material shows an atlas texture.
 * InitializeAtlases fills empty slots and stores the address dictionary. GetAddress, Bake and
 * SyncVertices look up a card's atlas name and cell index, then resolve the atlas through
 * GetAtlasByName. SyncVertices moves one cell's vertices onto guide points by mapping them from a
 * given transform's local space, through world space, into the atlas object's local space.
 * ResetVertices and Revert restore the positions captured at construction, and DestroyAtlases
 * frees every instance and empties the slots.
 */
using System;
using UnityEngine;
using System.Collections;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Battles.Views
{
	/// <summary>
	/// カード3次元駒アトラス.
	/// </summary>
	public class PieceAtlas
	{
		/// <summary>
		/// Vertices per cell: cell i occupies indices 20·i to 20·i+19 of the mesh's vertex array.
		/// </summary>
		const int VSIZE = 20;

		/// <summary>
		/// アトラスの差分辞書
		/// </summary>
		static PieceAtlasDifference _atlasDifference;

		public readonly GameObject gameobject;

		readonly Mesh     _mesh;
		/// <summary>
		/// _vertices is the working copy that is edited per cell and pushed to the mesh;
		/// _vertices_origin keeps the positions read at construction for ResetVertices.
		/// </summary>
		readonly Vector3[] _vertices, _vertices_origin;

		public PieceAtlas(string name, Texture2D tex)
		{
			// A null texture leaves gameobject and the mesh fields null; SetVisible tolerates
			// that.
			if (tex == null)
			{
				UnityEngine.Debug.LogError ("tex is null");
				return;
			}

			gameobject = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.PieceAtlas);
			gameobject.name = name;
			gameobject.layer = 14;
			// MeshFilter.mesh gives this object its own mesh instance, which is why Destroy frees
			// _mesh as well as the object.
			_mesh = gameobject.GetComponent<MeshFilter>().mesh;
			// Mesh.vertices returns a copy, so edits to _vertices reach the mesh only when the
			// array is assigned back.
			_vertices = _mesh.vertices;
			_vertices_origin = new Vector3[_vertices.Length];
			_vertices.CopyTo (_vertices_origin, 0);
			Revert(tex);
		}

        #region Class Variables -------------------------------------------------------------

        public static PieceAtlas Atlas_1 { get; set; }
        public static PieceAtlas Atlas_2 { get; set; }
        public static PieceAtlas Atlas_3 { get; set; }

        #endregion ---------------------------------------------------------------------------

        #region Class Properties ------------------------------------------------------------
        public static bool IsPrepared
        {
            get
            {
                // In PvP or first-play mode only the first two slots are required, matching the
                // two-texture InitializeAtlases overload; otherwise all three must exist.
                if (ApplicationSettings.IsGameModePvP || ApplicationSettings.IsGameModeFirstPlay)
                {
                    return Atlas_1 != null && Atlas_2 != null;
                }

                return Atlas_1 != null && Atlas_2 != null && Atlas_3 != null;
            }
        }
        #endregion ---------------------------------------------------------------------------

        #region  Classs Methods -------------------------------------------------------------
        public static IEnumerator GetFirstPlayAtlasBundle(Action<Texture2D, Texture2D> callback)
        {
            var playerLogic = AssetBundleUtils.LoadBattleBoardAtlas("atlas_opbattle_player");
            // The enemy atlas load starts only after the player load finishes, each polled once
            // per frame. The callback then receives the textures as (player, enemy).
            while (playerLogic.keepWaiting) { yield return null; }

            var texture1 = playerLogic.GetAsset<Texture2D>();

            var enemyLogic = AssetBundleUtils.LoadBattleBoardAtlas("atlas_opbattle_enemy");
            while (enemyLogic.keepWaiting) { yield return null; }

            var texture2 = enemyLogic.GetAsset<Texture2D>();

            callback(texture1, texture2);
        }

        public static void InitializeAtlases(Texture2D atlas1, Texture2D atlas2, Texture2D atlas3, PieceAtlasDifference atlasDifference)
        { 
            // The ?? operator keeps an atlas that already exists, so a texture passed for a filled
            // slot is ignored until DestroyAtlases empties it. The dictionary is replaced on every
            // call.
            Atlas_1 = Atlas_1 ?? new PieceAtlas("atlas_1", atlas1);
            Atlas_2 = Atlas_2 ?? new PieceAtlas("atlas_2", atlas2);
            Atlas_3 = Atlas_3 ?? new PieceAtlas("atlas_3", atlas3);

            _atlasDifference = atlasDifference;
        }

        public static void InitializeAtlases(Texture2D atlas1, Texture2D atlas2, PieceAtlasDifference atlasDifference)
        {
            // This overload leaves Atlas_3 untouched.
            Atlas_1 = Atlas_1 ?? new PieceAtlas("atlas_1", atlas1);
            Atlas_2 = Atlas_2 ?? new PieceAtlas("atlas_2", atlas2);

            _atlasDifference = atlasDifference;
        }

        public static void DestroyAtlases()
        {
            // Slots are nulled even when already empty, so IsPrepared reports false and the next
            // InitializeAtlases builds fresh instances.
            if (Atlas_1 != null)
                Atlas_1.Destroy();
            Atlas_1 = null;

            if (Atlas_2 != null)
                Atlas_2.Destroy();
            Atlas_2 = null;

            if (Atlas_3 != null)
                Atlas_3.Destroy();
            Atlas_3 = null;
        }

        /// <summary>
        /// すべてのアトラスを表示・非表示を切り替える.
        /// </summary>
        /// <param name="value">If set to <c>true</c> value.</param>
        public static void SetVisible (int battleId, bool value)
        {
            // Null slots are skipped; each existing atlas toggles only its renderer.
            if (Atlas_1 != null) { Atlas_1.SetVisible (value); }
            if (Atlas_2 != null) { Atlas_2.SetVisible (value); }
            if (Atlas_3 != null) { Atlas_3.SetVisible (value); }
        }
        
        /// <summary>
        /// カードIdから、アトラス名とセル番号を辞書から引いて返す.
        /// </summary>
        /// <returns>The address.</returns>
        /// <param name="uniqueId">Unique identifier.</param>
        public static PieceAtlasAddress GetAddress(string uniqueId)
        {
            // Needs InitializeAtlases to have stored the dictionary first.
            return _atlasDifference.GetAtlasAddressByCardUqId(uniqueId);
        }
        
        /// <summary>
        /// アトラスのName列挙型から、アトラスオブジェクトを返す.
        /// </summary>
        /// <returns>The atlas by name.</returns>
        /// <param name="name">Name.</param>
        public static PieceAtlas GetAtlasByName(AtlasName name)
        {
            switch (name)
            {
                case AtlasName.ATLAS_1: return PieceAtlas.Atlas_1;
                case AtlasName.ATLAS_2: return PieceAtlas.Atlas_2;
                case AtlasName.ATLAS_3: return PieceAtlas.Atlas_3;
            }
            
            // Names outside the three cases give null, which Bake and SyncVertices log and stop
            // on.
            return null;
        }
        #endregion ---------------------------------------------------------------------------
        
        #region  Instance Properties ---------------------------------------------------------
        public bool IsDestroied { get; private set; }
        #endregion ---------------------------------------------------------------------------
        
        #region  Instance Methods -----------------------------------------------------------
        void Destroy ()
        {
            UnityEngine.Object.Destroy (_mesh);
            UnityEngine.Object.Destroy (gameobject);
            IsDestroied = true;
        }

        /// <summary>
        /// Bounds.centerを原点として瞬時に戻すことを試みる.
        /// </summary>
        public void ResetVertices ()
        {
            // Copies into the existing array rather than replacing it, so the same _vertices array
            // stays shared with GetVertices and SyncVertices.
            for (int i = 0, l = _vertices.Length; i < l; ++i)
            {
                _vertices[i] = _vertices_origin[i];
            }

            _mesh.vertices = _vertices;
        }

        Vector3[] GetVertices (int i)
        {
            // For example, cell 2 reads indices 40–59 and needs at least 60 vertices; otherwise
            // all 20 entries stay at Vector3.zero.
            var vertices = new Vector3[VSIZE];
            // A blank atlas (its art missing) holds no cells' vertices: the cell reads as blank.
            if (_vertices.Length >= VSIZE * (i + 1)) {
                Array.Copy (_vertices, VSIZE * i, vertices, 0, VSIZE);
            }
            return vertices;
        }
        public void Revert(Texture2D tex)
        {
            gameobject.GetComponent<Renderer>().material.mainTexture = tex;
            ResetVertices();
        }

        void SetVisible (bool value)
        {
            if (gameobject == null) { return; }

            gameobject.GetComponent<Renderer>().enabled = value;
        }

        public static void Bake(string charaUniqueID, Texture2D tex, Tribe tribe, PieceAtlasAddress peaceAtlasAddress)
        {
            // The atlas is chosen from the address looked up by id, while the cell index written
            // to comes from the peaceAtlasAddress argument. A -1 index is only logged.
            var atlasAddress = _atlasDifference.GetAtlasAddressByCardUqId(charaUniqueID);
            if (atlasAddress.AtlasCellIndex == -1)
            {
                UnityEngine.Debug.LogError(string.Format("不正なアトラスセルインデックス:{0}", charaUniqueID));
            }

            var atlas = PieceAtlas.GetAtlasByName(atlasAddress.AtlasName);
            if(atlas == null)
            {
                UnityEngine.Debug.LogError(string.Format("不正なアトラス名: {0}", charaUniqueID));
                return;
            }
            // Writes tex, with the given tribe, into the chosen atlas's current main texture at
            // that cell.
            PieceAtlasGenerator.Bake(atlas.gameobject.GetComponent<Renderer>().material.mainTexture as Texture2D, tex, tribe, peaceAtlasAddress.AtlasCellIndex);
        }

			/// <summary>
			/// アトラスの頂点座標を変更する.
			/// [ VERY IMPORTANT !!! ] 呼び出し時には guide の座標系は world 座標ではなく PlaceHolder からみたローカル座標である必要がある
			/// </summary>
			/// <param name="address">Address.</param>
			/// <param name="guide">Guide.</param>
			/// <param name="transform">Transform.</param>
			public static void SyncVertices (PieceAtlasAddress address, Vector3[] guide, Transform transform)
			{
                if(address.AtlasCellIndex == -1)
                {
                    UnityEngine.Debug.LogError(string.Format("不正なアトラスセルインデックス:{0}", address.AtlasCellIndex));
                }

                var atlas = PieceAtlas.GetAtlasByName(address.AtlasName);
                if (atlas == null)
                {
                    UnityEngine.Debug.LogError(string.Format("不正なアトラス名: {0}", address.AtlasName));
                    return;
                }

				// An atlas whose Destroy already ran is skipped, so its freed mesh is never
				// written.
				if (atlas.IsDestroied) { return; }

    			atlas.SyncVertices (address.AtlasCellIndex, guide, transform);
			}

			/// <summary>
			/// アトラスの頂点座標を変更する.
			/// [ VERY IMPORTANT !!! ] 呼び出し時には guide の座標系は world 座標ではなく PlaceHolder からみたローカル座標である必要がある
			/// </summary>
			/// <param name="i">Cell index.</param>
			/// <param name="guide">Guide.</param>
			/// <param name="transform">Transform.</param>
			void SyncVertices (int i, Vector3[] guide, Transform transform)
			{
				if (transform == null)
				{
					UnityEngine.Debug.LogError ("transform is null");
					return;
				}

				if (guide == null)
				{
					UnityEngine.Debug.LogError ("guide is null");
					return;
				}

				// Works on a copy of the cell's vertices, so any early return below leaves
				// _vertices and the mesh as they were.
				var atlasVertices = GetVertices (i);

				// guide must hold exactly VSIZE (20) points.
				if (atlasVertices.Length != guide.Length)
				{
					UnityEngine.Debug.LogError ("size of vertices is mismatch.");
					return;
				}

				var offset = Vector3.up * 0.01f; //床と重ならないように少量のオフセットを掛ける.
				Func<Vector3, Vector3> transformPoint = transform.TransformPoint;
				Func<Vector3, Vector3> gameObjectInvTransformPoint = gameobject.transform.InverseTransformPoint;

				for (int a = 0, al = atlasVertices.Length; a < al; ++a)
                {
					//transform.TransformPoint: guide[a]からのローカル座標をworld座標に変換
					//gameobject.InverseTransformPoint: world座標をグラフィックパレットからのローカル座標に変換
					var temp = transformPoint(guide[a] + offset);
					// If a conversion throws, the method returns before the copy-back, discarding
					// the partly filled cell.
					try
					{
						atlasVertices[a] = gameObjectInvTransformPoint (temp);
					}
					catch
					{
						//おそらくアプリの終了等でUnityEngine.impl.RuntimePlatform.GuessResourcesApplicationFolderが取れない模様.
						//この時atlasVerticesが空になっているみたい
						return;
					}
				}

				// Cell i is written back at indices 20·i onward, e.g. 20–39 for cell 1. The whole
				// array is then reassigned because the mesh holds its own copy.
				Array.Copy (atlasVertices, 0, _vertices, VSIZE * i, VSIZE);
				_mesh.vertices = _vertices;
			}
        #endregion ---------------------------------------------------------------------------
    }
}
