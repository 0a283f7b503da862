/*
 * Builds a deck panel from a movie clip asset: a plate with the deck name, HP, attack and cost
 * totals, a non-scrolling card table, and a button that cycles the card sort order. The
 * constructor only builds the fixed parts. Update must run before the members that read the deck
 * or the table, because it stores the model, rebuilds the table and fills the texts. Card taps
 * pass from the table through DelegateSelectCard to the constructor's callback. Subclasses set
 * mPSDDeckHeight and place footers at y = PSD_PLATE_HEIGHT, directly under the plate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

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
	public class DeckView : AppDisplayObjectContainer
	{
		
		public const int PSD_PLATE_WIDTH = 966;
		public const int PSD_PLATE_HEIGHT = 1052;
		/// <summary>
		/// Layout height that ContainInRect uses instead of the measured height. Subclasses raise
		/// it so their footers fit inside the target rect.
		/// </summary>
		protected float mPSDDeckHeight = PSD_PLATE_HEIGHT;
		
		
		public IncompleteDeckReasonView incompleteReasonView { get; protected set; }
		public Action<ImmutableCardDeckModel> TrialHelpButtonCallback;
		
		protected ImmutableCardDeckModel mDeck;
		private DeckCardSortType mDeckSort;
		private CardSort mCardSort;
		
		/// <summary>
		/// Receives this view, the tapped slot index and whether the tap was a long touch.
		/// </summary>
		private Action<DeckView, int, bool> mSelectCardCallback;
		/// <summary>
		/// AddTableView adds the empty-deck button only when this is non-null.
		/// </summary>
		private Action<DeckView> mEmptyDeckCallback;
		private UIButton mEmptyDeckButton;
		
		protected UIShiftDownButton mChangeShowElemButton;
		protected UIShiftDownButton mTrialHelpButton;
		
		
		protected MovieClip mPlate_mc;
		private MovieClip mName_mc;
		private DropshadowTextView mName_txt;
		
		private CardBoxTableView mTable_mc;
		private MovieClip mSwitchIndicator_mc;
		
		private BitmapText mHP_txt;
		private BitmapText mCost_txt;
		private BitmapText mAtk_txt;
		
		private MovieClip mTrialDeckHelp_btn;
		
		private MovieClip mDeckTypeLabel_mc;
		
		
		/// <summary>
		/// Only the static asset, texts and sort button are built here. The card table does not
		/// exist until the first Update, so the rect properties and sorting need Update first.
		/// </summary>
		public DeckView(Action<DeckView, int, bool> selectCardCallback, Action<DeckView> emptyDeckCallback = null, CardSort cardSort = CardSort.LEVEL) : base()
		{
			mCardSort = cardSort;
			mSelectCardCallback = selectCardCallback;
			mEmptyDeckCallback = emptyDeckCallback;
			
			AddChildren();
		}
		
		// 先頭カードの矩形を返す
		public Rect LeaderCardRect
		{
			get
			{
				var leaderCard = mTable_mc.CardTableView.VisibleCells[0] as CardThumbnail;
				// The bounds are measured with HiddenCharacter set, and the flag is restored
				// before returning.
				leaderCard.HiddenCharacter = true;
				var rect = leaderCard.GetBounds(stage);
				leaderCard.HiddenCharacter = false;
				return rect;
			}
		}
		
		// 末尾カードの矩形を返す
		public Rect LastCardRect
		{
			get
			{
				// Visible cell 15 is read as the final slot, so at least 16 visible cells are
				// required.
				var leaderCard = mTable_mc.CardTableView.VisibleCells[15] as CardThumbnail;
				leaderCard.HiddenCharacter = true;
				var rect = leaderCard.GetBounds(stage);
				leaderCard.HiddenCharacter = false;
				return rect;
			}
		}
		
		// デッキ全体の矩形を返す
		public Rect DeckRect
		{
			get
			{
				var firstCardRect = LeaderCardRect;
				var lastCardRect = LastCardRect;
				// The rect spans the first card's top-left to the last card's bottom-right. For
				// example, a first card at (40,180) and a last card with xMax 920 and yMax 1000
				// give width 880 and height 820.
				return new Rect(firstCardRect.x, firstCardRect.y, lastCardRect.xMax - firstCardRect.x, lastCardRect.yMax - firstCardRect.y);
			}
		}
		
		public override void Destroy()
		{
			// The help button and table are torn down before the asset's children are removed. The
			// sort button is destroyed last, before the base cleanup.
			RemoveTrialDeckHelpButton();
			RemoveTableView();
			mAsset_mc.removeAllChildren();
			mSelectCardCallback = null;
			
			if (mChangeShowElemButton != null)
			{
				mChangeShowElemButton.Destroy();
				mChangeShowElemButton = null;
			}
			
			base.Destroy();
		}
		
		public void ShowDeckTypeLabel(DeckType deckType)
		{
			if (mDeckTypeLabel_mc == null)
			{
				// The label clip is created once on first use and centred on the plate. Later
				// calls only switch its frame and replay the fade.
				mDeckTypeLabel_mc = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "SwitchDeckLabels");
				mDeckTypeLabel_mc.mouseEnabled = false;
				mDeckTypeLabel_mc.stop();
				this.mAsset_mc.addChild(mDeckTypeLabel_mc);
				
				mDeckTypeLabel_mc.x = (this.mPlate_mc.width - this.mDeckTypeLabel_mc.width) * 0.5f;
				mDeckTypeLabel_mc.y = (this.mPlate_mc.height - this.mDeckTypeLabel_mc.height) * 0.5f;
			}
			
			// Frame 2 shows the trial label, and frame 1 covers every other deck type.
			var frame = deckType == DeckType.TRIAL_DECK ? 2 : 1;
			// Pending tweens are cleared so a quick second call restarts the flash instead of
			// overlapping the old fade-out.
			RemoveTweens(mDeckTypeLabel_mc);
			mDeckTypeLabel_mc.gotoAndStop(frame);
			
			FadeIn(mDeckTypeLabel_mc, 0.1f, 0.0f, false, Transition.LINEAR).OnComplete(() =>
			{
				FadeOut(mDeckTypeLabel_mc, 0.1f, 1.5f, false, Transition.LINEAR);
			});
		}
		
		public void CheckIncompleteDeck(bool displayFooter)
		{
			var reasons = mDeck.GetIncompleteReasons();
			// Any EMPTY reason suppresses the incomplete view, even alongside other reasons. For
			// example, {EMPTY, X} counts as complete here.
			var incomplete = reasons.Count > 0 && !reasons.Contains(IncompleteDeckReason.EMPTY);
			if (incomplete)
			{
				this.AddIncompleteView(reasons, displayFooter);
			}
			else
			{
				this.RemoveIncompleteView();
			}
			
			if (mChangeShowElemButton != null)
			{
				// The sort button is disabled while the incomplete reasons are shown.
				mChangeShowElemButton.Enabled = !incomplete;
			}
		}
		
		public virtual void Update(ImmutableCardDeckModel deck)
		{
			// The model must be stored first, because AddTableView, SetStatusTexts and the
			// help-button update all read mDeck.
			mDeck = deck;
			
			AddTableView();
			SetStatusTexts();
			UpdateTrialDeckHelpButton();
		}
		
		public void LockPlate(bool locked)
		{
			mPlate_mc.mouseEnabled = !locked;
		}
		
		public virtual void ContainInRect(Rect maxRect, float psdOffsetHeight = 0)
		{
			var psdHeight = mPSDDeckHeight + psdOffsetHeight;
			
			// The scale is first chosen so a width of 1024 fills maxRect.width. If the layout
			// height then overflows, the scale shrinks by the overflow ratio. For example, with
			// maxRect 512x500 and psdHeight 1052, the scale is 0.5 and the height is 526. Since
			// 526 > 500, the scale becomes about 0.475 and the height 500.
			var scale = maxRect.width / 1024f;
			var width = this.width * scale;
			var height = psdHeight * scale;
			
			if (height > maxRect.height)
			{
				scale *= maxRect.height / height;
				width = this.width * scale;
				height = psdHeight * scale;
			}
			
			Scale(this, scale);
			
			// The scaled view is centred inside maxRect on both axes.
			this.x = (maxRect.width - width) * 0.5f + maxRect.x;
			this.y = (maxRect.height - height) * 0.5f + maxRect.y;
		}
		
		private void DelegateSelectCard(CardBoxTableView sender, int index, CardThumbnail thumbnail)
		{
			// Taps on empty slots (null Card) are ignored.
			if (thumbnail.Card != null && mSelectCardCallback != null)
			{
				mSelectCardCallback(this, index, thumbnail.IsLongTouch);
			}
		}
		
		private void DelegateAppearCards(CardBoxTableView sender, int index, CardThumbnail thumbnail)
		{
			// This runs as each cell appears. It sets the value shown on the thumbnail and marks
			// the leader by matching UqId. A null slot is never the leader.
			thumbnail.SortOrder = mCardSort;
			
			thumbnail.IsLeaderCard = mDeck[index] != null && mDeck.LeaderCardUqId == mDeck[index].UqId;
		}
		
		
		protected void AddIncompleteView(List<IncompleteDeckReason> reasons, bool displayFooter)
		{
			// Any previous reason view is destroyed first, so at most one exists.
			RemoveIncompleteView();
			
			this.incompleteReasonView = new IncompleteDeckReasonView();
			this.mAsset_mc.addChild(this.incompleteReasonView);
			this.incompleteReasonView.Update(displayFooter, mDeck, reasons);
			
			this.incompleteReasonView.x = 0f;
			// It is placed at y 180, the same offset used for the table.
			this.incompleteReasonView.y = 180f;
		}
		
		protected void RemoveIncompleteView()
		{
			if (this.incompleteReasonView != null)
			{
				this.incompleteReasonView.Destroy();
				this.mAsset_mc.removeChild(this.incompleteReasonView);
				this.incompleteReasonView = null;
			}
		}
		
		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckView"));
			this.mSwitchIndicator_mc = AsMovieClip(this.mAsset_mc, "switchIndicator_mc");
			this.mSwitchIndicator_mc.mouseEnabled = false;
			this.mSwitchIndicator_mc.stop();
			// The sort indicator stays hidden until RotateSortDeck first shows it.
			this.mSwitchIndicator_mc.visible = false;
			
			mPlate_mc = AsMovieClip(this.mAsset_mc, "plate_mc");
			AddNameText();
			AddStatus();
			AddChangeElementButton();
		}
		
		private void AddNameText()
		{
			mName_mc = AsMovieClip(mPlate_mc, "name_mc");
			mName_mc.stop();
			
			var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 50, TextFieldAlign.LEFT);
			mName_txt = new DropshadowTextView(format, mName_mc.width, 100, 0, 4);
			mName_txt.x = 35 + mName_mc.x;
			mName_txt.y = 25 + mName_mc.y;
			
			mPlate_mc.addChild(mName_txt);
		}
		
		// 右上の「能力」ボタン
		private void AddChangeElementButton()
		{
			var button = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "ChangeShowElemBtn");
			mAsset_mc.addChild(button);
			button.x = 765;
			button.y = 114;
			
			mChangeShowElemButton = new UIShiftDownButton(button, delegate(UIButton sender)
			{
				// Each tap advances to the next sort order.
				RotateSortDeck();
			});
		}
		
		private void AddTableView()
		{
			// The table is rebuilt on every Update, and the current mDeckSort is reapplied, so the
			// chosen sort survives a model change.
			RemoveTableView();
			mTable_mc = new CardBoxTableView(960 - 80, 830, 4, use3dTransform:true);
			this.mPlate_mc.addChild(mTable_mc);
			mTable_mc.x = 40;
			mTable_mc.y = 180;
			mTable_mc.DelegateSelectCard = this.DelegateSelectCard;
			mTable_mc.DelegateAppearCards = this.DelegateAppearCards;
			mTable_mc.BuildTable(mDeck.CardBox, 1, 10f, 30f, 40f);
			mTable_mc.CardTableView.ScrollEnabled = false;
			SortDeck(mDeckSort);
			
			// An unusable deck gets a button over the whole table that calls the empty-deck
			// callback, but only when that callback was supplied.
			if (mDeck.Usable() == false && mEmptyDeckCallback != null)
			{
				mEmptyDeckButton = new UIButton(mTable_mc, delegate(UIButton sender)
				{
					mEmptyDeckCallback(this);
				});
			}
		}
		
		private void RemoveTableView()
		{
			if (mTable_mc != null)
			{
				mTable_mc.Destroy();
				this.mPlate_mc.removeChild(mTable_mc);
				mTable_mc = null;
			}
			if (this.mEmptyDeckButton != null)
			{
				this.mEmptyDeckButton.Destroy();
			}
		}
		
		private void AddStatus()
		{
			mHP_txt = new BitmapText(BitmapTextType.BROWN_1, TextAlignment.Right, TextBaseline.MIDDLE);
			mHP_txt.FontSize(56);
			mHP_txt.x = 365;
			mHP_txt.y = 133;
			mAsset_mc.addChild(mHP_txt);
			
			mAtk_txt = new BitmapText(BitmapTextType.BROWN_1, TextAlignment.Right, TextBaseline.MIDDLE);
			mAtk_txt.FontSize(56);
			mAtk_txt.x = 720;
			mAtk_txt.y = mHP_txt.y;
			mAsset_mc.addChild(mAtk_txt);
			
			mCost_txt = new BitmapText(BitmapTextType.BROWN_1, TextAlignment.Right, TextBaseline.MIDDLE);
			mCost_txt.FontSize(44);
			mCost_txt.x = 923;
			mCost_txt.y = 55;
			mAsset_mc.addChild(mCost_txt);
		}
		
		private void SetStatusTexts()
		{
			// Concatenating with string.Empty converts the integer totals to text.
			mHP_txt.Text = string.Empty + mDeck.GetHPTotal();
			mAtk_txt.Text = string.Empty + mDeck.GetAttackTotal();
			
			mName_txt.Text = mDeck.DeckName;
			mName_mc.gotoAndStop(mDeck.Type != DeckType.TRIAL_DECK ? 1 : 2);
			
			var cost = mDeck.GetCostTotal();
			var maxCost = mDeck.TypeInfo.MaxCost;
			// int.MaxValue is treated as no cap, so the cost shows against itself. For example, a
			// cost of 35 shows "35/35".
			if (maxCost >= int.MaxValue)
			{
				maxCost = cost;
			}
			mCost_txt.Text = string.Copy(string.Empty + cost + "/" + maxCost);
		}
		
		private void RotateSortDeck()
		{
			// The order cycles RARITY, ATK, HP, SKILL, COMBO and back to RARITY. The indicator
			// frame numbers (3, 2, 4, 5, 1) do not follow the cycle order.
			switch (mDeckSort)
			{
				case DeckCardSortType.RARITY: mDeckSort = DeckCardSortType.ATK;		mSwitchIndicator_mc.gotoAndStop(3);		break;
				case DeckCardSortType.ATK:    mDeckSort = DeckCardSortType.HP;		mSwitchIndicator_mc.gotoAndStop(2);		break;
				case DeckCardSortType.HP:     mDeckSort = DeckCardSortType.SKILL;	mSwitchIndicator_mc.gotoAndStop(4);		break;
				case DeckCardSortType.SKILL:  mDeckSort = DeckCardSortType.COMBO;	mSwitchIndicator_mc.gotoAndStop(5);		break;
				case DeckCardSortType.COMBO:  mDeckSort = DeckCardSortType.RARITY;	mSwitchIndicator_mc.gotoAndStop(1);		break;
			}
			
			SortDeck(mDeckSort);
			
			// The indicator fades in over 0.1s. When that completes, a second tween fades it out
			// over 0.6s after a 1.5s delay.
			mSwitchIndicator_mc.visible = true;
			mSwitchIndicator_mc.alpha = 0;
			Tweener.removeTweens(this.mSwitchIndicator_mc);
			Tweener.addTween(this.mSwitchIndicator_mc, new GenericCollection
			{
				{"alpha", 1},
				{"transition", Transition.OUT_SINE},
				{"time", 0.1f},
			}).OnStartWithTarget((target) =>
			{
				target.visible = true;
				target.alpha = 0;
			}).OnCompleteWithTarget((target) =>
			{
				Tweener.addTween(this.mSwitchIndicator_mc, new GenericCollection
				{
					{"alpha", 0},
					{"transition", Transition.OUT_SINE},
					{"time", 0.6f},
					{"delay", 1.5f},
				});
			});
		}
		
		private void SortDeck(DeckCardSortType sortType = DeckCardSortType.RARITY)
		{
			// The model is reordered and the table reloaded. Scrolling is turned off again after
			// the reload, matching AddTableView.
			mDeck.SortDeck(sortType);
			mTable_mc.ReloadTable();
			mTable_mc.CardTableView.ScrollEnabled = false;
			
			var cardSortType = CardSort.UNKNOWN;
			// SKILL and COMBO share one thumbnail display mode. Any unlisted value keeps UNKNOWN.
			switch (sortType)
			{
				case DeckCardSortType.RARITY:			cardSortType = CardSort.RARITY;				break;
				case DeckCardSortType.ATK:				cardSortType = CardSort.ATTACK;				break;
				case DeckCardSortType.HP:				cardSortType = CardSort.HP;					break;
				case DeckCardSortType.SKILL:			cardSortType = CardSort.SKILL_AND_COMBO;	break;
				case DeckCardSortType.COMBO:			cardSortType = CardSort.SKILL_AND_COMBO;	break;
			}
			
			foreach (CardThumbnail thumbnail in mTable_mc.VisibleThumbnails)
			{
				thumbnail.Update(thumbnail.Card, cardSortType);
				
				// Only non-NORMAL deck types get per-card special info from their type info, and
				// only for visible thumbnails.
				if (mDeck.Type != DeckType.NORMAL)
				{
					var specialInfo = mDeck.TypeInfo.GetCardSpecialInfo(thumbnail.Card);
					thumbnail.UpdateSpecialInfo(specialInfo);
				}
			}
		}
		
		// トライアルデッキヘルプボタンを追加
		private void AddTrialDeckHelpButton()
		{
			if (mTrialDeckHelp_btn == null)
			{
				// The button is created once and reused. The callback reads mDeck at click time,
				// so it reports the latest deck.
				mTrialDeckHelp_btn = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "HelpButton");
				mPlate_mc.addChild(mTrialDeckHelp_btn);
				mTrialDeckHelp_btn.x = 528;
				mTrialDeckHelp_btn.y = 19;
				mTrialHelpButton = new UIShiftDownButton(mTrialDeckHelp_btn, (sender) =>
				{
					if (TrialHelpButtonCallback != null)
					{
						TrialHelpButtonCallback(mDeck);
					}
				});
			}
			mTrialDeckHelp_btn.visible = true;
		}
		
		// トライアルデッキヘルプボタンを削除
		private void RemoveTrialDeckHelpButton()
		{
			if (mTrialHelpButton != null)
			{
				// The external TrialHelpButtonCallback is also dropped here, but only when the
				// button was ever created.
				mTrialHelpButton.Destroy();
				mTrialHelpButton = null;
				
				TrialHelpButtonCallback = null;
			}
		}
		
		private void UpdateTrialDeckHelpButton()
		{
			// Non-trial decks hide the existing button rather than destroying it, so a later trial
			// deck simply shows it again.
			if (mDeck.Type != DeckType.TRIAL_DECK)
			{
				if (mTrialDeckHelp_btn != null)
				{
					mTrialDeckHelp_btn.visible = false;
				}
			}
			else
			{
				AddTrialDeckHelpButton();
			}
		}
		
	}
}
