/*
 * Draws a row of star icons, one per rarity point, in the style given to the constructor. The
 * style fixes the gap between stars, and each Update with a new value removes the old stars and
 * lays out fresh ones from left to right.
 */
using System.Collections.Generic;

using pumpkin.display;

using UnityEngine;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Views
{
    public class RarityStarView : AppDisplayObjectContainer
    {
        private int mRarity;
		
		private RarityStarStyle mStyle;
		private List<MovieClip>mStars;
		private int mMargin;
		
		public RarityStarView(RarityStarStyle style){
			mStyle = style;
			mStars = new List<MovieClip>();
			switch(mStyle){
			// EMBOSS uses a negative margin, so each star overlaps the previous one by 6 px.
			case RarityStarStyle.PLAIN: mMargin = 3;break;
			case RarityStarStyle.EMBOSS: mMargin = -6;break;
			default:
				Debug.LogError("This style is bad.");
				break;
			}
		}
		
		/// <summary>
		/// 更新
		/// </summary>
		/// <param name='newRarity'>
		/// New rarity.
		/// </param>
		public void Update(int newRarity)
		{
			// mRarity starts at 0, so a first Update(0) draws nothing and returns here.
			if (mRarity == newRarity)
			{
				return;
			}
			
			mRarity = newRarity;
			
			foreach(MovieClip star in mStars){
				removeChild(star);
			}
			mStars = new List<MovieClip>();
			for(int i=0; i<mRarity; i++){
				MovieClip star = IconFactory.Star(mStyle);
				addChild(star);
				// With a 20 px star and margin 3, the stars sit at x 0, 23, 46 and so on.
				star.x = i * (star.width + mMargin);
				mStars.Add(star);
			}
		}
		

    }
}
