/*
 * Shows a grid of small card thumbnails, eight per row, keyed by each card's unique id. AddCard
 * places a new thumbnail in the next free slot, RemoveCard destroys one and re-packs the rest so
 * no gap is left, and ClearAll or Destroy tears every thumbnail down.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	/**
	 * カードボックスのフッターのステータスカードビュー
	 */
	public class CardBoxFooterStatusCardsView : AppDisplayObjectContainer
	{
		/// <summary>
		/// Thumbnails per row; CalculatePosition wraps to a new row after this many.
		/// </summary>
		private const int COLS = 8;
		public CardBoxFooterStatusCardsView()
		{
			// Keyed by UqId, so a card can appear at most once; the entry count also gives the
			// slot for the next card.
			Cards = new Dictionary<string, CardThumbnail>();
			AddChildren();
		}
		
		public override void Destroy()
		{
			// Thumbnails are detached and destroyed before the container itself goes.
			ClearAll();
			base.Destroy();
		}
		
		public Dictionary<string, CardThumbnail> Cards
		{
			get;
			private set;
		}
		
		public void ClearAll()
		{
			foreach (var item in Cards)
			{
				mAsset_mc.removeChild(item.Value);
				item.Value.Destroy();
			}
			Cards.Clear();
		}
		
		// カードの追加
		public void AddCard(ImmutableCardModel card)
		{
			// A duplicate id is logged and ignored, leaving the grid unchanged.
			if (Cards.ContainsKey(card.UqId))
			{
				UnityEngine.Debug.LogWarning("This card included already." + card);
				return;
			}
			
			CardThumbnail thumb = CardThumbnail.Create(null, false, false);
			
			// The position comes from the count before the add, so with 3 cards shown the new one
			// gets slot 3.
			var p = CalculatePosition(Cards.Count);
			thumb.x = p.x;
			thumb.y = p.y;
			thumb.StatusHidden = true;
			mAsset_mc.addChild(thumb);
			thumb.Update(card, CardSort.GETTIME);
			Scale(thumb, 0.4f);
			
			// Add
			Cards.Add(card.UqId, thumb);
		}
		
		// カードの削除
		public void RemoveCard(ImmutableCardModel card)
		{
			// An id that is not shown is logged and ignored.
			if (!Cards.ContainsKey(card.UqId))
			{
				UnityEngine.Debug.LogWarning("This card not included." + card);
				return;
			}
			
			var thumb = Cards[card.UqId];
			
			mAsset_mc.removeChild(thumb);
			thumb.Destroy();
			
			// Remove
			Cards.Remove(card.UqId);
			
			// Re-calc
			int index = 0;
			// Remaining thumbnails are laid out again as slots 0 to n-1 in enumeration order,
			// closing the gap left by the removed one.
			foreach (var item in Cards)
			{
				var p = CalculatePosition(index++);
				item.Value.x = p.x;
				item.Value.y = p.y;
			}
		}
		
		private void AddChildren()
		{
			AddAsset(null);
		}
		
		/**
		 * インデックスから、カードサムネイルのポジションを計算する
		 * @param index カードのインデックス(0オリジン)
		 * @return ポジション
		 */
		private UnityEngine.Vector2 CalculatePosition(int index)
		{
			// Column and row from the index: index 10 gives column 2 and row 1, so position
			// (2*81.3+1, 85) = (163.6, 85).
			float x = index % COLS;
			float y = UnityEngine.Mathf.FloorToInt(index / COLS);
			
			// NOTE: PSD座標
			// X[1], Y[0]からはじめて、X+81.3, Y+85 で敷き詰める
			return new UnityEngine.Vector2(x * 81.3f + 1, y * 85);
		}
	}
}
