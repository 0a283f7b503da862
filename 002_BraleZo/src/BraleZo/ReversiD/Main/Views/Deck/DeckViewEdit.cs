/*
 * Extends the deck panel for editing. A footer of change-leader and edit-cards buttons sits under
 * the plate, and a clear-deck button sits near the top edge. PSD_HEIGHT raises the layout height
 * so ContainInRect fits the footer. The edit callback is also passed to the base as its empty-deck
 * callback, so tapping the table of an unusable deck opens editing too. After each Update, the
 * clear button is visible only when the deck reports it is removable.
 */
using UnityEngine;
using System;

using pumpkin.display;
using pumpkin.text;
using pumpkin.utils;
using pumpkin.events;
using pumpkin.tweener;

// Models
using BraleZo.ReversiD.Main.Models;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;

using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Deck
{
	public class DeckViewEdit : DeckView
	{
		public const float PSD_HEIGHT = 1180f;
		
		private Action<DeckView> mEditDeckCallback;
		private Action<DeckView> mChangeLeaderCallback;
		private Action<DeckView> mClearDeckCallback;
		
		private UIShiftDownButton mEditCardsButton;
		private UIShiftDownButton mChangeLeaderButton;
		private UIShiftDownButton mClearDeckButton;
		private MovieClip mFooter_mc;
		
		public DeckViewEdit(Action<DeckView, int, bool> selectCardCallback, Action<DeckView> selectEditDeckCallback, Action<DeckView> selectChangeLeaderCallback, Action<DeckView> selectClearDeckCallback) : base(selectCardCallback, selectEditDeckCallback, CardSort.LEVEL)
		{
			// This replaces the base plate height before any ContainInRect call, so the footer is
			// included in fitting.
			this.mPSDDeckHeight = PSD_HEIGHT;
			
			mEditDeckCallback = selectEditDeckCallback;
			mChangeLeaderCallback = selectChangeLeaderCallback;
			mClearDeckCallback = selectClearDeckCallback;
			
			AddFooter();
			AddClearButton();
			
			
			InitEditableButtons();
		}
		
		public override void Destroy()
		{
			// The base cleanup runs first, then the three edit buttons are destroyed.
			base.Destroy();
			
			mEditCardsButton.Destroy();
			mChangeLeaderButton.Destroy();
			mClearDeckButton.Destroy();
		}
		
		public override void Update(ImmutableCardDeckModel deck)
		{
			base.Update(deck);
			
			mClearDeckButton.Asset.visible = deck.Removable();
		}
		
		private void AddFooter()
		{
			mFooter_mc = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckEditButtons");
			// The footer starts exactly at the plate's bottom edge.
			mFooter_mc.y = PSD_PLATE_HEIGHT;
			mAsset_mc.addChild(mFooter_mc);
		}
		
		private void AddClearButton()
		{
			var button = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "ClearDeckButton");
			mAsset_mc.addChild(button);
			button.x = 735;
			// A negative y places the button slightly above the asset's top edge.
			button.y = -20;
			mClearDeckButton = new UIShiftDownButton(button, delegate(UIButton sender)
			{
				mClearDeckCallback(this);
			});
		}
		
		private void InitEditableButtons()
		{
			// Both footer buttons are found by child name inside the footer asset.
			var changeLeaderButton = AsMovieClip(mFooter_mc, "changeLeader_btn");
			mChangeLeaderButton = new UIShiftDownButton(changeLeaderButton, delegate(UIButton sender)
			{
				mChangeLeaderCallback(this);
			});
			
			var editCardsButton = AsMovieClip(mFooter_mc, "editCards_btn");
			mEditCardsButton = new UIShiftDownButton(editCardsButton, delegate(UIButton sender)
			{
				mEditDeckCallback(this);
			});
		}
	}
}
