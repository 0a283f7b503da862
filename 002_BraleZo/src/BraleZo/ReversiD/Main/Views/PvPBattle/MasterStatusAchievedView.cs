/*
 * Shows the large status icon with its achieved text, both set to the frame named by the
 * constructor argument and placed at the stage centre with the text just below the icon.
 * StartAnimation plays a sound, pops both clips up from zero scale one after the other and reports
 * completion when the text finishes.
 */
using pumpkin.display;
using System;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Views.PvPBattle {
	
    public class MasterStatusAchievedView : AppDisplayObjectContainer {

        private MovieClip mStatusIconLarge_mc;
        private MovieClip mStatusAchievedText_mc;

        public MasterStatusAchievedView(string mcLabelName) {         
            AddChildren(mcLabelName);        
            Layout();
        }
        
		public void StartAnimation(Action completeCallback)
		{
			AudioManager.PlayAudioEvent("sfx_sys054_s");
						
			float scale;
			// The scale set by Layout is captured as the target before the clip is collapsed to
			// zero.
			scale = mStatusIconLarge_mc.scaleX;
			Scale(mStatusIconLarge_mc, 0);
			ScaleTo(mStatusIconLarge_mc, scale, 0.4f, 0.1f, false, "easeInExpo");
			
			scale = mStatusAchievedText_mc.scaleX;
			Scale(mStatusAchievedText_mc, 0);
			// The text starts 0.7 after the call, after the icon's pop-up has ended, and the
			// callback is invoked without a null check, so callers pass an action.
			ScaleTo(mStatusAchievedText_mc, scale, 0.4f, 0.7f, false, "easeInExpo").OnComplete(() =>
			{
				completeCallback();
			});
		}
		
        protected override void Layout() {
            base.Layout();            
            Scale(mStatusIconLarge_mc, LayoutUtils.MIN_SCALE);
            Scale(mStatusAchievedText_mc, LayoutUtils.MIN_SCALE);
            
            mStatusIconLarge_mc.x = LayoutUtils.STAGE_W * 0.5f;
            mStatusIconLarge_mc.y = LayoutUtils.STAGE_H * 0.5f;            
            mStatusAchievedText_mc.x = LayoutUtils.STAGE_W * 0.5f;
            // The text's top sits one icon height below the icon's centre, measured after scaling.
            mStatusAchievedText_mc.y = mStatusIconLarge_mc.y + mStatusIconLarge_mc.height;
        }

        private void AddChildren(string mcLabelName) {
            mStatusIconLarge_mc = LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "IconStatusLarge");
            mStatusIconLarge_mc.gotoAndStop(mcLabelName);
            addChild(mStatusIconLarge_mc);
            
            mStatusAchievedText_mc = LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "TextStatusAchieved");
            mStatusAchievedText_mc.gotoAndStop(mcLabelName);
            addChild(mStatusAchievedText_mc);
        }
    }
}
