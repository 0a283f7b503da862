/*
 * Builds the card box header bar: a view of card counts on the left and, aligned to the right,
 * sort, filter and an optional assist button, each of which calls a callback given by the owner.
 * The counts are filled at construction and refreshed on every user data update event until
 * Destroy unsubscribes. Setting CardSort updates the sort label and lines the buttons up again,
 * because their widths depend on the label text.
 */
using UnityEngine;
using System;
using pumpkin.display;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;

using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class CardBoxHeader : AppDisplayObjectContainer
	{
		/// <summary>
		/// Size of the header in its source layout units, before Layout scales it by
		/// LayoutUtils.SCALE_X.
		/// </summary>
		public const float PSD_HEIGHT = 78;
		public const float PSD_WIDTH = 1024;
		
		CardSort mSort;
		Action mFilterCallback;
		Action mSortCallback;
		Action mAssistCallback;

		CardBoxHeaderIconButton mFilter_btn;
		CardBoxHeaderIconButton mSort_btn;
		CardBoxHeaderIconButton mAssist_btn;
		CardPossessionView mCardPossssion_mc;		
		
		public CardBoxHeader(Action filterCallback, Action sortCallback)
		{
			mFilterCallback = filterCallback;
			mSortCallback = sortCallback;

			// The constructor calls OnUserDataUpdated directly after AddChildren so the counts
			// show without waiting for the first event; the handler ignores its arguments, so
			// passing nulls is fine.
			UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated; 
			AddChildren();
			
			OnUserDataUpdated(null, null);
			Layout();
		}
		
		public CardSort CardSort 
		{ 
			get { return mSort; }
			// LayoutPosition must run after the new label is set, since ButtonWidth is computed
			// from the text length.
			set 
			{ 
				mSort = value; 
				mSort_btn.Text = CardSortHelper.GetSortLabel(mSort);
				LayoutPosition();
			}
		}
		
		public float HeightExludeShadow 
		{ 
			// Header height after scaling, e.g. 78 * 0.75 = 58.5 when scaleX is 0.75.
			get { return PSD_HEIGHT * scaleX; } 
		}
		
		public bool PossessionCardHidden 
		{
			get { return !mCardPossssion_mc.visible; }
			set { mCardPossssion_mc.visible = !value; }
		}

		public override void Destroy()
		{
			UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;
			
			RemoveFilterButton();
			RemoveSortButton();
			RemoveAssistButton();
			RemoveCardsText();

			base.Destroy();
		}

		public void HighlightFilter(bool highlight)
		{
			mFilter_btn.Highlight(highlight);
		}

		public void HighlightAssist(bool highlight)
		{
			if(mAssist_btn == null) return;
			mAssist_btn.Highlight(highlight);
		}

		/// <summary>
		/// A null callback removes the assist button; a non-null one adds it if it is not already
		/// present. The button's delegate reads mAssistCallback at click time, so a later call with
		/// another callback changes what an existing button calls.
		/// </summary>
		public void AddAssistButton(Action callback) 
		{
			mAssistCallback = callback;

			if(mAssistCallback == null)
			{
				RemoveAssistButton();
			}
			else
			{
				AddAssistButtonIfRequired();
			}
		}

		// private

		protected override void Layout()
		{
			base.Layout();
			Scale(this, LayoutUtils.SCALE_X);
		}

		void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, "CardBoxHeader"));
			AddCardsText();
			AddSortButton();
			AddFilterButton();
		}

		/// <summary>
		/// Aligns from the right edge with 20 unit gaps: if the sort button is 159.4 wide its x is
		/// 1024 - 159.4 - 20 = 844.6, and a filter button of the same width goes at 844.6 - 159.4 -
		/// 20 = 665.2. The assist button, when present, sits left of the filter button in the same
		/// way.
		/// </summary>
		void LayoutPosition()
		{
			if(mSort_btn != null && mFilter_btn != null)
			{
				mSort_btn.x = PSD_WIDTH - mSort_btn.ButtonWidth - 20;
				mFilter_btn.x = mSort_btn.x - mFilter_btn.ButtonWidth - 20;

				if(mAssist_btn != null)
				{
					mAssist_btn.x = mFilter_btn.x - mAssist_btn.ButtonWidth - 20;
				}
			}
		}
		
		void AddCardsText()
		{
			mCardPossssion_mc = new CardPossessionView();
			Scale(mCardPossssion_mc, 0.8f);
			
			mCardPossssion_mc.x = 6;
			mCardPossssion_mc.y = 4;
			addChild(mCardPossssion_mc);
		}
		
		/// <summary>
		/// Each Remove method destroys the child, detaches it and clears the field, so a second
		/// call does nothing.
		/// </summary>
		void RemoveCardsText()
		{
			if(mCardPossssion_mc != null)
			{
				mCardPossssion_mc.Destroy();
				
				removeChild(mCardPossssion_mc);
				mCardPossssion_mc = null;
			}
		}
		
		void AddFilterButton()
		{
			if(mFilter_btn != null)
			{
				return;
			}
			
			// Filter and sort buttons wrap clips that already exist in the header asset, while the
			// assist button gets a clip of its own.
			MovieClip target_mc = AsMovieClip(mAsset_mc, "filter_btn");
			mFilter_btn = new CardBoxHeaderIconButton(target_mc, delegate(CardBoxHeaderIconButton sender)
			                            {
				mFilterCallback();
			});
			
			mAsset_mc.addChild(mFilter_btn);

			mFilter_btn.Text = "絞込み";
		}
		
		void RemoveFilterButton()
		{
			if(mFilter_btn != null)
			{
				mFilter_btn.Destroy();
				mAsset_mc.removeChild(mFilter_btn);
				mFilter_btn = null;
			}
		}

		void AddSortButton()
		{
			MovieClip target_mc = AsMovieClip(mAsset_mc, "sort_btn");
			mSort_btn = new CardBoxHeaderIconButton(target_mc, delegate(CardBoxHeaderIconButton sender)
			                                        {
				mSortCallback();
			});
			
			mAsset_mc.addChild(mSort_btn);
		}
		
		void RemoveSortButton()
		{
			if(mSort_btn != null)
			{
				mSort_btn.Destroy();
				mAsset_mc.removeChild(mSort_btn);
				mSort_btn = null;
			}
		}

		void AddAssistButtonIfRequired()
		{
			if(mAssistCallback == null)
			{
				return;
			}

			if(mAssist_btn != null)
			{
				return;
			}
			
			MovieClip asset = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, "CardBoxHeaderAssistButton");
			mAssist_btn = new CardBoxHeaderIconButton(asset, delegate(CardBoxHeaderIconButton sender)
			                                        {
				mAssistCallback();
			});

			mAsset_mc.addChild(mAssist_btn);
			// Placed right next to the filter button for now; the next LayoutPosition call adds
			// the 20 unit gap.
			mAssist_btn.x = mFilter_btn.x - mAssist_btn.width;
			mAssist_btn.y = mFilter_btn.y;
			mAssist_btn.Text = "アシスト";
		}
		
		void RemoveAssistButton()
		{
			if(mAssist_btn != null)
			{
				mAssist_btn.Destroy();
				mAsset_mc.removeChild(mAssist_btn);
				mAssist_btn = null;
			}
		}

		void OnUserDataUpdated(object sender, UserDataUpdateEventArgs args)
		{
			int maxCardNum = UserManager.Instance.User.MaxBoxSlot;
			int cardNum = UserManager.Instance.User.CurrentNormalCard;
			int rCardNum = UserManager.Instance.User.CurrentReinforceCard;
			
			// Note the argument order differs from the order in which the values are read.
			mCardPossssion_mc.Update(cardNum, rCardNum, maxCardNum);
		}
	}
}
