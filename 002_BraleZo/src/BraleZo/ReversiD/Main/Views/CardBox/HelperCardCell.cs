/*
 * Builds a table cell for one tribe's card slot: a name header, a body of card parameters and a
 * change button, laid over the base tribe cell. The constructor loads the SWF asset, then adds the
 * body, the button and the header. Update then passes the tribe and card to the header and body.
 * When no card is given, it hides the body's parameters. Destroy releases the header and clears
 * its field before the base class tears down the rest.
 */
using System;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
    /// <summary>
    /// カードの中でも種族単位で表示されるセル
    /// </summary>
	public class HelperCardCell : AbstractCardTribeCell
    {
        /// <summary>
        /// Header view built over the asset's "name_mc" child; it is created in AddChildren and
        /// released in Destroy.
        /// </summary>
        private CardTribeCellHeader mHeader_mc;

        /// <summary>
        /// 種族カードセルを生成し、初期化を行う
        /// </summary>
        public HelperCardCell(Action<ITableCell, bool> leaderCardCallback, Action<ITableCell> selectCallback)
            : base(leaderCardCallback, selectCallback)
        {
            AddChildren();
        }

        /// <summary>
        /// 種族カードセルを生成し、初期化を行う
        /// </summary>
        public HelperCardCell() : this(null, null)
		{	
			//nop
		}

        /// <summary>
        /// 破棄
        /// </summary>
        public override void Destroy()
        {
            mHeader_mc.Destroy();
            mHeader_mc = null;
            base.Destroy();
        }

        /// <summary>
        /// 情報の更新を行う
        /// </summary>
        /// <param name="tribe">どの種族の領域かを表す引数</param>
        /// <param name="card">カードの情報《サムネイル全域, アビリティ1, アビリティ2, レアリティ, 瞬殺, レベル・駒の移動量, 体力・HP, 攻撃力, 守備力》</param>
        public void Update(Tribe tribe, ImmutableCardModel card)
        {
            mHeader_mc.Update(tribe, card);
            SetBodyColor(tribe);
            // A null card leaves the slot empty: the header and body color still follow the tribe,
            // but the parameters are hidden instead of filled.
            if (card == null)
            {
                SetBodyParametersVisibility(false);
            }
            else
            {
                SetBodyParametersVisibility(true);
                SetBodyParamaters(card);
            }
        }

        /// <summary>
        /// 子要素の追加
        /// </summary>
        private void AddChildren()
        {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_TRIBE_CELL, "CardTribeCellWithName");
            // Stops every timeline in the freshly created clip before it is handed to AddAsset.
            asset.stopAll();
            AddAsset(asset);

            AddBody();
            AddButton(ButtonType.CHANGE);
            // The header wraps a child of mAsset_mc, so AddAsset must already have run. addChildAt
            // with index 0 puts the header beneath every other child of the asset.
            mHeader_mc = new CardTribeCellHeader(mAsset_mc.AsMovieClip("name_mc"));
            mAsset_mc.addChildAt(mHeader_mc, 0);
        }
    }
}
