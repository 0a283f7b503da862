/*
 * Builds one card from inline JSON, warms up battle assets, and places the pre-instantiated piece
 * and character on a scene object named Cell. Buttons then play the character appearance and
 * return it to the thumbnail. Start runs asset bundle and SWF setup before CreateChara, and
 * isReady holds back the GUI until the piece and chara fields are filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Battles.Views;


namespace BraleZo.ReversiD.Dev
{
	public class CharaTest : MonoBehaviour
	{
		private GameChara chara;
		private GamePiece piece;

		/// <summary>
		/// Set by the final step of the Start sequence; until then OnGUI draws nothing, since piece
		/// and chara are still null.
		/// </summary>
		private bool isReady = false;

		void Start()
		{
			FPSManager.ChangeFPS (FPS.LOW);

			var cards = new List<ICard> () { this.CreateCard () };

			this.StartCoroutine (Routine.Serial (new IEnumerator[] {
				AssetBundleUtils.Initialize(),
				BattleWarmup.InitializeSwfBundles_BattleCommon (),
				this.CreateChara(cards),
				Routine.Func(() => {
					this.isReady = true;
				}),
			}));
		}

		void OnGUI()
		{
			if (!this.isReady)
				return;
			
			var style = MockGUI.GetButtonStyle (20);
			var w = Screen.width;
			var h = Screen.height;

			// Both buttons fill the bottom tenth of the screen, each half its width.
			if (GUI.Button (new Rect (0, h - h * 0.1f, w * 0.5f, h * 0.1f), "show", style)) {
				this.StartCoroutine (BattlePresentation.CharaSubstance (this.piece, this.chara, SubstanceMode.WITHOUT_CAMERAZOOM));
			}

			if (GUI.Button(new Rect(w * 0.5f, h - h * 0.1f, w * 0.5f, h * 0.1f), "hide", style)) {
				// The piece's return to the thumbnail and the character's hide are handed to
				// Routine2.Parallel together.
				StartCoroutine(Routine2.Parallel(new IEnumerator[] {
					this.piece.BackCharaThumb (SubstanceMode.WITHOUT_CAMERAZOOM),
					Routine2.Lazy(() => this.chara.Hide(false))
				}));
			}
		}


		private ICard CreateCard()
		{
			var json = @"{
	""voice"": ""1"",
	""no"": ""5"",
	""boss"": ""1"",
	""deck_limit_count"": ""3"",
	""hp"": ""394"",
	""type"": ""2"",
	""cv_type"": ""WB_2"",
	""card_name_en"": ""Atalanta"",
	""skill1"": {
		""die"": ""7E"",
		""no"": ""231"",
		""method"": ""ByPhysicalDamaged*ByPiecesOnBoard"",
		""level"": ""1"",
		""var"": {
			""target"": ""self"",
			""tribe"": ""all""
		},
		""icon"": ""false"",
		""birth"": ""3D"",
		""max_level"": ""1"",
		""keep"": ""false"",
		""name"": ""コインブリス"",
		""id"": ""DMG_SC2_1"",
		""value"": {
			""per"": ""5.0""
		},
		""exec"": ""5F"",
		""desc"": ""スキルダメージ：駒のATK × 盤面にある{target}の駒数 × {per}%のダメージを追加で与える""
	},
	""special_exp"": ""0"",
	""attack"": ""313"",
	""element"": ""1"",
	""thumbnail"": ""1"",
	""cost"": ""5"",
	""level"": ""1"",
	""card_id"": ""g001"",
	""max_level"": ""20"",
	""card_name"": ""狩猟神・アタランテ"",
	""cv_rich"": ""false"",
	""card_reference_no"": ""1"",
	""root_card_id"": ""g001"",
	""rarity"": ""10"",
	""wholebody"": ""1"",
	""card_uqid"": ""6f6035bb-a4cd-4ed4-947b-634e79258885""
}";

			var card = ImmutableCardModel.InitializeWithJSON (SimpleJSON.JSON.Parse(json));
			card.AtlasIndex = 0;
			return card;
		}

		private IEnumerator CreateChara(List<ICard> cards)
		{
			return Routine2.Serial (new IEnumerator[] {
				Routine2.Lazy(() => BattleWarmup.WarmUp(false)),
				Routine2.Func (() => {}),
				Routine2.Lazy(() => BattleWarmup.PreInstantiate(1, cards, Region.BLACK, true, false)),
				Routine2.Func(() => {
					var card = cards[0];
					var cell = GameObject.Find("Cell").AddComponent<GameBoardCellView>();

					// The first argument 1 matches the one given to PreInstantiate, and the card's
					// UqId picks its pool; the scene must contain an object named Cell for the
					// view component to be added.
					var assetPool = BattleWarmup.RetrieveCharaAssetPool(1, card.UqId);
					this.piece = assetPool.Piece;
					cell.Piece = this.piece;
					piece.transform.localScale = GamePieceBehaviour.PIECE_SCALE;
					piece.SyncAtlasToThumb();

					this.chara = assetPool.Chara;
					cell.Chara = this.chara;
					this.chara.ValidateRotation(SubstanceMode.WITHOUT_CAMERAZOOM);
				})
			});
		}
	}
}
