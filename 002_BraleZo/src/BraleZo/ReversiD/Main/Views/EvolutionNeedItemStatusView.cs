/*
 * Status bar for choosing the cards an evolution needs. It wraps the SelectNeedCardsStatus clip
 * and wires its complete and clear buttons to the given callbacks. A count is shown as "count/max"
 * in orange bitmap digits.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views
{
	public class EvolutionNeedItemStatusView : AppDisplayObjectContainer
    {
        private UIButton mCompleteButton;
        private UIButton mClearButton;
        private BitmapFontDisplay mCount_mc;
		public EvolutionNeedItemStatusView(System.Action completeCallback, System.Action clearCallback)
        {
            AddChildren(completeCallback, clearCallback);
            Layout();
        }

        public override void Destroy()
        {
            mCompleteButton.Destroy();
            mClearButton.Destroy();
            mCount_mc.Destroy();
            base.Destroy();
        }

        /// <summary>
        /// Replaces the 0 shown at creation; for example max 3 and count 1 displays "1/3".
        /// </summary>
        public void Update(int max, int count)
        {
            mCount_mc.String = count + "/" + max;
        }

        private void AddChildren(System.Action completeCallback, System.Action clearCallback)
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_EVOLVE, "SelectNeedCardsStatus"));
            InitCompleteButton(completeCallback);
            InitClearButton(clearCallback);
            AddCount();
        }

        private void AddCount()
        {
            // Right alignment makes longer strings grow leftward from x 820.
            mCount_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.ORANGE100, Align.RIGHT, 1.0f);
            mCount_mc.Size = 44f;
            mAsset_mc.addChild(mCount_mc);
            mCount_mc.x = 820;
            mCount_mc.y = 27;
            mCount_mc.Num = 0;
        }

        private void InitCompleteButton(System.Action callback)
        {
            MovieClip btn_mc = AsMovieClip(mAsset_mc, "complete_btn");
            // Both buttons call their callback on every tap, with no null check, so a null
            // callback throws only when tapped.
            mCompleteButton = new UIShiftDownButton(btn_mc, (UIButton sender)=>{
                callback.Invoke();
            });
        }

        private void InitClearButton(System.Action callback)
        {
            MovieClip btn_mc = AsMovieClip(mAsset_mc, "clear_btn");
            mClearButton = new UIShiftDownButton(btn_mc, (UIButton sender)=>{
                callback.Invoke();
            });
        }
	}
}
