/*
 * Builds a table cell for one battle helper card: a parameter body, a select button and a
 * user-status footer, over the base tribe cell. The constructor loads the
 * "CardTribeCellWithUserstatus" asset and adds the body, button and footer in that order. Update
 * colors and fills the body from the helper's card and passes the whole helper model to the
 * footer. When the model or its card is null, Update returns without touching anything, so the
 * cell keeps its previous content.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    /// <summary>
    /// ヘルパー・カードに対するセル
    /// </summary>
	public class HelperCell : AbstractCardTribeCell
	{
        /// <summary>
        /// Footer built over the asset's "userstatus_mc" child and destroyed in Destroy.
        /// </summary>
        private CardTribeCellFooter mFooter_mc;

        /// <summary>
        /// 種族カードセルを生成し、初期化を行う
        /// </summary>
        public HelperCell(Action<ITableCell, bool> helperCardCallback, Action<ITableCell> selectCallback)
            : base(helperCardCallback, selectCallback)
        {
            AddChildren();
        }

        /// <summary>
        /// 種族カードセルを生成し、初期化を行う
        /// </summary>
        public HelperCell() : this(null, null)
		{	
			//nop
		}

        /// <summary>
        /// 破棄
        /// </summary>
        public override void Destroy()
        {
            mFooter_mc.Destroy();
            base.Destroy();
        }

        /// <summary>
        /// バトルのヘルパー情報の更新
        /// </summary>
        /// <param name="helper">バトルのヘルパー情報</param>
        public void Update(ImmutableBattleHelperModel helper)
        {
            var card = helper == null ? null : helper.HelperCard;
            // A null helper or a null card leaves the cell exactly as it was.
            if (card == null){ return; }

            // The body color follows the card's tribe; the second argument is true when the helper
            // is not a friend.
            SetBodyColor(card.Tribe, !helper.IsFriend);
            SetBodyParamaters(card);
            mFooter_mc.Update(helper);
        }

        /// <summary>
        /// 子要素の追加
        /// </summary>
        private void AddChildren()
        {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_TRIBE_CELL, "CardTribeCellWithUserstatus");
            asset.stopAll();
            AddAsset(asset);

            AddBody();
            AddButton(ButtonType.SELECT);
            AddFooter();
        }

        /// <summary>
        /// フッターの追加
        /// </summary>
        private void AddFooter()
        {
            // The footer wraps a child of mAsset_mc, so AddAsset in AddChildren must come before
            // this call.
            mFooter_mc = new CardTribeCellFooter(mAsset_mc.AsMovieClip("userstatus_mc"));
            mAsset_mc.addChild(mFooter_mc);
        }
	}
}
