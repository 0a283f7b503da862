/*
 * Shows one match reward as a label: a half-size reward thumbnail plus the reward's detail name,
 * both placed inside the asset clip that the base label builds. The constructor adds the children
 * only when a reward is given, so a null reward leaves an empty label. Destroy tears down the
 * thumbnail before handing off to the base class.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	/// <summary>
	/// 報酬ラベル
	/// </summary>
	public class BWMatchRewardLabel : BWMatchLabel
	{
		/// <summary>
		/// 報酬
		/// </summary>
		private ImmutableRewardModel mReward;

        private RewardThumbnail mThumb_mc;

		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="reward">報酬</param>
		/// <param name="team">チーム</param>
		public BWMatchRewardLabel(ImmutableRewardModel reward, BWMatchTeam team)
			: base(team)
		{
			// The reward is kept in a field because AddThumbnail and AddName read it after the
			// constructor returns.
			mReward = reward;
			if (mReward == null)
			{
				// With no reward nothing is built and mThumb_mc stays null, so the null check in
				// RemoveThumbnail keeps Destroy working on an empty label.
				return;
			}

			AddChildren();
		}

		/// <summary>
		/// ビューの破棄
		/// </summary>
		public override void Destroy()
		{
            // The thumbnail is removed before base.Destroy, while mAsset_mc (its parent) is still
            // available.
            RemoveThumbnail();
			base.Destroy();
		}

        /// <summary>
        /// 子要素の追加
        /// </summary>
		private void AddChildren()
		{
			// AddAsset must run first because the thumbnail and the name are both added to
			// mAsset_mc.
			AddAsset();
            AddThumbnail();
            AddName();
		}

        private void AddThumbnail()
        {
            mThumb_mc = new RewardThumbnail(false, false, false);
            mThumb_mc.Update(mReward);
            // Shrinks the thumbnail to half size inside the label.
            Scale(mThumb_mc,0.5f);

            mAsset_mc.addChild(mThumb_mc);
        }

        private void AddName()
        {
            // mName_txt is inherited from the base label; it is filled from the reward's
            // DetailName rather than a plain name.
            mName_txt = CreateNameLabel(100, 5, 330);
            mName_txt.text = mReward.DetailName;
            mAsset_mc.addChild(mName_txt);
        }

        /// <summary>
        /// 報酬サムネの削除
        /// </summary>
        private void RemoveThumbnail()
        {
            if (mThumb_mc != null)
            {
                // Destroy comes before removeChild, and the field is then nulled so a second call
                // skips the block.
                mThumb_mc.Destroy();
                mAsset_mc.removeChild(mThumb_mc);
                mThumb_mc = null;
            }
        }
	}
}
