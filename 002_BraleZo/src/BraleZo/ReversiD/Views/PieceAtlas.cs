/*
 * Keeps one shared mesh per piece atlas and moves each piece's block of vertices onto a guide
 * shape, so that many pieces can be drawn from one object and one texture. Static members hold a
 * single player atlas and one opponent atlas per battle id, along with the map from unique id to
 * piece index that the string overload of SyncVertices uses. InitializePlayerAtlas must run before
 * string lookups can succeed. SyncVertices also does nothing until a player atlas exists. Revert
 * and ResetVertices return an atlas to its original vertex layout so it can be reused.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using UniLinq;

namespace BraleZo.ReversiD.Views
{
	public class PieceAtlas
	{
		/// <summary>
		/// Each piece owns this many consecutive vertices, so piece i occupies indices VSIZE*i
		/// through VSIZE*i+19.
		/// </summary>
		const int VSIZE = 20;
		public readonly GameObject gameobject;
		readonly Mesh _mesh;
		/// <summary>
		/// The original vertex positions, kept so ResetVertices can undo every SyncVertices call.
		/// </summary>
		readonly Vector3[] _vertices, _vertices_origin;

		public PieceAtlas(string name, Texture2D tex)
		{
			if (tex == null) {
				Debug.LogError ("tex is null");
				return;
			}

			gameobject = ResourceLoader.Instantiate<GameObject>(BattleEmbededResource.PieceAtlas);
			gameobject.name = name;
			gameobject.layer = 14;
			_mesh = gameobject.GetComponent<MeshFilter> ().mesh;
			_vertices = _mesh.vertices;
			_vertices_origin = new Vector3[_vertices.Length];
			_vertices.CopyTo (_vertices_origin, 0);
			Revert (tex);
		}

		static Dictionary<string, int> uqidToIndex = new Dictionary<string, int> ();
		#region static members member

		public static PieceAtlas Atlas_player { get; set; }

		public static Dictionary<int, PieceAtlas> Atlas_enemy { get; set; }

		public static bool IsPrepared
		{
			get{ return Atlas_player != null && Atlas_enemy != null;}
		}

		public static void InitializePlayerAtlas(Texture2D atlas_player, Dictionary<string, int> dic)
		{
			// Only the first call takes effect, so any later dictionary or texture is ignored
			// until DestroyPlayerAtlas runs.
			if (Atlas_player != null) {return;}
			// The caller's dictionary is stored by reference, so DestroyPlayerAtlas clears the
			// caller's instance too.
			uqidToIndex = dic;
			Atlas_player = new PieceAtlas ("atlas_player", atlas_player);
		}

		public static void InitializeOpponentAtlas(Texture2D atlas_enemy, int battleId)
		{
			if(Atlas_enemy == null){Atlas_enemy = new Dictionary<int, PieceAtlas> ();}
			// A battle id that is already present reuses its atlas by swapping the texture and
			// resetting the vertices.
			if (Atlas_enemy.ContainsKey (battleId)) {
				Atlas_enemy [battleId].Revert (atlas_enemy);
			} else {
				Atlas_enemy.Add (battleId, new PieceAtlas ("atlas_enemy" + battleId, atlas_enemy));
			}
		}
		public static void DestroyPlayerAtlas()
		{
			uqidToIndex.Clear ();
			if(Atlas_player == null) { return; }
			Atlas_player.Destroy();
			Atlas_player = null;
		}
		public static void DestroyOpponentAtlas()
		{
			if (Atlas_enemy != null)
				Atlas_enemy.Values.ToList ().ForEach (atlas => atlas.Destroy ());
			Atlas_enemy = null;
		}
		public static void SetVisible(int battleId, bool value)
		{
			if (Atlas_player != null) {
				Atlas_player.gameobject.GetComponent<Renderer>().enabled = value;
			}
			if (Atlas_enemy != null) 
			{
				Atlas_enemy.ToList().ForEach(kvp => {
					// Only the atlas for the given battle id can become visible, and all other
					// opponent atlases are hidden and deactivated.
					kvp.Value.gameobject.GetComponent<Renderer>().enabled = value && kvp.Key == battleId;
					kvp.Value.gameobject.SetActive(value && kvp.Key == battleId);
				});
			}
		}
		#endregion static members member

		public bool IsDestroied { get; private set; }
		public void Destroy()
		{
			// MeshFilter.mesh returns a per-object mesh instance, which is not freed with the
			// GameObject, so it is destroyed separately.
			UnityEngine.Object.Destroy (_mesh);
			UnityEngine.Object.Destroy(gameobject);
			IsDestroied = true;
		}

		public void ResetVertices() 
		{
			var size = _vertices.Length;
			for (var i = 0; i < size; i++) {
				_vertices [i] = _vertices_origin [i];
			}
			_mesh.vertices = _vertices;
		}

		Vector3[] GetVertices(int i)
		{
			var result = new Vector3[VSIZE];
			// Copies piece i's block, for example vertices 60 to 79 when i is 3, and throws if i
			// is beyond the mesh.
			Array.Copy(_vertices, VSIZE*i, result, 0, VSIZE);
			return result;
		}

		public void Revert (Texture2D tex) 
		{
			gameobject.GetComponent<Renderer> ().material.mainTexture = tex;
			ResetVertices ();
		}

		public void Clear(int index)
		{
			if (gameobject == null) { return; }
			if (gameobject.GetComponent<Renderer> () == null) { return; }
			if (gameobject.GetComponent<Renderer> ().material == null) { return; }
			CompositeTextureUtils.Clear (gameobject.GetComponent<Renderer> ().material.mainTexture as Texture2D, index);
		}

		public void SyncVertices (string uniqueId, Vector3[] guide, Transform transform)
		{
			if (uqidToIndex.ContainsKey (uniqueId)) {
				SyncVertices (uqidToIndex[uniqueId], guide, transform);
			} else {
				Debug.LogError (string.Format("{0}は辞書にない",uniqueId));
			}
		}

		public void SyncVertices (int i, Vector3[] guide, Transform transform)
		{
			// The target space is always the player atlas's transform, even when this instance is
			// an opponent atlas.
			if (Atlas_player == null) { return; }
			if (Atlas_player.IsDestroied) { return; }
			if (transform == null) { Debug.LogError ("transform is null"); return; }
			if (guide == null) { Debug.LogError ("guide is null"); return; }
			var vertices = GetVertices (i);
			if (vertices.Length != guide.Length) {
				Debug.LogError ("size of vertices is mismatch.");
				return;
			}
			var upShift = Vector3.up * 0.01f;
			var size = vertices.Length;
			for(var j = 0; j < size; j++) {
				// The guide point is lifted by 0.01 along local up, converted to world space, and
				// then converted into the atlas's local space.
				var g = transform.TransformPoint (guide [j] + upShift);
				try {
				 vertices [j] = Atlas_player.gameobject.transform.InverseTransformPoint (g);
				} catch {return;}
			}
			Array.Copy (vertices, 0, _vertices, VSIZE * i, VSIZE);
			// Assigning the whole array uploads the changed block to the mesh.
			_mesh.vertices = _vertices;
		}
	}
}
