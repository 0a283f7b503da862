/*
 * Adds tap and pan gestures to a backstage piece. Like the long press, they post messages through
 * the mediator, and Receive routes them to TapPiece and SwipePiece. During the player's turn, a
 * tap, a long press or a swipe selects a piece and removes the cursor. Swiping across other
 * backstage pieces switches the character detail to the piece under the pointer. Menu button and
 * chat pallet messages deselect whichever colleague they target.
 */
using System;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Views;
using TouchScript.Gestures;
using UnityEngine;

namespace BraleZo.ReversiD.Presentations.Pieces
{
    public class PieceOnBackstageInteraction : PieceInteraction
    {
        protected override void Awake()
        {
            base.Awake();

            // Both components must be on the same GameObject, like the base gestures.
            PanGesture = GetComponent<PanGesture>();
            TapGesture = GetComponent<TapGesture>();

            // TapGesture is not enabled here; OnEnable, which Unity calls after Awake on an active
            // component, enables it.
            PanGesture.enabled = true;
            PanGesture.Panned += PanHandler;
            TapGesture.Tapped += TapHandler;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            PanGesture.enabled = true;
            TapGesture.enabled = true;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            PanGesture.enabled = false;
            TapGesture.enabled = false;
        }

        protected override void UnListenEvents()
        {
            base.UnListenEvents();
            PanGesture.Panned -= PanHandler;
            TapGesture.Tapped -= TapHandler;
        }

        private void TapHandler(object sender, EventArgs e)
        {
            SendMessage(new TouchScriptMessage(BattleUIEvent.TapPiece, this, sender, e));
        }

        private void TapPiece(ITouchMessage message)
        {
            // Taps outside the player's turn do nothing.
            if (!message.GameMaster.IsPlayersTurn)
            {
                return;
            }

            // 選択状態を整えて自分を選ぶ
            if (SelectPiece())
            {
                // The cursor is removed whenever SelectPiece returns true, which also happens when
                // CanSelectPiece is false.
                BackstagePresentation.RemoveCursor();
            }
        }

        protected override void ShowCharacterDetailPanel(ITouchMessage message)
        {
            if (!CheckShowCharacterCondition(message))
            {
                return;
            }

            // In the player's turn it selects itself and shows the detail only when it has an id.
            // Outside the player's turn it clears the selection and shows the detail only if
            // PlayerUI knows it as a backstage piece.
            if (message.GameMaster.IsPlayersTurn)
            {
                // 選択状態を整えて自分を選ぶ
                if (SelectPiece())
                {
                    BackstagePresentation.RemoveCursor();
                }

                // BS駒なら情報を読み込む
                if (!string.IsNullOrEmpty(UqId))
                {
                    ShowCharaDetail();
                }

                return;
            }

            // BS駒でなければ表示しない
            if (PlayerUI.Instance.GetBackStagePieceByUqID(UqId) == null)
            {
                return;
            }

            // 選択状態のリセット
            BackstagePresentation.PlayerBS.UnSelectGameFigure();

            ShowCharaDetail();
        }

        private void PanHandler(object sender, EventArgs e)
        {
            SendMessage(new TouchScriptMessage(BattleUIEvent.SwipePiece, this, sender, e));
        }

        private void SwipePiece(ITouchMessage message)
        {
            if (BackstagePresentation.PlayerBS == null)
            {
                return;
            }

            // CheckHit returns only pieces of this same type, so the swipe stops while the pointer
            // is over a board piece or empty space.
            var target = CheckHit(Input.mousePosition) as PieceInteraction;

            if (target == null)
            {
                return;
            }

            // 同じキャラならスワイプ中の処理を通さない
            if (target.UqId == CharaDetailPresentation.CurrentUqID)
            {
                // Stops on each pan event while the pointer stays over the piece whose detail is
                // already shown, so that piece is not reselected and reloaded.
                return;
            }

            // Outside the player's turn the detail still follows the pointer, but the selection
            // does not change.
            if (message.GameMaster.IsPlayersTurn)
            {
                // 選択状態を整えて触ってる対象を選ぶ
                if (SelectPiece(target.UqId))
                {
                    BackstagePresentation.RemoveCursor();
                }
            }

            // BS駒なら情報を読み込む
            if (PlayerUI.Instance.GetBackStagePieceByUqID(target.UqId) != null)
            {
                ShowCharaDetail(target.UqId);
            }
            else
            {
                HideCharaDetail();
            }
        }

        protected override void ShowCharaDetail(string uqid)
        {
            base.ShowCharaDetail(uqid);
        }

        public void DeselectPiece()
        {
            BackstagePresentation.PlayerBS.UnSelectGameFigure();
        }

        public override void Receive(ITouchMessage message)
        {
            // Checked before the Colleague filter, so these events deselect on every backstage
            // piece, whichever colleague they name.
            if (message.TouchEvent == BattleUIEvent.TapMenuButton ||
                message.TouchEvent == BattleUIEvent.OpeningChatPallet ||
                message.TouchEvent == BattleUIEvent.FinishOpeningChatPallet)
                {
                    DeselectPiece();
                }

            if (message.Colleague != this)
            {
                return;
            }

            // Swipe and tap are handled here, and base.Receive still runs afterwards for the open,
            // close and destroy events.
            if (message.TouchEvent == BattleUIEvent.SwipePiece)
            {
                SwipePiece(message);
            }

            if (message.TouchEvent == BattleUIEvent.TapPiece)
            {
                TapPiece(message);
            }

            base.Receive(message);
        }
    }
}
