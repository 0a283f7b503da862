/*
 * Header bar of the card box, showing the card count and the filter and sort buttons. The count
 * label is refreshed whenever UserManager reports updated user data. Both buttons are created
 * hidden and appear once Filter or CardSort is assigned. Changing a sort that was already chosen
 * sends the new order to the server through CardBoxSortAPI.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	/// <summary>
	/// カードボックスヘッダー
	/// </summary>
	public class CardBoxHeader : AppDisplayObjectContainer
	{
		public const float PSD_HEIGHT = 78;

		// 絞り込み
		private CardFilter mFilter;
		// ソート
		private CardSort mSort;
		// コールバック
		private Action mFilterCallback;
		private Action mSortCallback;
		// カード数
		private CardBoxHeaderCardsLabel mCardsLabel_mc;
		// 絞り込みボタン
		private CardBoxHeaderIconButton mFilter_btn;
		// ソートボタン
		private CardBoxHeaderIconButton mSort_btn;
		
		public CardBoxHeader(Action filterCallback, Action sortCallback)
		{
			mFilterCallback = filterCallback;
			mSortCallback = sortCallback;
			
			// Removed again in Destroy, so a destroyed header stops refreshing its count.
			UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated;

			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;

			RemoveFilterButton();
			RemoveSortButton();
			RemoveCardsText();

			base.Destroy();
		}

		public bool EnabledFilter
		{
			// True re-creates the filter button, which stays hidden until Filter is set again;
			// false destroys it.
			set
			{
				if (value)
				{
					AddFilterButton();
				}
				else
				{
					RemoveFilterButton();
				}
			}
		}

		public CardFilter Filter
		{
			get { return mFilter; }
			set
			{
				mFilter = value;
				// Without a filter button only the value is kept, and the label is not refreshed
				// when the button is added back later.
				if (mFilter_btn == null) { return; }
				
				mFilter_btn.Text = CardBoxFilterHelper.GetFilterLabel(mFilter);
				mFilter_btn.visible = true;
			}
		}

		public CardSort CardSort
		{
			get { return mSort; }
			set
			{
				// No request is sent while the current sort is NOT_SORTED or when the value is
				// unchanged, so the first assignment from NOT_SORTED stays local.
				if (mSort != CardSort.NOT_SORTED && mSort != value)
				{
					// ソート指定変更時はソート順を送る
					CardBoxSortAPI.SendSortOrder(UserManager.Instance.Session, value);
				}
				mSort = value;
				// Uses the sort button created in AddChildren, which only Destroy clears.
				mSort_btn.Text = CardBoxSortHelper.GetSortLabel(mSort);
				mSort_btn.visible = true;
			}
		}

		public float HeightExludeShadow
		{
			// The 78-unit design height, scaled by the horizontal scale; at scale 0.5 this gives
			// 39.
			get { return PSD_HEIGHT * scaleX; }
		}
		
		private void AddChildren()
		{
			AddAsset(LinkageSWF.CardBox("CardBoxHeader"));
			
			AddCardsText();
			AddFilterButton();
			AddSortButton();
		}
		
		private void AddCardsText()
		{
			MovieClip cardsText_mc = AsMovieClip(mAsset_mc, "cards_mc");
			mCardsLabel_mc = new CardBoxHeaderCardsLabel(cardsText_mc);
			mAsset_mc.addChild(mCardsLabel_mc);

			SetCardsText();
		}
		
		private void RemoveCardsText()
		{
			if (mCardsLabel_mc != null)
			{
				mCardsLabel_mc.Destroy();
				removeChild(mCardsLabel_mc);
				mCardsLabel_mc = null;
			}
		}

		private void AddFilterButton()
		{
			// 既にある場合は何もしない
			if (mFilter_btn != null) { return; }

			MovieClip filterBtn_mc = AsMovieClip(mAsset_mc, "filter_btn");
			mFilter_btn = new CardBoxHeaderIconButton(filterBtn_mc, (CardBoxHeaderIconButton sender) =>
			{
				mFilterCallback();
			});
			mAsset_mc.addChild(mFilter_btn);
			mFilter_btn.visible = false;
		}

		private void RemoveFilterButton()
		{
			if (mFilter_btn != null)
			{
				mFilter_btn.Destroy();
				mAsset_mc.removeChild(mFilter_btn);
				mFilter_btn = null;
			}
		}

		private void AddSortButton()
		{
			MovieClip sortBtn_mc = AsMovieClip(mAsset_mc, "sort_btn");
			mSort_btn = new CardBoxHeaderIconButton(sortBtn_mc, (CardBoxHeaderIconButton sender) =>
			{
				mSortCallback();
			});
			mAsset_mc.addChild(mSort_btn);
			mSort_btn.visible = false;
		}

		private void RemoveSortButton()
		{
			if (mSort_btn != null)
			{
				mSort_btn.Destroy();
				mAsset_mc.removeChild(mSort_btn);
				mSort_btn = null;
			}
		}

		private void OnUserDataUpdated(object sender, UserDataUpdateEventArgs args)
		{
			SetCardsText();
		}
		
		private void SetCardsText()
		{
			// Shows the user's current card count against the box capacity.
			mCardsLabel_mc.SetText(UserManager.Instance.User.CurrentCard,
			                      UserManager.Instance.User.MaxBoxSlot);
		}
	}
}
