/*
 * Footer for the card sale screen: a slot strip of cards picked for sale, with the total gold and
 * reverse coin they would fetch. AddCard and RemoveCard change the strip and then recompute both
 * totals by summing every card's sale values. ClearAll empties the strip and zeroes the totals.
 * The complete and clear buttons pass this view to the callbacks given at construction. Count
 * reads the strip's card collection, so it reflects the cards currently shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// カード売却画面の現在の状態を表すViewです。
	/// </summary>
	public class SaleStatusView : AppDisplayObjectContainer
	{
		private UIButton mCompleteButton;

		private UIButton mClearButton;

		/// <summary>
		/// The card strip owns the selected cards, and the totals and Count are derived from its
		/// Cards collection.
		/// </summary>
		private CardBoxFooterSlotView mCards_mc;

		private BitmapFontDisplay mGold_txt;

		private BitmapFontDisplay mReverseCoin_txt;

		/// <summary>
		/// 新しく SaleStatusView インスタンスを生成、初期化します。
		/// </summary>
		public SaleStatusView(Action<SaleStatusView> completeCallback, Action<SaleStatusView> clearCallback)
		{
			AddChildren(completeCallback, clearCallback);
			Layout();
		}
			
		public override void Destroy()
		{
			// The strip and totals are cleared before the displays they use are destroyed.
			ClearAll();
			mCards_mc.Destroy();
			mCompleteButton.Destroy();
			mClearButton.Destroy();
			mGold_txt.Destroy();
			mReverseCoin_txt.Destroy();
			base.Destroy();
		}
			
		/// <summary>
		/// 全てのカードを削除します。
		/// </summary>
		public void ClearAll()
		{
			// The totals are reset directly rather than recomputed, because the strip is now
			// empty.
			mCards_mc.ClearAll();
			mGold_txt.Num = 0;
			mReverseCoin_txt.Num = 0;
		}

		/// <summary>
		/// カードを追加します。
		/// </summary>
		/// <param name="card">Card.</param>
		public void AddCard(ImmutableCardModel card)
		{
			mCards_mc.AddCard(card);
			// The totals are rebuilt from the whole strip after each change rather than adjusted
			// by one card, so adds and removes stay consistent.
			Update();
		}

		/// <summary>
		/// カードを削除します。
		/// </summary>
		/// <param name="card">Card.</param>
		public void RemoveCard(ImmutableCardModel card)
		{
			mCards_mc.RemoveCard(card);
			Update();
		}

		/// <summary>
		/// 選択中のカード枚数を取得します。
		/// </summary>
		public int Count
		{
			get { return mCards_mc.Cards.Count; }
		}
			
		private void AddChildren(Action<SaleStatusView> completeCallback, Action<SaleStatusView> clearCallback)
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, "SaleViewStatus"));

			InitCompleteButton(completeCallback);
			InitClearButton(clearCallback);
			AddCardsView();
			AddGold();
			AddReverseCoin();
		}

		private void AddCardsView()
		{
			// The strip uses the sale slot style and sits at (180, 127) inside the asset.
			mCards_mc = new CardBoxFooterSlotView(CardSlotStyle.CARD_BOX_SALE_SLOT);
			mAsset_mc.addChild(mCards_mc);
			mCards_mc.x = 180f;
			mCards_mc.y = 127f;
		}

		private void AddGold()
		{
			mGold_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT);
			mGold_txt.Size = 44;
			mAsset_mc.addChild(mGold_txt);
			// Both totals are right-aligned at x 960, gold at y 24 and reverse coin at y 62, so
			// their digits line up on the right.
			mGold_txt.x = 960f;
			mGold_txt.y = 24f;
			mGold_txt.Num = 0;
		}

		private void AddReverseCoin()
		{
			mReverseCoin_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.EMERALD100, Align.RIGHT);
			mReverseCoin_txt.Size = 44;
			mAsset_mc.addChild(mReverseCoin_txt);
			mReverseCoin_txt.x = 960f;
			mReverseCoin_txt.y = 62f;
			mReverseCoin_txt.Num = 0;
		}

		private void InitCompleteButton(Action<SaleStatusView> callback)
		{
			MovieClip muteButtonAsset = AsMovieClip(mAsset_mc, "complete_btn");
			mCompleteButton = new UIShiftDownButton(
				muteButtonAsset,
				sender => {
					// The callback receives this view rather than the button, letting the caller
					// read Count or call ClearAll on it.
					callback(this);
				}
			);
		}

		private void InitClearButton(Action<SaleStatusView> callback)
		{
			MovieClip muteButtonAsset = AsMovieClip(mAsset_mc, "clear_btn");
			mClearButton = new UIShiftDownButton(
				muteButtonAsset,
				sender => {
					callback(this);
				}
			);
		}

		private void Update()
		{
			// Sums are accumulated in long. For example, two cards selling for 300 and 450 gold
			// show 750.
			long gold = 0L;
			long reverseCoin = 0L;

			foreach (KeyValuePair<string, CardThumbnail> item in mCards_mc.Cards)
			{
				gold += item.Value.Card.SalePrice;
				reverseCoin += item.Value.Card.SaleReverseCoin;
			}

			// Appending the empty string turns the long into the text shown.
			mGold_txt.String = gold + string.Empty;
			mReverseCoin_txt.String = reverseCoin + string.Empty;
		}
	}
}
