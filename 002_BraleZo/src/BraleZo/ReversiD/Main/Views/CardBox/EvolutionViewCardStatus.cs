/*
 * Fills a supplied asset with one card's status for the evolution view: name, reference number,
 * HP, ATK, primary and secondary skills, a thumbnail and a base frame chosen by tribe. All
 * children are built once in the constructor from the card passed in, and no method later swaps in
 * another card. Touching the thumbnail forwards whether the touch was long to the optional
 * callback.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;
using System;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class EvolutionViewCardStatus : AppDisplayObjectContainer
	{
		private Action<bool> mCardSelecteCallback;
		private ImmutableCardModel mCard;

		private CardThumbnail mThumb_mc;
		private CharacterNameText mCharacterName_txt;
		
		public EvolutionViewCardStatus(MovieClip asset, ImmutableCardModel evolutionCard, Action<bool> cardSelecteCallback)
		: base(asset)
		{
			mCard = evolutionCard;
			mCardSelecteCallback = cardSelecteCallback;
			AddChildren();
		}
		
		/// <summary>
		/// Only the thumbnail and the name text are destroyed here. The number and skill labels are
		/// left as plain children of the asset for the base class to handle.
		/// </summary>
		public override void Destroy()
		{
			mThumb_mc.Destroy();
			mCharacterName_txt.Destroy();
			base.Destroy();
		}

		/// <summary>
		/// Only the thumbnail is reloaded. The text labels keep the values they were given at
		/// construction.
		/// </summary>
		public void ReloadBeforeCard()
		{
			mThumb_mc.Reload();
		}
		
		private void AddChildren()
		{
			AddCharacterName();
			AddRefNo();
			// HP and ATK share one right-aligned, vertically centred style and differ only in
			// their x position.
			AddNumberLabel(mCard.HP, 570f, 150f);
			AddNumberLabel(mCard.ATK, 920f, 150f);
			AddSkills();
			AddCardThumbnail();
			UpdateBase();
		}
		
		/// <summary>
		/// Picks the base frame from the tribe. Any tribe other than GOD, DEMON or DRAGON logs an
		/// error and leaves the frame unchanged.
		/// </summary>
		private void UpdateBase()
		{
			var mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "base");
			switch(mCard.Tribe) {
			case Tribe.GOD:
				mc.gotoAndStop("god");				
				break;
			case Tribe.DEMON:
				mc.gotoAndStop("evil");
				break;
			case Tribe.DRAGON:
				mc.gotoAndStop("dragon");
				break;
			default:
				Debug.LogError("Invalid tribe");
				break;			
			}
		}
		
		private void AddCharacterName()
		{
			// The text object is created only on the first call, so a later call just replaces the
			// text.
			if (mCharacterName_txt == null) {
				mCharacterName_txt = new CharacterNameText(this.width);
				mAsset_mc.addChild(mCharacterName_txt);
				mCharacterName_txt.x = 120f;
				mCharacterName_txt.y = 32f;
			}
			
			mCharacterName_txt.Text = mCard.Name_JP;
		}
		
		private void AddRefNo()
		{
			BitmapText refNoCasting_txt = null;

			// refNoCasting_txt
			refNoCasting_txt = new BitmapText(BitmapTextType.BROWN_1, TextAlignment.Right, TextBaseline.TOP);
			refNoCasting_txt.FontSize( 38, 100 );
			// For example, a ReferenceNo of 12 is shown as "No.12".
			refNoCasting_txt.Text = "No."+mCard.ReferenceNo;
			refNoCasting_txt.x = 920f;
			refNoCasting_txt.y = 55f;
			mAsset_mc.addChild(refNoCasting_txt);	
		}

		private void AddNumberLabel(int val, float toX, float toY)
		{
			BitmapText number_txt = null;
			
			number_txt = new BitmapText(BitmapTextType.BROWN_1, TextAlignment.Right, TextBaseline.MIDDLE);
			number_txt.FontSize( 44, 100 );
			number_txt.Text = val.ToString();
			number_txt.x = toX;
			number_txt.y = toY;
			mAsset_mc.addChild(number_txt);
		}
		
		private void AddSkills()
		{
			// Skill 
			var skillView_mc = new SkillTitleView(34, true, true, 605);
			skillView_mc.Update(mCard.Skill_Primary, 37, 45);
			skillView_mc.x = 315f;
			skillView_mc.y = 200f;
			mAsset_mc.addChild(skillView_mc);
			
			// コンボスキル
			var comboView_mc = new SkillTitleView(34, true, true, 605);
			comboView_mc.Update(mCard.Skill_Secondary, 37, 45);
			comboView_mc.x = 315f;
			comboView_mc.y = 256f;
			mAsset_mc.addChild(comboView_mc);
		}
		
		private void AddCardThumbnail()
		{
			mThumb_mc = CardThumbnail.Create((sender) => {
					// The callback is checked because the constructor stores whatever it is given,
					// including null.
					if (mCardSelecteCallback != null) {
						mCardSelecteCallback(sender.IsLongTouch);
					}			
			}, true, false);
			
			mThumb_mc.Update(mCard, CardSort.GETTIME);
			mAsset_mc.addChild(mThumb_mc);
			mThumb_mc.x = 48f;
			mThumb_mc.y = 112f;
		}
	}
}
