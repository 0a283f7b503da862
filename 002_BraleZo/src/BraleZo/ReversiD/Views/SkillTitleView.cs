/*
 * Shows a skill's name with its icon, and a level on the right that can carry a "/max"
 * denominator. The constructor sets defaults and then overrides the font size, width and level
 * sizes per style. Update stores the skill and, for HELPER, decides whether the denominator is
 * shown. UpdateName rebuilds the name display through a factory and passes a callback that builds
 * the level part, placing it against the name's height. Destroy clears the skill and removes every
 * child part.
 */
using UnityEngine;

using pumpkin.display;
using pumpkin.geom;
using pumpkin.text;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Views
{
	public class SkillTitleView : AppDisplayObjectContainer
	{
		public enum Style
		{
			CARD_DETAIL,
			EVOLUTION,
			HELPER,
		}
		
		private Style mStyle;
		
		private ISkillDef mSkill;
		
		private int mFontSize;
		private bool mEnabledLevel;
		private bool mEnabledMaxLevel;
		private float mMaxWidth;
		private int mNameIconSize;
		private float mIconSkillNameMargin;
		private int mSkillLevelSize;
		private float mSkillMaxLevelSize;
		
		private SkillNameDisplay mName_mc;
		private DisplayObjectContainer mLevel_mc;
		private DisplayObjectContainer mLevelMax_mc;
		
		public SkillTitleView(Style style)
		{
			mStyle = style;

			mFontSize = 30;
			mEnabledLevel = true;
			mEnabledMaxLevel = true;
			mMaxWidth = 425.0f;
			mNameIconSize = 36;
			mIconSkillNameMargin = 15.0f;
			mSkillLevelSize = 45;
			mSkillMaxLevelSize = 32.5f;
			
			// Styles not listed keep the defaults set above.
			switch(style)
			{
			case Style.CARD_DETAIL:
				mFontSize = 42;
				mMaxWidth = 645.0f;
				mSkillLevelSize = 42;
				break;
			case Style.EVOLUTION:
				mFontSize = 39;
				mMaxWidth = 613.0f;
				mSkillLevelSize = 40;
				break;
			case Style.HELPER:
				mFontSize = 35;
				mMaxWidth = 505.0f;
				mSkillLevelSize = 35;
				mSkillMaxLevelSize = 27.0f;
				mIconSkillNameMargin = 3.0f;
				break;
			}
		}
		
		public override void Destroy ()
		{
			mSkill = null;
			RemoveSkillName();
			RemoveSkillLevel();
			RemoveLevelMax();
			base.Destroy();
		}
		
		public void Update(ISkillDef skill, bool isMaxDisplayMode=false)
		{
			mSkill = skill;
			
			switch(mStyle)
			{
			case Style.HELPER:
				// For HELPER the "/max" part is hidden once the skill is at max level. A null
				// skill is left to the null check in UpdateName.
				mEnabledMaxLevel = mSkill != null && !mSkill.IsMaxLevel;
				break;
			}
			
			UpdateName(isMaxDisplayMode);
		}
		
		private void UpdateName (bool isMaxDisplayMode)
		{
			// Both the name and the level are cleared first, so a null skill leaves the view
			// empty.
			RemoveSkillName();
			RemoveSkillLevel();

			if (mSkill == null) return;

			mName_mc = SkillDisplayFactory.CreateSkillNameAndIcon(mSkill.Id,
				(float)mFontSize,
				mNameIconSize,
				mIconSkillNameMargin,
				(SkillNameDisplay target) =>
				{
					// The level is built from this callback only while mName_mc is set, so it
					// lines up with a name display that exists.
					if (mName_mc != null)
					{
						UpdateLevel(isMaxDisplayMode);
					}
				} );
			mName_mc.y = 18.0f;

			addChild(mName_mc);
		}

		private void UpdateLevel(bool isMaxDisplayMode)
		{
			RemoveSkillLevel();

			if (mSkill == null) return;
			
			if(mEnabledLevel) {
				// In max display mode, the numerator shows MaxLevel instead of the current Level.
				mLevel_mc = SkillDisplayFactory.CreateSkillLv(mSkill.Id, isMaxDisplayMode ? mSkill.MaxLevel : mSkill.Level, mSkill.MaxLevel,
					mSkillLevelSize, isMaxDisplayMode);
				addChild(mLevel_mc);
				
				if(mEnabledMaxLevel)
				{
					mLevelMax_mc = SkillDisplayFactory.CreateSkillLvDenominator(mSkill.Id, mSkill.MaxLevel, mSkillMaxLevelSize);
					// The denominator sits one level-size beyond the level's width.
					mLevelMax_mc.x = mLevel_mc.width + mSkillLevelSize;
					// It is centred vertically against the level's size: with the defaults, (45 −
					// 32.5) × 0.5 = 6.25; for HELPER, (35 − 27) × 0.5 = 4.
					mLevelMax_mc.y = (mSkillLevelSize - mSkillMaxLevelSize) * 0.5f;
					// Because it is a child of mLevel_mc, removing the level also takes the
					// denominator off screen.
					mLevel_mc.addChild(mLevelMax_mc);
				}
				
				// The level is right-aligned to mMaxWidth, including the denominator's width
				// already added to it.
				mLevel_mc.x = mMaxWidth - mLevel_mc.width;
				
				if(mName_mc.height != 0)
				{
					// It sits slightly below centre against the name (factor 0.54). This step is
					// skipped while the name has no height yet, so y then stays 0.
					mLevel_mc.y = (mName_mc.height - mLevel_mc.height) * 0.54f;
				}
			}
		}
		
		private void RemoveSkillName()
		{
			if(mName_mc != null)
			{
				mName_mc.Destroy();
				removeChild(mName_mc);
				mName_mc = null;
			}
		}
		
		private void RemoveSkillLevel()
		{
			if(mLevel_mc != null)
			{
				removeChild(mLevel_mc);
				mLevel_mc = null;
			}
		}
		
		private void RemoveLevelMax()
		{
			if(mLevelMax_mc != null)
			{
				removeChild(mLevelMax_mc);
				mLevelMax_mc = null;
			}
		}
	}
}
