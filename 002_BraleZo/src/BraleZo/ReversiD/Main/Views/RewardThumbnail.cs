/*
 * Shows any reward by choosing a concrete Thumbnail subclass for its type and adding it under its
 * own asset clip. Update always destroys the previous child first, then switches on RewardType.
 * Each factory method fills in the amount when mDisplayAmount is set. Card thumbnails also take
 * the sort order and the status-visibility flag. An optional select callback reaches card
 * thumbnails through SelectCard and gacha thumbnails directly. Destroy removes the child and drops
 * the callback.
 */
using System;

using UnityEngine;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class RewardThumbnail : AppDisplayObjectContainer
	{
		public ImmutableRewardModel Reward
		{
			get;
			private set;
		}

		public bool ButtonEnabled
		{
			get { return (mAsset_mc as pumpkin.display.MovieClip).mouseEnabled; }
			set { (mAsset_mc as pumpkin.display.MovieClip).mouseEnabled = value; }
		}

		private bool mDisplayAmount;
		private bool mDisplayCardStatus;
		private bool mDisplayHole;

		private Action mCardSelectCallback;
		private Thumbnail mThumb_mc;
		/// <summary>
		/// Read only by CreateCard, so set CardSort before calling Update for it to affect the card
		/// shown.
		/// </summary>
		private CardSort mCardSort = global::CardSort.GETTIME;

		public CardSort CardSort
		{
			get { return mCardSort; }
			set { mCardSort = value; }
		}

		public RewardThumbnail(bool displayAmount, bool displayCardStatus = true, bool displayHole = true, Action cardSelectCallback = null)
		{
			mDisplayAmount = displayAmount;
			mDisplayCardStatus = displayCardStatus;
			mDisplayHole = displayHole;
			// Showing the amount always forces card status off, even when displayCardStatus was
			// passed as true.
			if (mDisplayAmount) {
				// 下に所持数がある場合カードステータスを表示しない
				mDisplayCardStatus = false;
			}

			mCardSelectCallback = cardSelectCallback;

			AddAsset();
		}

		public override void Destroy()
		{
			RemoveThumb();

			mCardSelectCallback = null;

			base.Destroy();
		}
		
		public void Update(ImmutableRewardModel reward)
		{
			RemoveThumb();

			Reward = reward;
			switch (Reward.Type) {
			case RewardType.CARD:
				mThumb_mc = CreateCard(Reward.Card);
				break;

			case RewardType.EVOITEM:
				mThumb_mc = CreateEvolutionItem(Reward.EvoItem);
				break;

			case RewardType.VC:
				mThumb_mc = CreateStarPiece();
				break;

			case RewardType.GOLD:
				mThumb_mc = CreateGold();
				break;

			case RewardType.REVERSE_COIN:
				mThumb_mc = CreateReverseCoin();
				break;

			case RewardType.CUP_POINT:
				mThumb_mc = CreateCupPoint();
				break;

			case RewardType.BATTLE_COIN:
				mThumb_mc = CreateBattleCoin();
				break;

			case RewardType.GACHA_TICKET:
				mThumb_mc = CreateGacha();
				break;

			// Any other type is only logged, and mThumb_mc stays null after RemoveThumb.
			default:
				Debug.LogError("Reward type is invalid." + reward.Type);
				break;
			}

			// AddHole puts the hole at index 0 of the child's own asset, behind its art.
			if (mDisplayHole) {
				mThumb_mc.AddHole();
			}
			mAsset_mc.addChild(mThumb_mc);
		}

		private Thumbnail CreateCard(ImmutableCardModel card)
		{
			CardThumbnail thumb = null;
			if (mCardSelectCallback != null) {
				// The parameterless callback is wrapped in SelectCard so that it fits the
				// Action<CardThumbnail> that CardThumbnail expects.
				thumb = CardThumbnail.Create(SelectCard, false, false);
			} else {
				thumb = CardThumbnail.Create(null, false, false);
			}
			thumb.Update(card, mCardSort);
			thumb.StatusHidden = !mDisplayCardStatus;

			if (mDisplayAmount) {
				// UpdateAmount keeps its default cross, so an amount of 5 shows as "x5".
				thumb.UpdateAmount(Reward.Amount);
			}

			return thumb;
		}

		private void RemoveThumb()
		{
			if (mThumb_mc != null) {
				mThumb_mc.Destroy();
				mAsset_mc.removeChild(mThumb_mc);
				mThumb_mc = null;
			}
		}

		
		private Thumbnail CreateEvolutionItem(ImmutableEvolutionItemModel item)
		{
			var thumb = new EvolutionItemThumbnail(!mDisplayAmount);

			thumb.Update(item, false);


			if (mDisplayAmount) {
				thumb.UpdateAmount(Reward.Amount);
			}

			return thumb;
		}

		private Thumbnail CreateStarPiece()
		{
			// Passing false selects the normal art, not the sale variant.
			var thumb = new StarPieceThumbnail(false);
			if (mDisplayAmount) {
				thumb.UpdateAmount(Reward.Amount);
			}
			return thumb;
		}

		private Thumbnail CreateGold()
		{
			var thumb = new GoldThumbnail();
			if (mDisplayAmount) {
				thumb.Update(Reward.Amount);
			}
			return thumb;
		}

		private Thumbnail CreateReverseCoin()
		{
			// ReverseCoinThumbnail.Update drops the cross, so the amount shows as a bare number.
			var thumb = new ReverseCoinThumbnail();
			if (mDisplayAmount) {
				thumb.Update(Reward.Amount);
			}
			return thumb;
		}

		private Thumbnail CreateCupPoint()
		{
			var thumb = new CupPointThumbnail();
			if (mDisplayAmount) {
				thumb.Update(Reward.Amount);
			}
			return thumb;
		}

		private Thumbnail CreateBattleCoin()
		{
			var thumb = new BattleCoinThumbnail();
			if (mDisplayAmount) {
				thumb.Update(Reward.Amount);
			}
			return thumb;
		}

		private Thumbnail CreateGacha()
		{
			// The gacha thumbnail gets the raw callback; only card thumbnails go through
			// SelectCard.
			var thumb = new GachaThumbnail(mCardSelectCallback);
			thumb.Update((int)Reward.GachaInfo);
			return thumb;
		}

		/// <summary>
		/// The sender is ignored; the owner only learns that a card was selected.
		/// </summary>
		private void SelectCard(CardThumbnail sender)
		{
			if (mCardSelectCallback != null) {
				mCardSelectCallback();
			}
		}
	}
}
