/*
 * Handles touch gestures on a piece: a long press opens the character detail panel, a touch end
 * closes it, and selection is routed to the backstage piece that holds a given unique id. No
 * handler acts directly; each wraps its event in a TouchScriptMessage, sends it to
 * TouchEventMediator, and Receive acts only on messages whose Colleague is this instance. Awake
 * registers the instance with both the mediator and PieceInteractionProxy, which makes it findable
 * by UqId and Index. OnDestroy closes the panel, switches the gestures off, unhooks them and then
 * drops the proxy entry. Subclasses supply ShowCharacterDetailPanel and may add gestures of their
 * own.
 */
using System;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using TouchScript.Gestures;
using UnityEngine;

namespace BraleZo.ReversiD.Presentations.Pieces
{
    /// <summary>
    /// 盤面、背景にある駒のタップを処理するスクリプト
    /// </summary>
    public abstract class PieceInteraction : MonoBehaviour, IColleague, IPieceInteraction
    {
        /// <summary>
        /// Static, so it is shared by every piece. When false, SelectPiece still returns true for
        /// an unlocked backstage piece, but it skips selecting the figure, recoloring the cells and
        /// calling the callback.
        /// </summary>
        public static bool CanSelectPiece { get; set; }

        public void SetEnabled(PieceMessage message)
        {
            // Setting enabled makes Unity call OnEnable or OnDisable, which switch the gestures on
            // or off. The GameMaster in the message is not used here.
            enabled = message.Status;
        }

        public LongPressGesture LongPressGesture { get; protected set; }

        public MetaGesture TouchEndGesture { get; protected set; }

        public PanGesture PanGesture { get; protected set; }

        public TapGesture TapGesture { get; protected set; }

        /// <summary>
        /// Holds a single callback, so AddSelectedCallback replaces any earlier one.
        /// </summary>
        private Action<PieceInteraction, IBackStagePiece> selectedCallback;

        /// <summary>
        /// Serialized, so it is set per object in the inspector, and -1 is kept when it is not set.
        /// GetInstanceByIndex matches backstage pieces on this value.
        /// </summary>
        [SerializeField]
        private int index = -1;

        public int Index
        {
            get { return index; }
        }

        /// <summary>
        /// Null before RegisterInteraction and empty after UnRegisterInteraction. HasPiece treats
        /// both values as present.
        /// </summary>
        public string UqId { get; private set; }

        protected virtual void Awake()
        {
            // Registering with the mediator lets Receive get messages. Registering with the proxy
            // makes the piece findable by id and index.
            TouchEventMediator.Instance.AddColleague(this);

            PieceInteractionProxy.Instance.AddPieceInteraction(this);

            // GetComponent needs LongPressGesture and MetaGesture on the same GameObject; without
            // them the lines below throw.
            LongPressGesture = GetComponent<LongPressGesture>();
            TouchEndGesture = GetComponent<MetaGesture>();
            LongPressGesture.enabled = true;
            TouchEndGesture.enabled = true;
            LongPressGesture.LongPressed += LongPressHandler;
            TouchEndGesture.TouchEnded += TouchEndHandler;
        }

        /// <summary>
        /// Called from both OnDestroy and DestroyColleague, so it can run twice. That does no harm,
        /// because removing a handler that is not attached does nothing. Subclasses extend it to
        /// unhook their own gestures.
        /// </summary>
        protected virtual void UnListenEvents()
        {
            LongPressGesture.LongPressed -= LongPressHandler;
        }

        protected virtual void OnEnable()
        {
            TouchEndGesture.enabled = true;
            LongPressGesture.enabled = true;
        }

        protected virtual void OnDisable()
        {
            TouchEndGesture.enabled = false;
            LongPressGesture.enabled = false;
        }

        protected virtual void OnDestroy()
        {
            // Sent first, while the gestures and the proxy entry still exist, so a panel this
            // piece opened is closed when the piece goes away.
            SendMessage(new TouchScriptMessage(BattleUIEvent.CloseCharaDetail, this, null, null));
            OnDisable();
            UnListenEvents();
            // Removes this instance's entry, so proxy lookups no longer return a destroyed
            // component.
            PieceInteractionProxy.Instance.DestroyPiece(this);
        }

        public void RegisterInteraction(string uqid)
        {
            UqId = uqid;
        }

        public void UnRegisterInteraction()
        {
            UqId = string.Empty;
        }

        private void LongPressHandler(object sender, EventArgs e)
        {
            // Only posts a message. The panel opens when Receive gets the message back and calls
            // the subclass ShowCharacterDetailPanel.
            SendMessage(new TouchScriptMessage(BattleUIEvent.OpenCharaDetail, this, sender, e));
        }

        protected abstract void ShowCharacterDetailPanel(ITouchMessage message);

        /// <summary>
        /// Returns false when the message Sender is not a MonoBehaviour, or when its object has a
        /// GamePiece with IsSecret set. Otherwise, including when there is no GamePiece, it returns
        /// true. The cast throws if the message is not a TouchScriptMessage.
        /// </summary>
        protected bool CheckShowCharacterCondition(ITouchMessage message)
        {
            // 非公開キャラが非公開中は何もしない
            var monoBehaviour = ((TouchScriptMessage)message).Sender as MonoBehaviour;
            if (monoBehaviour == null)
            {
                return false;
            }

            GamePiece gamePiece = monoBehaviour.GetComponent<GamePiece>();
            if (gamePiece != null && gamePiece.IsSecret)
            {
                return false;
            }

            return true;
        }

        protected virtual void TapCloseHandler(object sender, EventArgs e)
        {
            // キャラ詳細を閉じる
            SendMessage(new TouchScriptMessage(BattleUIEvent.CloseCharaDetail, this, sender, e));
        }

        protected void TouchEndHandler(object sender, EventArgs e)
        {
            // キャラ詳細を閉じる
            SendMessage(new TouchScriptMessage(BattleUIEvent.CloseCharaDetail, this, sender, e));
        }

        /// <summary>
        /// Casts a ray from the main camera through a screen point and returns the component of
        /// this instance's own runtime type on the first object hit. It returns null when nothing
        /// is hit or the hit object lacks that type, so a backstage piece finds only other
        /// backstage pieces.
        /// </summary>
        protected MonoBehaviour CheckHit(Vector3 target)
        {
            var ray = Camera.main.ScreenPointToRay(target);
            RaycastHit hit;
            return Physics.Raycast(ray, out hit) ? hit.transform.gameObject.GetComponent(GetType() as Type) as MonoBehaviour : null;
        }

        /// <summary>
        /// 自身がBS駒なら、選択状態にする、違えば選択状態を整えて対象のBS駒を選択する
        /// </summary>
        /// <returns>対象のBS駒がいなければfalseを返す</returns>
        protected bool SelectPiece()
        {
            return SelectPiece(UqId);
        }
        /// <summary>
        /// 自身がBS駒なら、選択状態にする、違えば選択状態を整えて対象のBS駒を選択する
        /// </summary>
        /// <param name="uqid">BS駒が持ってるUQID</param>
        /// <returns>対象のBS駒がいなければfalseを返す</returns>
        protected bool SelectPiece(string uqid)
        {
            // HasPiece is true for a null or empty id, so an unregistered id passes this check.
            if (!PieceInteractionProxy.Instance.HasPiece(uqid))
            {
                return false;
            }

            // A different id is forwarded to the backstage piece that holds it. That piece runs
            // this method with its own UqId, which now matches, so the forwarding stops after one
            // step.
            if (uqid != UqId)
            {
                return PieceInteractionProxy.Instance.GetPieceInstance(uqid).SelectPiece();
            }

            IBackStagePiece backStagePiece = PlayerUI.Instance.GetBackStagePieceByUqID(uqid);
            if (backStagePiece == null)
            {
                return false;
            }

            if (backStagePiece.IsLock)
            {
                return false;
            }

            if (!CanSelectPiece)
            {
                // Returns true without selecting anything, so callers such as TapPiece still
                // remove the cursor.
                return true;
            }

            ICard figure = BackstagePresentation.PlayerBS.SelectGameFigure(uqid);
            if (figure == null)
            {
                // A null figure means selection failed, so there is no recolor and no callback.
                return false;
            }

            // The cells are recolored for the chosen figure before the callback hears about the
            // selection.
            ComboablePresentation.UpdateCellColor(figure);

            if (selectedCallback != null)
            {
                selectedCallback(this, backStagePiece);
            }

            return true;
        }

        public void AddSelectedCallback(Action<PieceInteraction, IBackStagePiece> callback)
        {
            selectedCallback = callback;
        }

        public void RemoveSelectedCallback()
        {
            selectedCallback = null;
        }

        protected void ShowCharaDetail()
        {
            ShowCharaDetail(UqId);
        }
        protected virtual void ShowCharaDetail(string uqid)
        {
            CharaDetailPresentation.Show(uqid);
        }

        protected void HideCharaDetail()
        {
            CharaDetailPresentation.Hide();
        }

        #region Message, Colleague

        public bool Receivable
        {
            // Always accepts messages; Receive does the filtering by Colleague.
            get { return true; }
        }

        public void SendMessage(ITouchMessage message)
        {
            TouchEventMediator.Instance.Listen(message);
        }

        public virtual void Receive(ITouchMessage message)
        {
            // Messages addressed to another colleague are ignored here, so each piece reacts only
            // to its own gestures.
            if (message.Colleague != this)
            {
                return;
            }

            if (message.TouchEvent == BattleUIEvent.OpenCharaDetail)
            {
                ShowCharacterDetailPanel(message);
            }

            else if (message.TouchEvent == BattleUIEvent.CloseCharaDetail)
            {
                HideCharaDetail();
            }

            else if (message.TouchEvent == BattleUIEvent.Destroy)
            {
                DestroyColleague();
            }
        }

        /// <summary>
        /// Unhooks the gestures and leaves the mediator, but keeps the proxy entry; that entry is
        /// removed only in OnDestroy.
        /// </summary>
        public void DestroyColleague()
        {
            UnListenEvents();
            TouchEventMediator.Instance.RemoveColleague(this);
        }

        #endregion
    }
}
