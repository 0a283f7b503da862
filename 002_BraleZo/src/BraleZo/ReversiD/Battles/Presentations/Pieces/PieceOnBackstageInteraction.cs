/*
 * Touch behaviour for a backstage piece, adding pan and tap gestures to the base long-press
 * handling. Tap and pan post messages through the mediator; Receive runs them only for this
 * instance and while chat is closed, then lets the base handle detail messages. Tapping selects
 * the piece on the player's turn, panning selects and shows whichever backstage piece lies under
 * the pointer, and long press selects or only shows detail depending on whose turn it is.
 */
using System;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Chat;
using TouchScript;
using TouchScript.Gestures;
using UnityEngine;
using BraleZo.ReversiD.Battles.Presentations;

namespace BraleZo.ReversiD.Battles.Presentations.Pieces{
	public class PieceOnBackstageInteraction : PieceInteraction{
		public PieceOnBackstageInteraction ()
		{
		}

		/// <summary>
		/// Needs PanGesture and TapGesture on the same GameObject; the tap gesture is turned on by
		/// OnEnable, which Unity calls after Awake.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake ();
			PanGesture = GetComponent<PanGesture> ();
			TapGesture = GetComponent<TapGesture> ();
			PanGesture.enabled = true;
			PanGesture.Panned += PanHandler;
			TapGesture.Tapped += TapHandler;
		}

		protected override void OnEnable ()
		{
			base.OnEnable ();
			PanGesture.enabled = true;
			TapGesture.enabled = true;
		}

		protected override void OnDisable ()
		{
			base.OnDisable ();
			PanGesture.enabled = false;
			TapGesture.enabled = false;
		}

		protected override void UnListenEvents ()
		{
			base.UnListenEvents ();
			PanGesture.Panned -= PanHandler;
			TapGesture.Tapped -= TapHandler;
		}

		private void TapHandler (object sender, EventArgs e)
		{

			SendMessage (new TouchScriptMessage (BattleUIEvent.TapPiece, this, sender, e));
		}

		private void TapPiece (ITouchMessage message)
		{
			if (!message.GameMaster.IsPlayersTurn) {
				return;
			}
			if (SelectPiece ()) {
				BackstagePresentation.RemoveCursor ();
			}
		}

		protected override void ShowCharacterDetailPanel (ITouchMessage message)
		{
			//タップしたオブジェクトのgameObject取得
			if (!CheckShowCharacterCondition (message)) {
				return;
			}

			if (message.GameMaster.IsPlayersTurn) {
				if (SelectPiece ()) {
					BackstagePresentation.RemoveCursor ();
				}
				if (!string.IsNullOrEmpty (UqId)) {
					ShowCharaDetail ();
				}
			} else {
				// Outside the player's turn nothing is selected; any selection is cleared and
				// detail shown only for a piece that has backstage UI.
				bool exists = PlayerUI.Instance.GetBackStagePieceByUqID (UqId) != null;
				if (!exists)
					return;
				BackstagePresentation.PlayerBS.UnSelectGameFigure ();
				ShowCharaDetail();
			}
		}

		private void PanHandler (object sender, EventArgs e)
		{
			SendMessage (new TouchScriptMessage (BattleUIEvent.SwipePiece, this, sender, e));
		}

		private void SwipePiece (ITouchMessage message)
		{
			if (BackstagePresentation.PlayerBS == null) {
				return;
			}
			// Raycasts from the current pointer position, so the target can differ from the piece
			// where the pan started.
			PieceInteraction mono = CheckHit (Input.mousePosition) as PieceInteraction;

			if (mono == null) {
				return;
			}
			// Skips the piece whose detail is already shown, avoiding repeated select and show
			// calls while the finger stays on it.
			if (mono.UqId == CharaDetailPresentation.CurrentUqID) {
				return;
			}
			if (message.GameMaster.IsPlayersTurn) {
				if (SelectPiece (mono.UqId)) {
					BackstagePresentation.RemoveCursor ();
				}
			}
			IBackStagePiece ui = PlayerUI.Instance.GetBackStagePieceByUqID (mono.UqId);
			if (ui != null) {
				ShowCharaDetail (mono.UqId);
			} else {
				HideCharaDetail ();
			}
		}

		protected override void ShowCharaDetail (string uqid)
		{
			base.ShowCharaDetail (uqid);
		}

		//  Only valid for Backstage piece
		public void DeselectPiece ()
		{
			BackstagePresentation.PlayerBS.UnSelectGameFigure ();
		}

		public override void Receive (ITouchMessage message)
		{
			// These checks run before the colleague filter, so every backstage piece reacts to
			// menu and chat events.
			if (message.TouchEvent == BattleUIEvent.TapMenuButton ||
			    message.TouchEvent == BattleUIEvent.OpeningChatPallet ||
			    message.TouchEvent == BattleUIEvent.FinishOpeningChatPallet) {
				DeselectPiece ();
			}
			if (message.Colleague != this) {
				return;
			}

			if (message.TouchEvent == BattleUIEvent.SwipePiece && !ChatPresentation.IsChatOpened) {
				SwipePiece (message);
			}
			if (message.TouchEvent == BattleUIEvent.TapPiece && !ChatPresentation.IsChatOpened) {
				TapPiece (message);
			}
			base.Receive (message);
		}
	}
}
