/*
 * A Unity test scene for taking a single board cell and game piece out of the battle object pool,
 * giving the piece a random character, and flipping it. Start points the API, match and ext
 * settings at one subdomain prefix and loads two character JSON resources. It then runs the asset
 * bundle, SWF, warmup, pool and atlas setup one after another in a coroutine. OnGUI buttons then
 * share the cell and piece fields, so the cell button must come before the piece button, and the
 * piece must exist before Flip.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;

using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Battles.Views;
namespace BraleZo.ReversiD.Dev {
    public class GamePieceTestMain : MonoBehaviour {

        /// <summary>
        /// The most recently taken cell and piece; the return, destroy and flip buttons act on
        /// these references, and the piece button attaches its piece to cell.
        /// </summary>
        GameBoardCellView cell = null;
        GamePiece piece = null;

        SimpleJSON.JSONNode json_charas;
        SimpleJSON.JSONNode json_static_charas;


        void Start () {

            // All three subdomains share one prefix, so ApiSubDomain becomes "qa1-api";
            // UpdateAPIModeInstance is called only after all three are assigned.
            var sub_domain = "qa1-";
            ApplicationSettings.ApiSubDomain = sub_domain + "api";
            ApplicationSettings.MatchSubDomain = sub_domain + "match";
            ApplicationSettings.ExtSubDomain = sub_domain + "ext";
            ApplicationSettings.UpdateAPIModeInstance();

            Utils.UniSWFUtils.Initialize("2D Camera");
            FPSManager.ChangeFPS(FPS.LOW);

            json_charas = GetCharaJSON("Json_BattleDev/charas"); 
            // Random picks are drawn from this card_asset_version array, and each pick's card_id
            // is looked up against the id fields in json_charas.
            json_static_charas = GetCharaJSON("Json_BattleDev/staticdata_chara")["card_asset_version"].AsArray;

            // The steps run in order: bundles, the skill icon SWF, warmup, the pool, then
            // CreateCell builds the atlases, so pieces can only be registered after the pool and
            // atlases exist. WarmUp sits inside a lambda, so it is called only when Routine2.Lazy
            // invokes it and not while this argument list is built.
            StartCoroutine(Routine2.Serial(
                AssetBundleUtils.Initialize(),
                AssetBundleUtils.InitializaSWF(new string[] { "common@skillIcon.swf" }),
                Routine2.Lazy(()=>BattleWarmup.WarmUp()),
                BattleObjectPool.Initialize(1),
                Routine2.Func(CreateCell),
                Routine2.LogError("Setup ok")));
		}

        SimpleJSON.JSONNode GetCharaJSON(string path){
            var text_asset = Resources.Load(path) as TextAsset;
            // A missing resource throws here, inside Start, so the setup coroutine below is never
            // started.
            if( text_asset == null ){ throw new System.Exception("failed loading json."); }
            return SimpleJSON.JSON.Parse(text_asset.text);
        }

        /// <summary>
        /// Picks a random entry of json2 and returns the json child whose id equals that entry's
        /// card_id. If no child matches, it recurses with a new random pick until one does.
        /// </summary>
        SimpleJSON.JSONNode GetRandomCharaOne(SimpleJSON.JSONNode json, SimpleJSON.JSONNode json2){
            var r = new System.Random();
            var index_chara = r.Next(json2.Count);

            var rand_chara = json2.Childs.ElementAt(index_chara);
            var card_id = rand_chara["card_id"].Value;

            var chara_info = json.Childs.FirstOrDefault(node=> node["id"].Value == card_id);

            return chara_info ?? GetRandomCharaOne(json, json2);
        }

        /// <summary>
        /// Maps each unique piece id to a slot in the player atlas: uqid1 is slot 4, and uqid2 to
        /// uqid4 are slots 13 to 15.
        /// </summary>
        Dictionary<string,int> dic;

        void CreateCell(){

            dic = new Dictionary<string, int>();
            dic["uqid1"] = 4;
            dic["uqid2"] = 13;
            dic["uqid3"] = 14;
            dic["uqid4"] = 15;


            // The player atlas gets the id-to-slot map, so RegisterChara can later be given the
            // slot for its uniq_id; the opponent atlas is given the count 1 instead.
            PieceAtlas.InitializePlayerAtlas(Resources.Load("GameBoardPrefabs/atlas_opbattle_player") as Texture2D, dic);
            PieceAtlas.InitializeOpponentAtlas(Resources.Load("GameBoardPrefabs/atlas_opbattle_enemy") as Texture2D, 1);
        }

        int idx;

		/// <summary>
		/// Buttons sit in rows one tenth of the screen high and one third wide: on a 900 by 1600
		/// screen each is 300 by 160 pixels, and y moves down one row after each pair.
		/// </summary>
		void OnGUI () {

            var style = MockGUI.GetButtonStyle(12);

			int w = Screen.width;
			int h = Screen.height;
            float y = 0;
            var x = w/3;

            var btn_h = h*0.1f;

            if (GUI.Button(new Rect(0, y, x, btn_h), "セルを取り出し", style)) {
                cell = BattleObjectPool.CellPool.New();
                cell.Initialize(Tribe.UNKNOWN, "Cell", SpecialCellType.UNKNOWN, false);
                // Rotates the cell 135 degrees about the Y axis.
                cell.transform.localRotation = Quaternion.Euler(new Vector3(0,135, 0));
            }

            if (GUI.Button(new Rect(x, y, x, btn_h), "セルを返却", style)) {
                // The field is cleared after the return, so the other buttons no longer reach the
                // pooled object.
                BattleObjectPool.CellPool.Return(cell);
                cell = null;
            }

            y += btn_h;

            if (GUI.Button(new Rect(0, y, x, btn_h), "駒を取り出し", style)) {
                piece = BattleObjectPool.PiecePool.New();
                // Assigns the new piece to the current cell, so a cell must already have been
                // taken.
                cell.Piece = piece;
                piece.Region = Region.WHITE;
                piece.transform.localScale = GamePieceBehaviour.PIECE_SCALE;

                var chara_info = GetRandomCharaOne(json_charas, json_static_charas);

                // idx cycles through 1 to 4: starting from 0, presses give 1, 2, 3, 4, then 5
                // resets to 1, so only keys that exist in dic are used.
                ++idx;
                if(idx > 4){
                    idx = 1;
                }
                var uniq_id = "uqid"+idx;

                Debug.LogError(chara_info);
                Debug.LogError(((Tribe)chara_info["element"].AsInt));
                // With idx 2 this logs "uqid2 atlasIndex:13".
                Debug.LogError(string.Format("uqid{0} atlasIndex:{1}", idx, dic["uqid"+idx]));
                // The atlas thumbnail sync and skill icon recovery run only after RegisterChara
                // has finished.
                StartCoroutine(Routine2.Serial(
                    piece.RegisterChara(chara_info["id"], uniq_id, dic[uniq_id], true, (Tribe)chara_info["element"].AsInt, chara_info["skill2"] ,1, false, string.Empty, 1),
                    Routine2.Func(()=>{
                        piece.SyncAtlasToThumb();
                        piece.RecoverySkillIcon();
                    })
                ));
            }

            if (GUI.Button(new Rect(x, y, x, btn_h), "駒を返却", style)) {
                BattleObjectPool.PiecePool.Return(piece);
                piece = null;
            }
            
            y += btn_h;

            if (GUI.Button(new Rect(0, y, x*3, btn_h), "プールを破棄", style)) {
                // Both references are cleared together with the pool.
                BattleObjectPool.Destroy();
                piece = null;
                cell = null;
            }
            
            y += btn_h;

            if (GUI.Button(new Rect(0, y, x, btn_h), "Flip", style)) {

                // The region is switched between BLACK and WHITE only after the flip animation has
                // finished.
                StartCoroutine(Routine2.Serial(
                    GamePieceBehaviour.Flip(piece),
                    Routine2.Func(()=>{
                        piece.Region = piece.Region == Region.BLACK ? Region.WHITE: Region.BLACK;
                    })));
            }
            
		}
	}
}
