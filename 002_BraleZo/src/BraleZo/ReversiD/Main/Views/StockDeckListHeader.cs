/*
 * A header bar for the stored-deck list that shows a count label, a current/maximum number and a
 * sort button. The constructor builds the asset, labels and button. Layout then scales the whole
 * header by the layout scale and docks it just under the nav bar. SetNumber and SetStockDeckSort
 * update the count and the sort title. Both do nothing once Destroy has cleared their controls.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.text;

namespace BraleZo.ReversiD.Main.Views
{
    public class StockDeckListHeader : AppDisplayObjectContainer
    {
        public static readonly float PSD_HEIGHT = 78.0f;
        public static readonly float PSD_WIDTH = 1024.0f;

        static readonly string NUMBER_TITLE = "保存デッキ数:";
        static readonly int MAX_NUMBER = 100;

        DropshadowTextView mNumberTitleText;
        BitmapFontDisplay mNumberText;
        CardBoxHeaderIconButton mSort_btn;
        System.Action mSortCallback;

        public StockDeckListHeader(System.Action sortCallback)
        {
            mSortCallback = sortCallback;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            mSortCallback = null;

            DestroyLabels();
            DestroySortButton();

            base.Destroy();
        }

        public void SetNumber(int number)
        {
            if (null != mNumberText)
            {
                // Shown as current over a fixed maximum of 100: 37 gives "37/100". Numbers above
                // 100 are shown unchanged.
                mNumberText.String = number + "/" + MAX_NUMBER;
            }
        }

        public void SetStockDeckSort(StockDeckSort stockDeckSort)
        {
            if (null != mSort_btn)
            {
                mSort_btn.Text = DeckHelper.GetStockDeckSortTitle(stockDeckSort);
                // Right-aligns the button with a 20-unit margin after its text changes width: a
                // 180-wide button gets x = 1024 - 180 - 20 = 824.
                mSort_btn.x = PSD_WIDTH - mSort_btn.ButtonWidth - 20; 
            }
        }

        /// <summary>
        /// Header height in scaled units, using the scaleX factor that Layout applies.
        /// </summary>
        public float HeightExludeShadow { get { return PSD_HEIGHT * scaleX; } }

        protected override void Layout()
        {
            base.Layout();
            Scale(this, LayoutUtils.SCALE_X);

            // Sits one unit higher than the nav bar height, so the header overlaps the bar's
            // bottom edge.
            y = LayoutUtils.NAV_BAR_H - 1;
        }

        void AddChildren()
        {
            var asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, "StockDeckHeader");
            AddAsset(asset_mc);

            AddLabels();
            AddSortButton();
        }

        void AddLabels()
        {
            var titleFormat = new TextFormat();
            titleFormat.size = 34;
            titleFormat.color = ReversidText.COLOR_BROWN_LIGHT;
            titleFormat.font = ReversidText.FONT_MINCYO;

            int numberTextX = 240;

            // numberTextX also sets the title box's width, so with the title at x 20 and 240 wide,
            // the number starts at 260, where the box ends.
            mNumberTitleText = new DropshadowTextView(titleFormat, numberTextX, titleFormat.size * 3, 0, 4);
            mAsset_mc.addChild(mNumberTitleText);
            mNumberTitleText.x = 20;
            mNumberTitleText.y = 20;
            mNumberTitleText.Text = NUMBER_TITLE;

            mNumberText = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.BEIGE100, Align.LEFT, 1);
            mAsset_mc.addChild(mNumberText);
            mNumberText.x = numberTextX + 20;
            mNumberText.y = 20;
            mNumberText.Size = 36;
        }

        void DestroyLabels()
        {
            if (null != mNumberTitleText)
            {
                mNumberTitleText.Destroy();
                mNumberTitleText = null;
            }
            if (null != mNumberText)
            {
                mNumberText.Destroy();
                mNumberText = null;
            }
        }

        void AddSortButton()
        {
            MovieClip sort_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "sort_btn");

            mSort_btn = new CardBoxHeaderIconButton(sort_mc, sender =>
            {
                // Taps are ignored once Destroy has cleared the callback.
                if (null != mSortCallback) mSortCallback();
            });
            mAsset_mc.addChild(mSort_btn);
        }

        void DestroySortButton()
        {
            if (null != mSort_btn)
            {
                mSort_btn.Destroy();
                // The button is destroyed, removed from the asset, then nulled, so later
                // SetStockDeckSort calls do nothing.
                mAsset_mc.removeChild(mSort_btn);
                mSort_btn = null;
            }
        }
    }
}
