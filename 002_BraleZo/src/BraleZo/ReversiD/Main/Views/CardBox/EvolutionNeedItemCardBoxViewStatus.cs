/*
 * Builds the status strip for selecting evolution materials. It loads the "SelectNeedCardsStatus"
 * clip, binds that clip's complete and clear buttons to the caller's actions, and lays a
 * right-aligned number display over it to show a selected/maximum count. Everything is created in
 * the constructor, and UpdateCounter is the only way to change what the strip shows afterwards.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
    public class EvolutionNeedItemCardBoxViewStatus : AppDisplayObjectContainer
    {
		
		#region Member

		// Controls
		private UIButton mCompleteButton;
		private UIButton mClearButton;
		
		// Views
		private NumberDisplay mCounter_txt;

		#endregion

		#region Interfaces

		public EvolutionNeedItemCardBoxViewStatus(Action completeCallback, Action clearCallback)
        {
            // Children are added before Layout so that layout sees the loaded clip, both buttons
            // and the counter.
            AddChildren(completeCallback, clearCallback);
			Layout();
        }

		
		public override void Destroy() 
		{
			mCompleteButton.Destroy();
			mClearButton.Destroy();
			mCounter_txt.Destroy();
			
			base.Destroy();
		}
		
        /// <summary>
        /// Writes "count/max" as text, so count 3 and max 5 give "3/5". Nothing keeps count at or
        /// below max.
        /// </summary>
        public void UpdateCounter(int max, int count)
        {
            mCounter_txt.String = count + "/" + max;
        }
		
		#endregion
		
		#region Private methods
		
        private void AddChildren(Action completeCallback, Action clearCallback)
		{
		    // The asset must be added first, because both buttons are looked up inside mAsset_mc
		    // and the counter is attached to it.
		    AddAsset (LinkageSWF.CreateMovieClip (LinkageSWF.CARD_EVOLVE, "SelectNeedCardsStatus"));
			InitCompleteButton(completeCallback);
			InitClearButton(clearCallback);
            
			AddReverseCoin();
		}
		
		private void AddReverseCoin()
		{
			// The counter starts at 0 through Num, and UpdateCounter later replaces that value
			// through String.
			mCounter_txt = NumberDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.ORANGE100, Align.RIGHT, 1.1f);
			mCounter_txt.Size = 44f;
			mAsset_mc.addChild(mCounter_txt);
			mCounter_txt.x = 820f;
			mCounter_txt.y = 27f;
            mCounter_txt.Num = 0;
		}
		
		private void InitCompleteButton(Action callback)
		{
			MovieClip btnAsset = AsMovieClip(mAsset_mc, "complete_btn");
            // The sender argument is dropped, so the callback gets no information about the press.
            mCompleteButton = new UIShiftDownButton(btnAsset, sender => callback(), null);
		}
		
		private void InitClearButton(Action callback)
		{
			MovieClip btnAsset = AsMovieClip(mAsset_mc, "clear_btn");
            mClearButton = new UIShiftDownButton(btnAsset, sender => callback(), null);
		}
		
		#endregion
    }
}
