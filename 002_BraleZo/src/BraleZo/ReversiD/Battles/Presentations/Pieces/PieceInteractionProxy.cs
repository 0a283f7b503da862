/*
 * Lazily created singleton that tracks every registered piece interaction with a backstage flag
 * and slot index, so other code can find pieces by uqid or index, enable or disable them together,
 * and destroy board pieces. The typed lists are rebuilt from the tracked entries on each access,
 * so they follow current membership but each call builds a new list. It also joins the touch
 * mediator, re-enabling all pieces when the menu pallet closes and clearing itself on Destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Chat;
using BraleZo.ReversiD.Common;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Presentations.Pieces
{
	public class PieceInteractionProxy : Event.IColleague
	{
		private static PieceInteractionProxy _instance;
		private List<PieceInteractionValueObject> _pieceList;

		public PieceInteractionProxy ()
		{
			TouchEventMediator.Instance.AddColleague (this);
			Reset ();
		}

		#region Reference

		private List<PieceInteraction> PieceList {
			get {
				List<PieceInteraction> list = new List<PieceInteraction> ();
				_pieceList.ForEach (p => list.Add (p.Interaction as PieceInteraction));
				return list;
			}
		}

		private List<PieceOnBoardInteraction> PieceOnBoardList {
			get {
				List<PieceOnBoardInteraction> list = new List<PieceOnBoardInteraction> ();
				_pieceList.ForEach (p => {
					if (!p.BackStage) {
						list.Add (p.Interaction as PieceOnBoardInteraction);
					}
				});
				return list;
			}
		}

		private List<PieceOnBackstageInteraction> PieceOnBackstageList {
			get {
				List<PieceOnBackstageInteraction> list = new List<PieceOnBackstageInteraction> ();
				_pieceList.ForEach (p => {
					if (p.BackStage) {
						list.Add (p.Interaction as PieceOnBackstageInteraction);
					}
				});
				return list;
			}
		}

		#endregion

		#region Singleton

		public static PieceInteractionProxy Instance {
			get { 
				if (_instance == null) {
					_instance = new PieceInteractionProxy ();
				}
				return _instance;
			}
		}

		private void Reset ()
		{
			_pieceList = new List<PieceInteractionValueObject> ();
		}

		#endregion

		public void  AddPieceInteraction (IPieceInteraction piece)
		{
			Type type = piece.GetType ();

			// Types are matched exactly, so a subclass of either piece class is logged and not
			// tracked.
			if (type == typeof(PieceOnBoardInteraction)) {
				AddPiece (new PieceInteractionValueObject (piece, false), piece);
			} else if (type == typeof(PieceOnBackstageInteraction)) {
				// Only backstage entries keep a slot index; board entries get the default -1.
				AddPiece (new PieceInteractionValueObject (piece, true, ((PieceOnBackstageInteraction)piece).Index), piece);
			} else {
				Debug.LogError ("not exist this type of piece. type: " + type);
			}
		}

		private void AddPiece (PieceInteractionValueObject vo, IPieceInteraction piece)
		{
			_pieceList.Add (vo);
		}

		public void RemoveAllSelectedCallback ()
		{
			PieceList.ForEach (interaction => {
				interaction.RemoveSelectedCallback ();
			});
		}

		public void EndGameState ()
		{
			SetEnabledAllPiece (new PieceMessage (null, false));
		}

		public void DestoryBoardPieceInteraction (GameObject piece)
		{
			if (_pieceList == null)
				return;

			if (PieceOnBoardList.Count == 0)
				return;

			PieceOnBoardInteraction interaction = PieceOnBoardList.FirstOrDefault (p => p.gameObject == piece);

			if (interaction == null)
				return;
				
			CharaDetailPresentation.UnRegister (interaction.UqId);

			// Destroys only the interaction component; its OnDestroy then removes the entry from
			// the list.
			UnityEngine.Object.Destroy (interaction);

		}

		public List<GameObject> HitAreas {
			get {
				if ((PieceList == null) || (PieceList.Count == 0)) {
					return new List<GameObject> ();
				}
				List<GameObject> list = PieceList.Select (p => p.gameObject).ToList ();
				// Sorted by GameObject name so callers get an order independent of registration
				// order.
				list.Sort ((a, b) => String.Compare (a.name, b.name));
				return list;
			}
		}

		public PieceInteraction GetInstanceByUqid (string uqid)
		{
			return ((PieceList != null) ? PieceList.FirstOrDefault (pi => pi.UqId == uqid) : null);
		}

		public PieceInteraction GetInstanceByIndex (int idx)
		{
			return ((PieceOnBackstageList != null) ? PieceOnBackstageList.FirstOrDefault (pi => pi.Index == idx) : null);
		}

		/// <summary>
		/// Each piece copies the flag into enabled, which toggles its gestures through OnEnable and
		/// OnDisable.
		/// </summary>
		public void SetEnabledAllPiece (PieceMessage message)
		{
			PieceList.ForEach (p => p.SetEnabled (message));
		}

		public void DestroyPiece (IPieceInteraction piece)
		{
			// Matches by reference; removing a piece that is not tracked does nothing.
			PieceInteractionValueObject pc = _pieceList.FirstOrDefault (vo => vo.Interaction == piece);
			if (pc != null) {
				_pieceList.Remove (pc);
			}
		}

		public bool HasPiece (string uqid)
		{
			// A null or empty uqid counts as present; otherwise only backstage pieces are checked,
			// never board pieces.
			return string.IsNullOrEmpty (uqid) || PieceOnBackstageList.Any (p => p.UqId == uqid);
		}

		public PieceOnBackstageInteraction GetPieceInstance (string uqid)
		{
			return PieceOnBackstageList.Find (p => p.UqId == uqid);
		}

		public void DeselectPieceAll ()
		{
			PieceOnBackstageList.ForEach (p => p.DeselectPiece ());
		}

		#region ITouchMessageColleague implementation

		public bool Receivable {
			get { return true; }
		}

		public void SendMessage (ITouchMessage message = null)
		{

		}

		public void Receive (ITouchMessage message)
		{
			if (message.TouchEvent == BattleUIEvent.CloseMenuPallet) {
				// Closing the menu pallet re-enables every piece, passing along the message's game
				// master.
				SetEnabledAllPiece (new PieceMessage (message.GameMaster, true));
			} else if (message.TouchEvent == BattleUIEvent.Destroy) {
				DestroyColleague ();
			}
		}

		public void DestroyColleague ()
		{
			Reset ();
			TouchEventMediator.Instance.RemoveColleague (this);
			// Clearing the static instance makes the next Instance access build a fresh proxy that
			// registers with the mediator again.
			_instance = null;
		}

		#endregion
	}

	/// <summary>
	/// Tracking entry pairing an interaction with whether it sits in the backstage and its slot
	/// index.
	/// </summary>
	class PieceInteractionValueObject
	{
		public PieceInteractionValueObject (IPieceInteraction interaction, bool backstage, int index = -1)
		{
			Interaction = interaction;
			BackStage = backstage;
			Index = index;
		}

		public IPieceInteraction Interaction {
			get;
			private set;
		}

		public bool BackStage {
			get;
			private set;
		}

		public int Index {
			get;
			private set;
		}
	}
}
