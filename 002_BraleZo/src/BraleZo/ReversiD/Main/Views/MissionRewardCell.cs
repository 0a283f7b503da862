/*
 * Fixed-size list cell for one mission reward, showing a thumbnail, a type icon, a name with its
 * amount and the number of wins needed. Update must run before the texts and icon are meaningful,
 * and it can be called again because the icon is replaced each time. CompleteReward marks a reward
 * as finished at once. StartFocusInAnimation and StartCompleteRewardAnimation play the change as
 * tweens with sounds, and each returns a tween the caller can chain on. The focus frame heights
 * are exposed so the list can size a focused cell.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.tweener;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using BraleZo.ReversiD.Audio;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
	public class MissionRewardCell : AbstractCell
	{
		/// <summary>
		/// The size is fixed here rather than measured from an instance.
		/// </summary>
		public static readonly Rect CELL_RECT = new Rect(0, 0, 966, 204);
		
		private Action<MissionRewardCell> mCardSelectCallback;
		private MissionRewardCellFocusFrame mFocusFrame_mc;
		private MovieClip mCompleted_mc;
		
		private RewardThumbnail mThumb_mc;		
		private MovieClip mBase_mc;
		private MovieClip mIcon_mc;
		private UnityTTFBitmapTextField mName_txt; 
		private UnityTTFBitmapTextField mWon_txt; 
		
		public MissionRewardCell(Action<MissionRewardCell> cardSelectCallback) : base()
		{
			mCardSelectCallback = cardSelectCallback;
			AddChildren();
			Layout();
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		public ImmutableRewardModel Reward { get; set; }
		
		public void Update(ImmutableRewardModel reward)
		{
			// The reward is stored first because AddIcon, UpdateName and UpdateWon all read
			// Reward.
			Reward = reward;
			mThumb_mc.Update(Reward, false);
			AddIcon();
			UpdateName();
			UpdateWon();
		}
		
		public void CompleteReward()
		{
			// アルファじゃなくても十分でしょう
			ColorTo(mBase_mc, Thumbnail.DARKNESS_COLOR);
			// Darkens the base and shows the completed mark with no tween.
			mCompleted_mc.visible = true;
		}
		
		public TweenerObj StartFocusInAnimation(float time, int totalWin, int restWin, bool allComplted)
		{
			AudioManager.Instance.PlaySE(SE_MAIN.COLOSSEUM_BORDER);
			mFocusFrame_mc.FocusIn(time, totalWin, restWin, allComplted);
			
			// MoveTo takes its duration before its delay, so this is a zero-length move delayed by
			// time that acts as a timer. When it starts, the base is lifted 10 units (0 if
			// allComplted) and bounces back to its saved y over 0.3 seconds.
			return MoveTo(this, this.x, this.y, 0, time, false, "easeOutExpo").OnStart(() => {
				var tmpy = mBase_mc.y;
				mBase_mc.y -= allComplted ? 0 : 10;
				
				MoveTo(mBase_mc, mBase_mc.x, tmpy, 0.3f, 0, true, "easeOutBounce").OnStart(() => {
				});
			});
		}
		
		/// <summary>
		/// Timeline from delay d: the base darkens over 0.1 s at d. The completed mark, scaled up
		/// to 2, fades in at d+0.1 with a sound, then bounces back to scale 1 from d+0.2. The
		/// returned zero-distance move runs 0.6 s from d+0.2, so it ends at d+0.8, after the
		/// bounce.
		/// </summary>
		public TweenerObj StartCompleteRewardAnimation(float delay = 0)
		{
			ColorTo(mBase_mc, Thumbnail.DARKNESS_COLOR, 0.1f, delay);
			Scale(mCompleted_mc, 2); 
			delay += 0.1f;
			FadeIn(mCompleted_mc, 0.1f, delay).OnStart(() => {
				AudioManager.Instance.PlaySE(SE_MAIN.COLOSSEUM_ALREADYGOTTEN);
			});
			
			delay += 0.1f;
			ScaleTo(mCompleted_mc, 1f, 0.3f, delay, false, "easeOutBounce");
			return MoveTo(mCompleted_mc, mCompleted_mc.x, mCompleted_mc.y, 0.6f, delay, false, "easeOutExpo");
		}

		/// <summary>
		/// The total is the sum of the focus frame's top and bottom heights.
		/// </summary>
		public float FocusTotalHeight { get { return FocusTopHeight + FocusBottomHeight; } }
		public float FocusTopHeight { get { return mFocusFrame_mc.TopHeight; } }
		public float FocusBottomHeight { get { return mFocusFrame_mc.BottomHeight; } }
		
		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MISSION, "RewardCell"));
			mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
			AddThumb();
			AddName();
			AddWon();
			mFocusFrame_mc = new MissionRewardCellFocusFrame(
				AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "focusFrameTop_mc"),
				AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "focusFrameBottom_mc"));
			
			mCompleted_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "completed_mc");
			mCompleted_mc.visible = false;
		}
		
		private void AddThumb()
		{
			mThumb_mc = new RewardThumbnail(() => {
					mCardSelectCallback(this);
			});
			
			mBase_mc.addChild(mThumb_mc);
			mThumb_mc.x = 750f;
			mThumb_mc.y = 15;
		}

		private void AddIcon()
		{
			// The previous icon is removed before a new one is created, so repeated Update calls
			// leave only one icon.
			if (mIcon_mc != null) {
				mBase_mc.removeChild(mIcon_mc);
				mIcon_mc = null;
			}
			
			mIcon_mc = IconFactory.Create(Reward);
			mBase_mc.addChild(mIcon_mc);
			mIcon_mc.x = 38;
			mIcon_mc.y = 133;
			// Forces the icon to 44 by 44 whatever size the factory returns.
			mIcon_mc.width = mIcon_mc.height = 44f;
		}
		
		private void AddName()
		{
			var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 36, TextFieldAlign.LEFT, false, 1.2f);
			mName_txt = ReversidText.CreateField(format);
			mBase_mc.addChild(mName_txt);
			mName_txt.width = this.width;
			mName_txt.x = 93;
			mName_txt.y = 137;
		}
		
		private void AddWon()
		{
			var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_YELLOW_LIGHT, 68, TextFieldAlign.LEFT, false, 1.2f);
			format.italic = true;
			mWon_txt = ReversidText.CreateField(format);
			mBase_mc.addChild(mWon_txt);
			mWon_txt.width = this.width;
			mWon_txt.x = 50;
			mWon_txt.y = 30;
		}
		
		private void UpdateName()
		{
			string txt = string.Empty;
			
			// For example, a CARD reward of amount 3 shows the card name, then " × 3". GOLD uses
			// the "#,0" format, so 12000 is shown with thousands grouping before the suffix. An
			// unknown type logs an error and clears the text.
			switch(Reward.Type) {
			case RewardType.CARD:
				txt = string.Format("{0} × {1}", Reward.Card.Name_JP, Reward.Amount);
				break;
			case RewardType.EVOITEM:
				txt = string.Format("{0} × {1}", Reward.Item.Name, Reward.Amount);
				break;
			case RewardType.VC:
				txt = "星のかけら×"+Reward.VC;
				break;
			case RewardType.GOLD:
				txt = string.Format("{0:#,0}ゴールド", Reward.Gold);
				break;
			default:
				Debug.LogError("Reward type is invalid."+Reward.Type);
				break;
			}
			
			mName_txt.text = txt;
		}
		
		private void UpdateWon()
		{
			// Shows the required win count followed by a suffix.
			mWon_txt.text = Reward.NeedWinCount + "勝";
		}
	}
}
