/*
 * Drives one character piece whose geometry lives in a shared atlas mesh. The piece keeps its own
 * working copy of vertex positions and pushes it into the atlas with Sync, by unique id for the
 * player's atlas or by slot index for an enemy atlas. Initialize must run before Sync, Hide or
 * SetTexture do useful work, and Reset undoes it so the object can be reused. Back plays a
 * per-frame vertex animation read from a JSON table that is loaded once for all pieces, then
 * returns the piece to its resting vertices.
 */
using System;
using System.Collections;
using System.Linq;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Battles.Views;
using SimpleJSON;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = System.Object;
using Random = UnityEngine.Random;

namespace BraleZo.ReversiD.Views
{
    public class PieceChara : MonoBehaviour
    {
        /// <summary>
        /// Loaded once in the static constructor; it stays null if the JSON asset is not found.
        /// </summary>
        private static readonly JSONNode animTable;

        private static readonly Vector3 hideLocation = new Vector3(0f, -1000f, 0f);
        /// <summary>
        /// Static, so the first piece to wake copies its mesh vertices and every later piece shares
        /// that rest shape.
        /// </summary>
        private static Vector3[] vertices_init;
        private static Vector3[] vertices_hide;
        private Vector3[] vertices_guide;

        private int _indexInAtlas = -1;
        public PieceAtlas Atlas { get; private set; }
        public string CharaID { get; private set; }
        public string CharaUniqueID { get; private set; }
        public bool IsPlayersPiece { get; private set; }
        private int BattleId;

        public bool IsInitialize { get; private set; }
        /// <summary>
        /// Hide moves every vertex to hideLocation, so checking the first vertex is enough.
        /// </summary>
        public bool IsHidden { get { return vertices_guide[0] == hideLocation; } }

        static PieceChara()
        {
            var textAsset = Resources.Load<TextAsset>("Jsons/substance_piece");
            if (textAsset == null) return;
            animTable = JSON.Parse(textAsset.text);
        }

        private void Awake()
        {
            if (vertices_init == null)
            {
                vertices_init = gameObject.GetComponent<MeshFilter>().mesh.vertices;
            }
            if (vertices_hide == null)
            {
                vertices_hide = vertices_init.ToList().Select(v3d => hideLocation).ToArray();
            }
            vertices_guide = new Vector3[vertices_init.Length];
            vertices_init.CopyTo(vertices_guide, 0);
        }

        private void OnDestroy()
        {
            Hide();
            Destroy(gameObject);
        }


        /// <summary>
        /// Sync runs before Atlas and the other fields are cleared because it needs them to push
        /// the rest vertices back to the atlas; on a piece that was never initialized it only logs
        /// an error.
        /// </summary>
        public void Reset()
        {
            vertices_init.CopyTo(vertices_guide, 0);
            Sync(false);
            Atlas = null;
            CharaID = null;
            _indexInAtlas = -1;
            BattleId = -1;
            IsInitialize = false;
            if(anim != null) anim.Stop();
            anim = null;
            frm = 0;
            animset = null;
            vset = null;
        }

        public void Initialize(string charaId, string charaUqId, int indexInAtlas, bool isPlayersPiece, int battleId)
        {
            if (IsInitialize) return;
            // Valid slots are 0 through 15 inclusive.
            if(indexInAtlas < 0) throw new Exception("IndexInAtlas's out of range");
            if(indexInAtlas > 15) throw new Exception("IndexInAtlas's out of range");
            
            transform.localPosition = new Vector3(0f, 0.12f, 0f);
            transform.localRotation = Quaternion.identity;
            transform.localScale = new Vector3(2f, 2f, 2f);
            gameObject.layer = 14;
            CharaID = charaId;
            CharaUniqueID = charaUqId;
            _indexInAtlas = indexInAtlas;
            // Enemy atlases are indexed by battleId, while the player uses one shared atlas.
            Atlas = isPlayersPiece ? PieceAtlas.Atlas_player : PieceAtlas.Atlas_enemy[battleId];
            BattleId = battleId;
            IsPlayersPiece = isPlayersPiece;
            IsInitialize = true;
            name = "Thumb_" + CharaUniqueID;
            Sync(true);
        }

        public void Hide()
        {
            if (!IsInitialize) return;
            vertices_hide.CopyTo(vertices_guide, 0);
            Sync(false);
        }

        public void Sync(bool isInit)
        {
            if (!IsInitialize)
            {
                Debug.LogError("initialization required.");
                return;
            }

            if (Atlas == null)
            {
                Debug.LogError("Atlas's not prepared.");
                return;
            }
            if (isInit) transform.localPosition = new Vector3(0f, 0.12f, 0f);
            // When isInit is true, the untouched rest vertices are sent and the local position is
            // reset. When it is false, the working copy is sent, which Hide or the animation may
            // have changed.
            if (IsPlayersPiece) Atlas.SyncVertices(CharaUniqueID, isInit ? vertices_init : vertices_guide, transform);
            else Atlas.SyncVertices(_indexInAtlas, isInit ? vertices_init : vertices_guide, transform);
        }

        public void SetTexture(Texture2D tex, Common.Tribe tribe)
        {
            try
            {
                CompositeTextureUtils.Bake(Atlas.gameobject.renderer.material.mainTexture as Texture2D, tex, tribe, _indexInAtlas);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        private Routine2 anim;
        private int frm;
        private JSONArray animset;
        private JSONNode vset;

        public IEnumerator Back(SubstanceMode mode)
        {
            Destroy(gameObject.GetComponent<Billboard>());
            transform.localRotation = Quaternion.identity;
            transform.localPosition = new Vector3(0f, 0.12f, 0f);

            frm = 0;
            // Applies the first frame right away so the pose changes before the routine is first
            // stepped; BackWithTable then restarts from frame 0. Any running animation is stopped
            // before the new one replaces it.
            AnimationWithTable(mode + "_back");
            if(anim != null) anim.Stop();
            anim = Routine2.FromEnumerator(BackWithTable(mode));
            return anim;
        }

        private IEnumerator BackWithTable(SubstanceMode mode)
        {
            frm = 0;
            while (AnimationWithTable(mode + "_back"))
            {
                yield return null;
            }
            // After the last frame, the piece returns to its rest shape.
            Sync(true);
        }

        private bool AnimationWithTable(string mode)
        {
            animset = animTable[mode].AsArray;
            if (animset == null)
            {
                Debug.LogError("animset is null");
                return false;
            }
            // frm advances on every call, so each call applies the next frame; a null entry ends
            // the animation.
            vset = animset[frm++];
            if (vset == null) return false;
            int i = 0;
            // Each frame is a flat list of floats, three per vertex, so vertex 2 reads entries 6,
            // 7 and 8.
            for (int len = vertices_guide.Length, j = 0; j < len; j++)
            {
                ref var v = ref vertices_guide[j];
                v = new Vector3(vset[i++].AsFloat, vset[i++].AsFloat, vset[i++].AsFloat);
            }
            Sync(false);
            return true;
        }
    }
}
