/*
 * Lays out card thumbnails in a grid inside one asset container, keyed by each card's UqId. The
 * slot style passed to the constructor sets the thumbnail scale, the column count and the spacing.
 * AddCard places a new thumbnail at the next grid index, and RemoveCard destroys one thumbnail and
 * repositions the rest. ClearAll, which Destroy also runs, removes and destroys every thumbnail.
 */
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    /// <summary>
    /// カードビルダー下部のスロットビュー
    /// </summary>
    public class CardBoxFooterSlotView : AppDisplayObjectContainer {
        private float mThumbScale;
        #region [Variables]

        // スロットのコレクション
        public Dictionary<string, CardThumbnail> Cards { get; private set; }

        private int mSlotCols;

        private float mColSpace;
        private float mColOffset;
        private float mRowSpace;
        private float mRowOffset;

        public CardBoxFooterSlotView(CardSlotStyle style)
        {
            this.SetLayoutInfo( style );
            this.Cards = new Dictionary<string, CardThumbnail>();

            this.AddChildren();
        }
        #endregion

        #region [Methods]

        public override void Destroy()
        {
            this.ClearAll();
            base.Destroy();
        }

        /// <summary>
        /// 全て消す
        /// </summary>
        public void ClearAll()
        {
            foreach (var card in this.Cards)
            {
                mAsset_mc.removeChild(card.Value);
                card.Value.Destroy();
            }
            // The dictionary is cleared after the loop because removing entries while enumerating
            // a Dictionary throws.
            this.Cards.Clear();
        }

        /// <summary>
        /// 対象のカードを表示する
        /// </summary>
        /// <param name="card">カード情報</param>
        public void AddCard(ImmutableCardModel card)
        {
            // A card that is already shown is skipped with a warning, so each UqId appears at most
            // once.
            if (this.Cards.ContainsKey(card.UqId))
            {
                Debug.LogWarning("This card included already." + card);
                return;
            }

            CardThumbnail thumb = CardThumbnail.Create();
            // The current count is used as the next index, so cards fill each row before starting
            // the next.
            var pos = this.GetPosition(Cards.Count);
            thumb.x = pos.x;
            thumb.y = pos.y;

            thumb.StatusHidden = true;
            mAsset_mc.addChild(thumb);

            thumb.Update(card, CardSort.GETTIME);
            // The scale comes from the slot style: 0.4 for the sale and deck-edit slots, 0.5 for
            // favourites.
            this.Scale(thumb, mThumbScale);

            this.Cards.Add(card.UqId, thumb);
        }

        /// <summary>
        /// 対象のカードを非表示にする
        /// </summary>
        /// <param name="card">カード情報</param>
        public void RemoveCard(ImmutableCardModel card)
        {
            if (!this.Cards.ContainsKey(card.UqId))
            {
                Debug.LogWarning("This card not included." + card);
                return;
            }
            var thumb = this.Cards[card.UqId];
            mAsset_mc.removeChild(thumb);
            thumb.Destroy();
            this.Cards.Remove(card.UqId);
            // The remaining thumbnails are repositioned from index 0 in enumeration order, so the
            // removed card leaves no gap.
            var index = 0;
            foreach (var pair in this.Cards)
            {
                var pos = this.GetPosition(index++);
                pair.Value.x = pos.x;
                pair.Value.y = pos.y;
            }
        }

        private void AddChildren()
        {
            this.AddAsset(null);
        }

        private Vector2 GetPosition(int index)
        {
            int x = index % this.mSlotCols;
            // index / mSlotCols is already integer division, so the floor changes nothing for
            // non-negative indices.
            float y = Mathf.FloorToInt(index / this.mSlotCols);
            // For DECK_EDIT_SLOT, index 9 gives column 1 and row 1, so x = 1 * 81.3 + 1 = 82.3 and
            // y = 1 * 85 + 0 = 85.
            return new Vector2(
                x * this.mColSpace + this.mColOffset,
                y * this.mRowSpace + this.mRowOffset
            );
        }

        /// <summary>
        /// スロットのスタイルからレイアウト情報を反映
        /// </summary>
        /// <param name="style">スロットのスタイル情報</param>
        private void SetLayoutInfo(CardSlotStyle style)
        {
            // Only these three styles set values; any other style leaves every layout field at its
            // default.
            switch (style)
            {
                case CardSlotStyle.CARD_BOX_SALE_SLOT:    // カードボックス売却入力情報
                case CardSlotStyle.DECK_EDIT_SLOT:         // デッキ編集カード
                    {
                        this.mThumbScale = 0.4f;

                        // スロットは固定数
                        this.mSlotCols = 8;

                        this.mColSpace = 81.3f;
                        this.mColOffset = 1f;
                        this.mRowSpace = 85f;
                        this.mRowOffset = 0;
                        break;
                    }
                // Six columns 106 apart, starting at x 40, with thumbnails at half scale.
                case CardSlotStyle.FAVORITE_SLOT:       //お気に入りカード
                    {
                        this.mThumbScale = 0.5f;
                        this.mSlotCols = 6;

                        this.mColSpace = 106f;
                        this.mColOffset = 40;
                        this.mRowSpace = 0f;
                        this.mRowOffset = 15;
                        break;
                    }

            }
        }

        #endregion
    }
}
