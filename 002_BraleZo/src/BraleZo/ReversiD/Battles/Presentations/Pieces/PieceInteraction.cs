/*
 * Base touch behaviour for a piece GameObject: Awake registers it with the touch mediator and the
 * piece proxy and hooks long-press and touch-end gestures. Handlers do not act directly; they post
 * a TouchScriptMessage to the mediator, which hands it back through Receive, where only messages
 * naming this instance as colleague open or close the character detail or tear it down.
 * SelectPiece may forward to the backstage piece owning another uqid, then updates combo cell
 * colours, confusion state and the selected callback.
 */
using System;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Battles.Views;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.Events;

namespace BraleZo.ReversiD.Battles.Presentations.Pieces
{
	public abstract class PieceInteraction : MonoBehaviour,
		Event.IColleague,
		IPieceInteraction
	{
		[SerializeField]
		private int index = -1;

		private Action<PieceInteraction, IBackStagePiece> selectedCallback;

		protected PieceInteraction ()
		{
		}

		/// <summary>
		/// Shared by every piece: when false, SelectPiece still reports success after the lock
		/// checks but selects nothing and skips the callback.
		/// </summary>
		public static bool CanSelectPiece { get; set; }

		public void SetEnabled (PieceMessage message)
		{
			enabled = message.Status;
		}

		public LongPressGesture LongPressGesture{ get; protected set; }

		public MetaGesture TouchEndGesture{ get; protected set; }

		public PanGesture PanGesture{ get; protected set; }

		public TapGesture TapGesture{ get; protected set; }

		/// <summary>
		/// Needs LongPressGesture and MetaGesture components on the same GameObject, since both are
		/// enabled and subscribed right away.
		/// </summary>
		protected virtual void Awake ()
		{
			TouchEventMediator.Instance.AddColleague (this);
			PieceInteractionProxy.Instance.AddPieceInteraction (this);
			LongPressGesture = GetComponent<LongPressGesture> ();
			TouchEndGesture = GetComponent<MetaGesture> ();
			LongPressGesture.enabled = true;
			TouchEndGesture.enabled = true;
			LongPressGesture.LongPressed += LongPressHandler;
			TouchEndGesture.TouchEnded += TouchEndHandler;
		}

		protected virtual void UnListenEvents ()
		{
			LongPressGesture.LongPressed -= LongPressHandler;
		}

		protected virtual void OnEnable ()
		{
			TouchEndGesture.enabled = true;
			LongPressGesture.enabled = true;
		}

		protected virtual void OnDisable ()
		{
			TouchEndGesture.enabled = false;
			LongPressGesture.enabled = false;
		}

		/// <summary>
		/// Closes any open detail first, then disables gestures, unsubscribes and drops this piece
		/// from the proxy so lookups stop finding it.
		/// </summary>
		protected virtual void OnDestroy ()
		{
			SendMessage (new TouchScriptMessage (BattleUIEvent.CloseCharaDetail, this, null, null));
			OnDisable ();
			UnListenEvents ();
			PieceInteractionProxy.Instance.DestroyPiece (this);
		}

		public int Index {
			get { return index; }
		}

		public string UqId { get; private set; }

		public void RegisterInteraction (string uqid)
		{
			UqId = uqid;
		}

		public void UnRegisterInteraction ()
		{
			UqId = string.Empty;
		}

		private void LongPressHandler (object sender, EventArgs e)
		{
			SendMessage (new TouchScriptMessage (BattleUIEvent.OpenCharaDetail, this, sender, e));
		}

		/// <summary>
		/// Passes only when the message sender is a MonoBehaviour and, if that object carries a
		/// GamePiece, the piece is not secret.
		/// </summary>
		protected bool CheckShowCharacterCondition (ITouchMessage message)
		{
			//タップしたオブジェクトのgameObject取得
			MonoBehaviour mono = ((TouchScriptMessage)message).Sender as MonoBehaviour;
			if (mono == null) {
				return false;
			}
			GamePiece pc = mono.GetComponent<GamePiece> ();
			//隠してる人はkした時キャラクター見えないように修正（Board内）
			if (pc != null && pc.IsSecret) {
				return false;
			}

			return true;
		}

		protected virtual void TapCloseHandler (object sender, EventArgs e)
		{
			SendMessage (new TouchScriptMessage (BattleUIEvent.CloseCharaDetail, this, sender, e));
		}

		protected void TouchEndHandler (object sender, EventArgs e)
		{
			SendMessage (new TouchScriptMessage (BattleUIEvent.CloseCharaDetail, this, sender, e));
		}

		protected MonoBehaviour CheckHit (Vector3 target)
		{
			RaycastHit hit;
			Ray r = Camera.main.ScreenPointToRay (target);
			if (!Physics.Raycast (r, out hit)) {
				return null;
			}
			// Looks for a component of this object's runtime type on the hit object, so a
			// backstage piece only finds other backstage pieces.
			MonoBehaviour mb = hit.transform.gameObject.GetComponent (GetType ()) as MonoBehaviour;
			return mb;
		}

		protected bool SelectPiece ()
		{
			return SelectPiece (this.UqId);
		}

		/// <summary>
		/// Order: a uqid the proxy does not know fails (null or empty ones pass); another piece's
		/// uqid is forwarded to that backstage instance; then the backstage UI must exist and be
		/// unlocked before the figure is selected.
		/// </summary>
		protected bool SelectPiece (string uqid)
		{
			if(!PieceInteractionProxy.Instance.HasPiece(uqid)) return false;

			if (uqid != UqId) {
				return PieceInteractionProxy.Instance.GetPieceInstance (uqid).SelectPiece ();
			}
			IBackStagePiece ui = PlayerUI.Instance.GetBackStagePieceByUqID (uqid);
			if (ui == null) return false;
			if (ui.IsLock) {
				return false;
			}

			if (!CanSelectPiece)
				return true;
			
			BackstagePresentation bbs = BackstagePresentation.PlayerBS;
			ReversiD.Models.ICard card = bbs.SelectGameFigure (uqid);
			//<tag:ComboCell COLOR>
			if (card == null) return false;
			ComboablePresentation.UpdateCellColor (card);
			
			//<tag:CONFUSE>
			ConfusePresentation.Update (card.UqId);
			
			if (selectedCallback != null) selectedCallback (this, ui);
			return true;

		}

		public void AddSelectedCallback (Action<PieceInteraction, IBackStagePiece> callback)
		{
			// Holds a single callback; a new one replaces the previous one rather than adding to
			// it.
			selectedCallback = callback;
		}

		public void RemoveSelectedCallback ()
		{
			selectedCallback = null;
		}

		protected void ShowCharaDetail ()
		{
			ShowCharaDetail (this.UqId);
		}

		protected virtual void ShowCharaDetail (string uqid)
		{
			CharaDetailPresentation.Show (uqid);
		}

		protected void HideCharaDetail ()
		{
			CharaDetailPresentation.Hide ();
		}

		#region ITouchMessageColleague implementation

		public bool Receivable {
			get { return true; }
		}

		protected abstract void ShowCharacterDetailPanel(ITouchMessage message);

		public void SendMessage (ITouchMessage message)
		{
			TouchEventMediator.Instance.Listen (message);
		}

		/// <summary>
		/// Every colleague receives every message, so this filter stops pieces reacting to touches
		/// on other pieces; the detail stays closed while chat is open.
		/// </summary>
		public virtual void Receive (ITouchMessage message)
		{
			if (message.Colleague != this) {
				return;
			}

			if (message.TouchEvent == BattleUIEvent.OpenCharaDetail) {
				if (!Chat.ChatPresentation.IsChatOpened) {
					ShowCharacterDetailPanel (message);
				}
			} else if (message.TouchEvent == BattleUIEvent.CloseCharaDetail) {
				HideCharaDetail ();
			} else if (message.TouchEvent == BattleUIEvent.Destroy) {
				DestroyColleague ();
			}
		}

		public void DestroyColleague ()
		{
			UnListenEvents ();
			TouchEventMediator.Instance.RemoveColleague (this);
		}

		#endregion
	}
}
