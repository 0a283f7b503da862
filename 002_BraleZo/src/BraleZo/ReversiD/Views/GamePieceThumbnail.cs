/*
 * Draws a piece's character face by writing its quad's vertices into a shared PieceAtlas. Player
 * pieces are keyed by unique ID and enemy pieces by an atlas index from 0 to 15. Initialize places
 * the quad and syncs its starting vertices, Hide moves all of them to y -1000, and Back plays a
 * per-frame vertex table from substance_piece JSON. Reset returns the thumbnail to an
 * uninitialized state for reuse.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;

namespace BraleZo.ReversiD.Views
{
	public class GamePieceThumbnail : IGamePieceThumbnail
	{
		private static readonly JSONNode animTable;
		private static readonly Vector3 hideLocation = new Vector3(0f, -1000f, 0f);
		/// <summary>
		/// Taken from the first instance's mesh and shared by every instance, so all thumbnails are
		/// assumed to use the same vertex layout.
		/// </summary>
		private static Vector3[] vertices_init;
		private static Vector3[] vertices_hide;
		/// <summary>
		/// Per-instance working copy of the vertices. Hide and the animation table overwrite it
		/// before Sync(false) pushes it to the atlas.
		/// </summary>
		private readonly Vector3[] vertices_guide;
		private int _indexInAtlas = -1;
		private int BattleId;
		private Routine2 anim;
		private int frm;
		private JSONArray animset;
		private JSONNode vset;
		public PieceAtlas Atlas { get; private set; }
		public string CharaID { get; private set; }
		public string CharaUniqueID { get; private set; }
		public bool IsPlayersPiece { get; private set; }
		public bool IsInitialize { get; private set; }
		public GameObject gameObject { get; private set; }
		/// <summary>
		/// Checks only the first vertex, which Hide sets to the hide location.
		/// </summary>
		public bool IsHidden { get { return vertices_guide[0] == hideLocation; } }

		static GamePieceThumbnail()
		{
			TextAsset textAsset = Resources.Load<TextAsset>("Jsons/substance_piece");
			if (textAsset == null) {
				return;
			}
			animTable = JSON.Parse(textAsset.text);
		}
		public GamePieceThumbnail(GameObject go)
		{
			gameObject = go;
			if (vertices_init == null) {
				vertices_init = gameObject.GetComponent<MeshFilter>().mesh.vertices;
			}
			if (vertices_hide == null) {
				// Has the same length as vertices_init, with every entry at the hide location.
				vertices_hide = vertices_init.ToList().Select(v3d => GamePieceThumbnail.hideLocation).ToArray();
			}
			vertices_guide = new Vector3[vertices_init.Length];
			vertices_init.CopyTo(vertices_guide, 0);
		}
		public void Destroy()
		{
			Hide();
			UnityEngine.Object.Destroy(gameObject);
		}
		public void Reset()
		{
			// Hide runs first because it needs IsInitialize and CharaID, which are cleared below.
			Hide();
			vertices_init.CopyTo(vertices_guide, 0);
			Atlas = null;
			CharaID = null;
			_indexInAtlas = -1;
			BattleId = -1;
			if (anim != null) {
				anim.Stop();
			}
			anim = null;
			IsInitialize = false;
			frm = 0;
			animset = null;
			vset = null;
		}
		public void Initialize(string charaId, Tribe tribe)
		{
		}

		public void Initialize(string charaId, string charaUqId, int indexInAtlas, bool isPlayersPiece, int battleId)
		{
			// A second Initialize is ignored until Reset runs. Only indices 0 through 15 are
			// accepted, so 16 gives an exception.
			if (IsInitialize) {
				return;
			}
			if (indexInAtlas < 0) {
				throw new Exception(string.Format("IndexInAtlas's out of range: {0}", indexInAtlas));
			}
			if (indexInAtlas > 15) {
				throw new Exception(string.Format("IndexInAtlas's out of range: {0}", indexInAtlas));
			}
			gameObject.transform.localPosition = new Vector3(0f, 0.12f, 0f);
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = new Vector3(2f, 2f, 2f);
			gameObject.layer = 14;
			CharaID = charaId;
			CharaUniqueID = charaUqId;
			_indexInAtlas = indexInAtlas;
			// Enemy pieces use the atlas registered for battleId; player pieces share one player
			// atlas.
			Atlas = (!isPlayersPiece) ? PieceAtlas.Atlas_enemy[battleId] : PieceAtlas.Atlas_player;
			BattleId = battleId;
			IsPlayersPiece = isPlayersPiece;
			IsInitialize = true;
			gameObject.name = "Thumb_" + CharaUniqueID;
			Sync(true);
		}

		public void Hide()
		{
			if (!IsInitialize) {
				return;
			}
			vertices_hide.CopyTo(vertices_guide, 0);
			Sync(false);
		}

		public void Sync(bool isInit)
		{
			// With no CharaID this returns silently, so Hide on a cleared thumbnail does nothing.
			// isInit selects the initial vertices and resets the height, while false pushes
			// vertices_guide.
			if (string.IsNullOrEmpty(CharaID)) {
				return;
			}
			if (!IsInitialize) {
				Debug.LogError("initialization required.");
				return;
			}
			if (Atlas == null) {
				Debug.LogError("Atlas's not prepared.");
				return;
			}
			if (isInit) {
				gameObject.transform.localPosition = new Vector3(0f, 0.12f, 0f);
			}
			if (IsPlayersPiece) {
				Atlas.SyncVertices(CharaUniqueID, (!isInit) ? vertices_guide : vertices_init, gameObject.transform);
			} else {
				Atlas.SyncVertices(_indexInAtlas, (!isInit) ? vertices_guide : vertices_init, gameObject.transform);
			}
		}

		public void SetTexture(Texture2D tex, Tribe tribe)
		{
			try {
				// The texture is baked into the atlas's main texture at this thumbnail's index.
				// Failures are only logged.
				CompositeTextureUtils.Bake(Atlas.gameobject.GetComponent<Renderer>().material.mainTexture as Texture2D, tex, tribe, _indexInAtlas);
			} catch (Exception ex) {
				Debug.LogError(ex);
			}
		}
		public void SetParent(Transform t)
		{
			gameObject.transform.parent = t;
		}
		public void SetTransform(Vector3 localPosition, Quaternion localRotation, Vector3 localScale, Transform parent)
		{
			gameObject.transform.parent = parent;
			gameObject.transform.localPosition = localPosition;
			gameObject.transform.localRotation = localRotation;
			gameObject.transform.localScale = localScale;
		}
		public IEnumerator Back(SubstanceMode mode)
		{
			UnityEngine.Object.Destroy(gameObject.GetComponent<Billboard>());
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localPosition = new Vector3(0f, 0.12f, 0f);
			frm = 0;
			// Shows frame 0 at once. The routine below then starts again from frame 0 and advances
			// one frame per tick.
			AnimationWithTable(mode + "_back");
			if (anim != null) {
				anim.Stop();
			}
			anim = Routine2.FromEnumerator(BackWithTable(mode));
			return anim;
		}
		private IEnumerator BackWithTable(SubstanceMode mode)
		{
			frm = 0;
			while (AnimationWithTable(mode + "_back")) {
				yield return null;
			}
			Sync(true);
		}
		private bool AnimationWithTable(string mode)
		{
			animset = animTable[mode].AsArray;
			if (animset == null) {
				Debug.LogError("animset is null");
				return false;
			}
			// A missing frame ends the animation. For vertex i, entries 3i, 3i+1 and 3i+2 of the
			// frame give x, y and z.
			vset = animset[frm++];
			if (vset == null) {
				return false;
			}
			int num = 0;
			int num2 = vertices_guide.Length;
			for (int i = 0; i < num2; i++) {
				vertices_guide[i] = new Vector3(vset[num++].AsFloat, vset[num++].AsFloat, vset[num++].AsFloat);
			}
			Sync(false);
			return true;
		}
	}
}
