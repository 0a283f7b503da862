/*
 * Adds a full-width select button under the plate and raises the layout height to 1225 to fit it.
 * Update enables the button only for usable decks and recentres it. The click handler checks
 * usability again before calling the select callback. SeClickEnabled forwards to the button and
 * gives null when there is no button.
 */
using UnityEngine;

using pumpkin.display;
using pumpkin.text;
using pumpkin.utils;
using pumpkin.events;
using pumpkin.tweener;

using BraleZo.ReversiD;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;



using BraleZo.ReversiD.UIControls;

using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views.Deck
{
	public class DeckViewSelect : DeckView
	{
		public const float PSD_HEIGHT = 1225f;
		
		private System.Action<DeckView> mSelectDeckCallback;
		private UIButton mSelectButton;
		
		private MovieClip mSelect_btn;
		
		public DeckViewSelect(System.Action<DeckView, int, bool> selectCardCallback, System.Action<DeckView> selectDeckCallback) : base(selectCardCallback)
		{
			this.mPSDDeckHeight = PSD_HEIGHT;
			
			mSelectDeckCallback = selectDeckCallback;
			
			AddFooter();
			InitSelectButton();
		}
		
		public override void Destroy()
		{
			mSelectButton.Destroy();
			
			base.Destroy();
		}
		
		public override void Update(ImmutableCardDeckModel deck)
		{
			base.Update(deck);
			// The button state is refreshed from the new deck on every Update.
			mSelectButton.Enabled = mDeck.Usable();
			// The button's scale is reset to 1 before centring, undoing the stretch to plate width
			// from AddFooter. For example, a width of 500 gives x = (966 - 500) / 2 = 233.
			Scale(this.mSelect_btn, 1);
			this.mSelect_btn.x = (DeckView.PSD_PLATE_WIDTH - this.mSelect_btn.width) / 2;
		}
		
		public string SeClickEnabled
		{
			get
			{
				if(this.mSelectButton != null)
				{
					return this.mSelectButton.SeClickEnabled;
				}
				else
				{
					return null;
				}
			}
			set
			{
				if(this.mSelectButton != null)
				{
					this.mSelectButton.SeClickEnabled = value;
				}
			}
		}
		
		private void AddFooter()
		{
			mSelect_btn = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckSelectButton");
			mSelect_btn.y = PSD_PLATE_HEIGHT;
			// The button is stretched to the plate width when it is created.
			this.mSelect_btn.width = this.mPlate_mc.width;
			mAsset_mc.addChild(mSelect_btn);
		}
		
		private void InitSelectButton()
		{
			mSelectButton = new UIShiftDownButton(mSelect_btn, delegate(UIButton sender)
			{
				// Usability is checked again at click time, so the callback never fires for a null
				// or unusable deck.
				if (this.mDeck != null && this.mDeck.Usable())
				{
					mSelectDeckCallback(this);
				}
			});
			mSelectButton.EnabledFrame = true;
			mSelectButton.DisabledColor = Color.white;
		}
	}
}
