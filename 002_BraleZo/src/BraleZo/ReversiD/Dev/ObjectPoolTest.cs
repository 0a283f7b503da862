/*
 * A Unity test scene for taking pooled pieces, characters, cells and effects without keeping
 * references to them. Start runs the same settings and JSON loading as the piece test. Its setup
 * coroutine then runs asset bundles, warmup and pool initialization in order. The buttons create
 * objects and play their animations or particles. Because nothing is stored, they are handed back
 * only through each pool's ReturnAll or by destroying the whole pool.
 */
using UnityEngine;
using UniLinq;

using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Presentations;
namespace BraleZo.ReversiD.Dev {
	public class ObjectPoolTest : MonoBehaviour {

        SimpleJSON.JSONNode json_charas;
        SimpleJSON.JSONNode json_static_charas;


		void Start () {

            var sub_domain = "qa1-";
            ApplicationSettings.ApiSubDomain = sub_domain + "api";
            ApplicationSettings.MatchSubDomain = sub_domain + "match";
            ApplicationSettings.ExtSubDomain = sub_domain + "ext";
            ApplicationSettings.UpdateAPIModeInstance();

            Utils.UniSWFUtils.Initialize("2D Camera");
            FPSManager.ChangeFPS(FPS.LOW);

            json_charas = GetCharaJSON("Json_BattleDev/charas"); 
            json_static_charas = GetCharaJSON("Json_BattleDev/staticdata_chara")["card_asset_version"].AsArray;

            // The pool initialization is wrapped in a lambda as well, so
            // BattleObjectPool.Initialize is called only when its turn in the serial sequence
            // arrives.
            StartCoroutine(Routine2.Serial(
                AssetBundleUtils.Initialize(),
                Routine2.Lazy(()=> BattleWarmup.WarmUp()),
                Routine2.Lazy(()=> BattleObjectPool.Initialize(1)),
                Routine2.LogError("Setup ok")));
		}

        SimpleJSON.JSONNode GetCharaJSON(string path){
            var text_asset = Resources.Load(path) as TextAsset;
            if( text_asset == null ){ throw new System.Exception("failed loading json."); }
            return SimpleJSON.JSON.Parse(text_asset.text);
        }

        /// <summary>
        /// Retries with a new random card_asset_version entry until one's card_id matches an id in
        /// json.
        /// </summary>
        SimpleJSON.JSONNode GetRandomCharaOne(SimpleJSON.JSONNode json, SimpleJSON.JSONNode json2){
            var r = new System.Random();
            var index_chara = r.Next(json2.Count);

            var rand_chara = json2.Childs.ElementAt(index_chara);
            var card_id = rand_chara["card_id"].Value;

            var chara_info = json.Childs.FirstOrDefault(node=> node["id"].Value == card_id);

            return chara_info ?? GetRandomCharaOne(json, json2);
        }

		void OnGUI () {

            var style = MockGUI.GetButtonStyle(12);

			int w = Screen.width;
			int h = Screen.height;
            float y = 0;
            // Each button is one third of the screen wide and one tenth high; e.g. 900 by 1600
            // gives 300 by 160.
            var x = w/3;

            var btn_h = h*0.1f;

            // The first row is left empty, so the buttons start one button height down.
            y += btn_h;

            if (GUI.Button(new Rect(0, y, x, btn_h), "駒を取り出し", style)) {
                // The piece is not stored; only ReturnAll or destroying the pool gives it back.
                var obj = BattleObjectPool.PiecePool.New();
                obj.Region = Region.WHITE;
                StartCoroutine(obj.ShowFrare());
            }


            if (GUI.Button(new Rect(x, y, x, btn_h), "キャラを取り出し", style)) {

                var chara = BattleObjectPool.CharaPool.New();
                chara.gameObject.SetActive(true);

                var chara_info = GetRandomCharaOne(json_charas, json_static_charas);

                // The texture is set and shown before shooting; PrepareShoot(3) matches the three
                // Shoot calls for indices 0 to 2, which run in parallel.
                StartCoroutine(Routine2.Serial(
                    chara.SetTex(chara_info["id"].Value),
                    chara.Show(),
                    Routine2.Func(()=> chara.PrepareShoot(3)),
                    Routine2.Parallel(Enumerable.Range(0, 3).Select(i=> chara.Shoot(i, Vector3.zero,false, false)))
                ));
            }


            if (GUI.Button(new Rect(x*2, y, x, btn_h), "セルを取り出し", style)) {

                var cell = BattleObjectPool.CellPool.New();
                cell.gameObject.SetActive(true);
            }

            y += btn_h;

            if (GUI.Button(new Rect(0, y, x, btn_h), "DMGを取り出し", style)) {
                // The DMG particle is placed at the screen centre in 2D coordinates, while STAR
                // below is placed at the 3D world origin.
                ParticleManager.Instance.CreateBasicParticle2D(BattleBasicParticle.DMG, new Vector2(Screen.width/2, Screen.height/2),1);
            }

            if (GUI.Button(new Rect(x, y, x, btn_h), "STARを取り出し", style)) {
                ParticleManager.Instance.CreateBasicParticle3D(BattleBasicParticle.STAR, Vector3.zero,1);
            }

            if (GUI.Button(new Rect(x*2, y, x, btn_h), "FireBallを取り出し", style)) {

                // The fireball comes from its own pool and plays the ParticleSystem on the same
                // GameObject.
                var obj = BattleObjectPool.FBPool.New() as FireBall;
                ParticleManager.PlayParticle(obj.gameObject.GetComponent<ParticleSystem>());
            }

            // The extra tenth of a row leaves a gap between the take buttons and the return
            // buttons.
            y += btn_h * 1.1f;


            if (GUI.Button(new Rect(0, y, x, btn_h), "駒をすべて返却", style)) {
                BattleObjectPool.PiecePool.ReturnAll();
            }

            if (GUI.Button(new Rect(x, y, x, btn_h), "キャラをすべて返却", style)) {
                BattleObjectPool.CharaPool.ReturnAll();
            }

            if (GUI.Button(new Rect(x*2, y, x, btn_h), "セルをすべて返却", style)) {
                BattleObjectPool.CellPool.ReturnAll();
            }

            y += btn_h;

            // This button fills the full width of the bottom row, whatever y has reached.
            if (GUI.Button(new Rect(0, h - btn_h, w, btn_h), "プールを破棄", style)) {
                BattleObjectPool.Destroy();

                // After the pool is destroyed, Unity unloads assets nothing references any more,
                // and a managed collection is forced so the released objects' memory can be
                // reclaimed.
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }
        }

	}
}
