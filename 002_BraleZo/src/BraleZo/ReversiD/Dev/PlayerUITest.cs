/*
 * A Unity development harness that stands up a battle player UI on its own, for tuning how
 * back-stage pieces animate and how attack buff and debuff values display. Start loads the asset
 * bundles and SWFs, creates the UI, fills it with four pieces built from random characters, and
 * plays their reveal. OnGUI then offers buttons to replay that reveal, to write the inspector's
 * tuning fields to a JSON resource, and to push buff, debuff or reset values to every status
 * display through BuffRegistry.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using SimpleJSON;

using pumpkin;
using pumpkin.display;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Presentations;

namespace BraleZo.ReversiD.Dev {
    [Serializable]
    public class PlayerUITest : MonoBehaviour {
		/// <summary>
		/// Tuning values edited in the inspector; SaveParams copies each of them, one to one, into
		/// a BackStagePieceAnimationParams.
		/// </summary>
		public float appearGraduation = 0.1f;
		public float zoom = 1.8f;
		public float zoom_time_up = 0.4f;
		public float zoom_time_down = 0.6f;
		public Vector2 loc_begin_offset = new Vector2(0f,-50f);
		public Vector2 loc_top_offset = new Vector2(0f,-130f);
		public float time_up = 0.4f;
		public float time_down  = 0.28f;
		public float falldown_wait = 0.1f;

        void SaveParams() {
			BackStagePieceAnimationParams param = new BackStagePieceAnimationParams();
			param.AppearGraduation = appearGraduation;
			param.Zoom = zoom;
			param.Zoom_time_up = zoom_time_up;
			param.Zoom_time_down = zoom_time_down;
			param.Loc_begin_offset = loc_begin_offset;
			param.Loc_top_offset = loc_top_offset;
			param.Time_up = time_up;
			param.Time_down = time_down;
			param.Falldown_wait = falldown_wait;
			// The serialized text replaces the whole JSON file under Assets/Resources/Jsons, so a
			// rebuilt project picks up the tuned values.
			string seri = ReversidUtils.Serialize(param);
			WriteToFite("/Users/devuser/Documents/othellonia/git/reversid/Assets/Resources/Jsons/bspieceanim.json", seri);
        }

        private void WriteToFite(string filePath, string content) {
            // File.OpenWrite does not truncate an existing file, so without this delete a shorter
            // payload would leave stale bytes from the old JSON at the end; deleting a path that
            // does not exist does not throw.
            System.IO.File.Delete(filePath);
            using ( var fs = System.IO.File.OpenWrite(filePath)) {
                using (var sw = new System.IO.StreamWriter(fs)) {
                    try {
                       sw.Write(content);
                       Debug.LogError("save params at " + filePath);
                    } catch (System.Exception) {
                        Debug.LogError("error");
                        // A write that fails removes the partly written file instead of leaving
                        // broken JSON behind.
                        System.IO.File.Delete(filePath);
                    }
                }
            }
        }
        

        private void Start() {
            UniSWFUtils.Initialize();
            FPSManager.ChangeFPS(FPS.LOW);

            var charas = GetCharaJSON();
            // Each later step reads PlayerUI.Instance, so the Create step must come before the
            // piece, guide and reveal steps in this list.
            StartCoroutine(
                Routine2.Serial(new IEnumerator[] {
                    AssetBundles.AssetBundleUtils.Initialize(),
                    AssetBundles.AssetBundleUtils.InitializaSWF(new string[]{"common@numbers.swf"}),
                    AssetBundles.AssetBundleUtils.InitializaSWF(new string[]{"common@piece.swf"}),
                    AssetBundles.AssetBundleUtils.InitializaSWF(new string[]{"common@skillIcon.swf"}),
                    AssetBundles.AssetBundleUtils.InitializaSWF(new string[]{"battle@playerUI.swf", "battle@hpBar.swf"}),
                    Routine2.Lazy(() => BattleWarmup.WarmUp()),
                    Routine2.Func(() => {
                        PlayerUI ui = PlayerUI.Create();
                        // Anchors the UI at bottom centre, for example (540, 1920) on a 1080x1920
                        // screen.
                        ui.x = Screen.width / 2;
                        ui.y = Screen.height;
                        ui.Env = Env.HEAVEN;
                        ui.Hpbar.Initialize(1000, 2000, 2000, PlayerType.PLAYER);
                    }),
                    Routine2.Lazy(() => {
                        // Builds four pieces, indices 0 to 3, with their thumbnail routines run
                        // through Routine2.Parallel rather than one after another.
                        return Routine2.Parallel(
                            Enumerable.Range(0, 4)
                                      .Select(i => BuildPiece(GetRandomCharaOne(charas), i))
                        );
                    }),
                    Routine2.Func(() => PlayerAction.Initialize(PlayerUI.Instance, new MovieClip("swf/battle/playerUI.swf:playerGuide"))),
                    Routine2.Lazy(() => PlayerUI.Instance.ShowAllPieces())
                })
            );
        }

        SimpleJSON.JSONNode GetCharaJSON() {
            // The as-cast yields null both when the resource is missing and when it is not a
            // TextAsset, and either case ends in the exception below.
            var charaBytes = Resources.Load("Json_BattleDev/charas") as TextAsset;
            if (charaBytes == null) {
                throw new Exception("failed loading json.");
            }
            return  JSON.Parse(charaBytes.text);
        }

        SimpleJSON.JSONNode GetRandomCharaOne(SimpleJSON.JSONNode json) {
            var rnd = new System.Random();
            // Next(Count) returns an index from 0 to Count-1; for an empty array it returns 0, and
            // ElementAt then throws.
            var randomIndex = rnd.Next(json.Count);
            return json.Childs.ElementAt(randomIndex);
        }

        /// <summary>
        /// Adds one black-region back-stage piece for the character's id and element, with fresh
        /// GUIDs and fixed test values, placing it with index i, and returns the enumerator that
        /// builds its thumbnail.
        /// </summary>
        IEnumerator BuildPiece(JSONNode chara, int i) {
            var bsp = PlayerUI.Instance.AddBackStagePiece(
                Region.BLACK,
                chara["id"].Value,
                string.Empty,
                System.Guid.NewGuid().ToString(),
                (Tribe)chara["element"].AsInt,
                false, false, 1,
                "BF_SC1_1", 1,
                2, System.Guid.NewGuid().ToString(), "0",
                0, 0, 1000, 1f, 1f,
                i
            );
            return bsp.BuildTumbnail();
        }

		void OnGUI() {
			
			// Buttons are a third of the screen wide and a tenth high: on 1080x1920 each is
			// 360x192, with rows starting at y 0, 384 and 576.
			GUIStyle buttonStyle = MockGUI.GetButtonStyle();
            int w = Screen.width / 3;
            int h = Screen.height;
			if (GUI.Button(new Rect(0, 0, w, h * 0.1f), "show", buttonStyle)) {
                // Clears the static flag and unloads unused assets before the reveal is played
                // again.
                BackStagePieceAnimationParams.isInitialized = false;
                Resources.UnloadUnusedAssets();
				StartCoroutine(PlayerUI.Instance.ShowAllPieces());
			}
			if (GUI.Button(new Rect(w * 2, 0, w, h * 0.1f), "save params", buttonStyle)) {
				SaveParams();
			}
            // unchange backstage piece, change atk bonus
            if (GUI.Button(new Rect(0, h* 0.2f, w, h * 0.1f), "buff + 0.1f", buttonStyle)) {
                PlayerUI.Instance.StatusDisplays.ForEach(ps => {
                    // Every status display gets a 1.1 multiplier under its UqID, tied to a new
                    // dummy skill each click.
                    BuffRegistry.Register(ps.UqID, new Skill(new DummySkillDef(), null, null, null, null), 1.1f);
                });
                // GetBuff is read back per display after registering, so SetATKBonus receives
                // whatever value the registry holds for that display.
                StartCoroutine( PlayerUI.Instance.SetATKBonus(
                                    PlayerUI.Instance.StatusDisplays.ToDictionary(
                                        sDisp => sDisp,
                                        sDisp => BuffRegistry.GetBuff(sDisp.UqID) )
                                , ExpressionType.BONUS)
                );
            }
            if (GUI.Button(new Rect(w * 1, h* 0.2f, w, h * 0.1f), "debuff -0.1f", buttonStyle)) {
                PlayerUI.Instance.StatusDisplays.ForEach(ps => {
                    // Same flow as the buff button, but with a 0.9 multiplier read back with
                    // GetDebuff and shown as a PENALTY.
                    BuffRegistry.Register(ps.UqID, new Skill(new DummySkillDef(), null, null, null, null), 0.9f);
                });
                StartCoroutine( PlayerUI.Instance.SetATKBonus(
                                    PlayerUI.Instance.StatusDisplays.ToDictionary(
                                        sDisp => sDisp,
                                        sDisp => BuffRegistry.GetDebuff(sDisp.UqID) )
                                , ExpressionType.PENALTY)
                );
            }
            if (GUI.Button(new Rect(0, h* 0.3f, w, h * 0.1f), "reset", buttonStyle)) {
                // After the registry is cleared, the bonus and penalty values are sent again so
                // both displays show the cleared state.
                BuffRegistry.Initialize();
                StartCoroutine( PlayerUI.Instance.SetATKBonus(
                                    PlayerUI.Instance.StatusDisplays.ToDictionary(
                                        sDisp => sDisp,
                                        sDisp => BuffRegistry.GetBuff(sDisp.UqID) )
                                , ExpressionType.BONUS)
                );
                StartCoroutine( PlayerUI.Instance.SetATKBonus(
                                    PlayerUI.Instance.StatusDisplays.ToDictionary(
                                        sDisp => sDisp,
                                        sDisp => BuffRegistry.GetDebuff(sDisp.UqID))
                                , ExpressionType.PENALTY)
                );
            }

		}

        /// <summary>
        /// テスト用に使うダミーの BUFF (SkillDef)
        /// </summary>
        class DummySkillDef : ImmutableSkillModel {
            /// <summary>
            /// Builds a BUFF skill model at level 1, with a new unique id on each construction,
            /// empty lifetime strings and no invoke timings.
            /// </summary>
            public DummySkillDef(string id = "BF_A1_3") {
                this.Id = id;
                this.UqId = System.Guid.NewGuid().ToString();
                this.LifeTime_Begin = string.Empty;
                this.InvokeTiming = new List<string>();
                this.LifeTime_End = string.Empty;
                this.Type = SkillType.BUFF;
                this.Level = 1;
            }
            
        }
	}
}
