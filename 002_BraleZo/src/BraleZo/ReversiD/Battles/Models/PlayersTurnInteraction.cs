/*
 * Turns a touch on the screen into a move during the player's turn. The constructor highlights
 * puttable cells and backstage skill icons when no card is selected yet, and turns detection on.
 * Update runs each frame and ignores input while detection is off or the character detail is open.
 * A touch that has just begun goes to Next, which raycasts first through the overlay particle
 * camera for a ConfusedSubmit and then through the main camera for a board cell. A valid cell is
 * sent to the owning PlayersTurnState.
 */
using System;

using UnityEngine;

using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Skills;
using StateType = System.Int32;

namespace BraleZo.ReversiD.Battles.Models
{ 
	internal class PlayersTurnInteraction
	{
		protected float _pressThreshold = 0.2f;
		
		protected PlayersTurnState _ownner;
		
		internal bool DetectInteraction;

		internal PlayersTurnInteraction(PlayersTurnState ownner) 
		{
			_ownner = ownner;
			// Highlights appear only while nothing is selected; with a card already chosen, the
			// existing highlight state is left as it is.
			if (BackstagePresentation.PlayerBS.SelectedCard == null) 
			{
				ComboablePresentation.HighlightPuttableCells();
				ComboablePresentation.HighlightBSSkillIcons();
			}
			DetectInteraction = true;

		}

		protected static MonoBehaviour CheckHit(Vector3 target) 
		{
			Ray ray = Camera.main.ScreenPointToRay(target);
			RaycastHit hit;
			
			if ((Physics.Raycast(ray, out hit)) == false) 
			{
				return null;
			}
			
			// Callers cast the result with `as`, so a hit on an object without the wanted
			// component becomes null and is treated like a miss.
			return (hit.transform.gameObject.GetComponent("MonoBehaviour") as MonoBehaviour);
		}
		protected static MonoBehaviour CheckHit2(Vector3 target) 
		{
			Ray ray = ReversiD.Presentations.OverlayParticlesCamera.OVLParticleCam.ScreenPointToRay(target);
			RaycastHit hit;
			
			if ((Physics.Raycast(ray, out hit)) == false) 
			{
				return null;
			}
			
			return (hit.transform.gameObject.GetComponent("MonoBehaviour") as MonoBehaviour);
		}
		internal void Submit(int col, int row) 
		{
			// SendTurn reports whether the turn went through. When it returns false, nothing is
			// reset and the next touch can try again.
			var completed = _ownner.SendTurn(col, row, BackstagePresentation.PlayerBS.SelectedFiguresInternalID);
			if(completed)
			{
				CharaDetailPresentation.Reset();
				this.Destroy();
			}
		}

		GameBoardCellView cellView;
		internal void Update()
		{
			if (DetectInteraction == false) 
			{
				return;
			}
			
			if (CharaDetail.IsShow == true) 
			{
				//キャラ詳細を開いているときはカード配置タッチを検知しない
				return;
			}

			if(Input.touchCount > 0)
			{	
				if(Input.GetTouch(0).phase == TouchPhase.Began)
				{
					Next();
				}
			}
		}
				
		internal void Destroy()
		{
		}

		private void Next()
		{
			// The overlay camera is checked first, so a touch on a ConfusedSubmit wins over any
			// board cell behind it.
			var confusedSubmit = CheckHit2(Input.mousePosition) as ConfusedSubmit;
			if(confusedSubmit != null)
			{
				_ownner.ConfusedSubmit( 0.0f, null );
				return;
			}

			cellView = CheckHit(Input.mousePosition) as GameBoardCellView;
			// A placement needs four things: a hit cell, a closed chat, a cell that accepts a
			// piece, and a selected figure on the player's backstage.
			var canDecide = cellView != null && !Chat.ChatPresentation.IsChatOpened &&
				ComboablePresentation.CanPutPiece(cellView) &&
				BackstagePresentation.PlayerBS.HasSelectedFigure;
			// While the roulette is running, a valid cell does not place anything at its
			// coordinates. It only triggers ConfusedSubmit.
			if (ConfusePresentation.IsDoingRoulette)
			{
				if (canDecide) _ownner.ConfusedSubmit( 0.0f, null );
				return;
			}
			if (canDecide) Submit(cellView.Col, cellView.Row);
		}
	}


}
