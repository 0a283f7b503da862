/*
 * Builds a reward plate from the "RewardPlate" clip, with a thumbnail, an icon, a name field and a
 * description field on it. The constructor creates the thumbnail and both text fields once. Each
 * Update stores the reward, refreshes the thumbnail, swaps in a new icon and sets both texts.
 * Destroy destroys the thumbnail and detaches the icon before the base teardown.
 */
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using pumpkin.swf;

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// 報酬プレートビュー
	/// </summary>
	public class RewardPlateView : AppDisplayObjectContainer
	{
		private ImmutableRewardModel mReward;
		private RewardThumbnail mThumb_mc;
		private MovieClip mIcon_mc;
		private UnityTTFBitmapTextField mName_txt;
		private UnityTTFBitmapTextField mDesc_txt;

		/// <summary>
		/// constructor
		/// </summary>
		public RewardPlateView()
		{
			AddChildren();
		}
		
		/// <summary>
		/// 破棄
		/// </summary>
		public override void Destroy ()
		{
			RemoveThumbnail();
			RemoveIcon();
			base.Destroy();
		}
		
		/// <summary>
		/// 更新
		/// </summary>
		/// <param name='reward'>
		/// Reward.
		/// </param>
		public void Update(ImmutableRewardModel reward)
		{
			// The reward is stored first because UpdateIcon and UpdateName read mReward rather
			// than the argument.
			mReward = reward;
			mThumb_mc.Update(mReward);
			UpdateIcon();
			UpdateName();
			// The reward must not be null, since its Text is read directly here.
			mDesc_txt.text = reward.Text;
		}
		
		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "RewardPlate"));
			// The thumbnail is built once and reused, and each later Update only refreshes its
			// content.
			AddThumnail();
			AddName();
			AddDesc();
		}
		
		private void AddThumnail()
		{
			mThumb_mc = new RewardThumbnail(false, true, true, null);
			mAsset_mc.addChild(mThumb_mc);
			mThumb_mc.x = 60.0f;
			mThumb_mc.y = 35.0f;
		}
		
		private void RemoveThumbnail()
		{
			if(mThumb_mc != null){
				mThumb_mc.Destroy();
				mThumb_mc = null;
			}
		}
		
		private void UpdateIcon()
		{
			// Removing the previous icon first means repeated Update calls keep a single icon on
			// the plate.
			RemoveIcon();
			mIcon_mc = IconFactory.Reward(mReward);
			mAsset_mc.addChild(mIcon_mc);
			mIcon_mc.x = 270.0f;
			mIcon_mc.y = 37.0f;
			// Whatever size the factory returns, the icon is forced to a 55 × 55 square.
			mIcon_mc.height = mIcon_mc.width = 55.0f;
		}
		
		private void RemoveIcon()
		{
			if(mIcon_mc != null){
				mAsset_mc.removeChild(mIcon_mc);
				mIcon_mc = null;
			}
		}
		
		private void AddName() {
			var tf = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ColorUtils.HexToColor(0xEEE1BA),
					42, TextFieldAlign.LEFT, false, 1.2f);
			mName_txt = ReversidText.CreateField(tf);
			mAsset_mc.addChild(mName_txt);
			// A 1000 px width starting at x 333 gives the name a wide field.
			mName_txt.width = 1000.0f;
			mName_txt.x = 333.0f;
			mName_txt.y = (38.0f + 5.0f);
		}
		
		private void AddDesc() {
			var tf = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ColorUtils.HexToColor(0xB2AA92),
					32, TextFieldAlign.LEFT, true, 1.2f);
			mDesc_txt = ReversidText.CreateField(tf);
			mAsset_mc.addChild(mDesc_txt);
			mDesc_txt.x = 282.0f;
			mDesc_txt.y = 138.0f;
			// The description field is narrower, at 610 px; its format is created with true where
			// the name's uses false.
			mDesc_txt.width = 610.0f;
		}
		
		private void UpdateName()
		{
			mName_txt.text = mReward.DetailName;
		}
	}
}
