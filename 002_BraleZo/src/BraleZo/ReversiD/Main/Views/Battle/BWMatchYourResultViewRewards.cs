/*
 * Builds the rewards panel of a match result screen in one of two modes. SetToday places a
 * thumbnail for each of today's rewards, a required-win number under each one, and the current win
 * count. SetTotal places the required-win numbers and the win count, then marks badge slots that
 * already exist inside the container given to the constructor. The win count, number and thumbnail
 * builders first destroy what they created before, so calling a Set method again replaces those
 * parts instead of stacking them, and Destroy runs the same removals.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.Battle
{
    public class BWMatchYourResultViewRewards : AppDisplayObjectContainer
    {
        /// <summary>
        /// Dark grey tint for rewards the player has already reached; rewards not yet reached are
        /// tinted plain white instead.
        /// </summary>
        private static readonly Color REWARD_DARKNESS_COLOR = ColorUtils.HexToColor(0x333333);

        private BitmapFontDisplay mWinCount_mc;
        /// <summary>
        /// Container passed in from outside; it is read only by AddTotalRewardBadges to find the
        /// existing "total_rewards" slots, and this class never adds it as a child.
        /// </summary>
        private DisplayObjectContainer mContainer_mc;
        private List<BitmapFontDisplay> mNeedWinCounts = new List<BitmapFontDisplay>();
        private List<RewardThumbnail> mRewardThumbnails = new List<RewardThumbnail>();

        public BWMatchYourResultViewRewards(DisplayObjectContainer container_mc)
        {
            mContainer_mc = container_mc;
        }

        public override void Destroy()
        {
            RemoveRewardNeedWinCounts();
            RemoveRewardThumbnails();
            RemoveWinCount();
            base.Destroy();
        }


        /// <summary>
        /// The required counts come from the same list in the same order, so the n-th number lines
        /// up under the n-th thumbnail. Example: rewards needing 1, 3 and 5 wins with todayWinCount
        /// 3 give two darkened thumbnails with a BadgeGot effect and one white one. The optional
        /// callback receives the thumbnail that was tapped.
        /// </summary>
        public void SetToday(int todayWinCount, List<ImmutableRewardModel> todayRewards, System.Action<RewardThumbnail> callback = null)
        {
            AddTodayRewards(todayWinCount, todayRewards, callback);

            var needCounts = todayRewards.Select((reward) => reward.NeedWinCount).ToList();
            AddRewardNeedCounts(needCounts);

            AddWinCount(todayWinCount);
        }

        /// <summary>
        /// No thumbnails are built in this mode; the badges are the container's own slot clips,
        /// which are only tinted, shown or hidden.
        /// </summary>
        public void SetTotal(int totalWinCount, List<int> rewardNeedWinCounts, bool isResultTerm)
        {
            AddRewardNeedCounts(rewardNeedWinCounts);
            AddWinCount(totalWinCount);
            AddTotalRewardBadges(totalWinCount, rewardNeedWinCounts, isResultTerm);
        }

        #region 勝利数表示

        private void AddWinCount(int value)
        {
            RemoveWinCount();

            var rect = new Rect(50, 107, 320, 70);
            // The number is drawn at size 80 inside a fixed rect at (50, 107).
            mWinCount_mc = BitmapFontDisplayFactory.CreateSilverWinCount(this, value, 80, rect);
        }

        #endregion

        #region 勝利数必要数 表示

        private void AddRewardNeedCounts(List<int> needWinCounts)
        {
            RemoveRewardNeedWinCounts();

            var rect = new Rect(405, 167, 140, 50);

            // The lambda captures the local rect, so the 186 px shift carries over to the next
            // count: x goes 405, 591, 777. Rect is a struct, so each factory call gets its own
            // copy.
            needWinCounts.ForEach((count) =>
            {
                var mc = BitmapFontDisplayFactory.CreateSilverWinCount(this, count, 55, rect);
                rect.x += 186;
                mNeedWinCounts.Add(mc);
            });
        }

        #endregion

        #region 本日の報酬

        private void AddTodayRewards(int winCount, List<ImmutableRewardModel> rewards, System.Action<RewardThumbnail> callback)
        {
            RemoveRewardThumbnails();

            int toX = 423;
            rewards.ForEach((reward) =>
            {
                // A reward counts as earned when the win count equals or exceeds its requirement,
                // so a win count of 5 earns a reward that needs 5.
                bool isGet = (winCount >= reward.NeedWinCount);

                // The variable is declared before it is assigned so the click lambda can refer to
                // this same thumbnail; the lambda runs only on a later tap, after the assignment
                // is done.
                RewardThumbnail reward_mc = null;
                reward_mc = new RewardThumbnail(true, true, false, () =>
                {
                    if (callback != null)
                        callback(reward_mc);
                });

                reward_mc.Update(reward);
                Scale(reward_mc, 0.85f);
                addChild(reward_mc);

                reward_mc.Asset.colorTransform = (isGet) ? REWARD_DARKNESS_COLOR : Color.white;

                if (isGet)
                {
                    // The effect is a child of the thumbnail, so it moves with it and is destroyed
                    // along with it.
                    var effect_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BWMATCH, "BadgeGot");
                    reward_mc.addChild(effect_mc);
                    effect_mc.x = 85;
                    effect_mc.y = 85;
                    this.Scale(effect_mc, 1.1f);
                }

                reward_mc.x = toX;
                reward_mc.y = 30;
                // Thumbnails step 190 px to the right, starting at 423: 423, 613, 803.
                toX += 190;

                mRewardThumbnails.Add(reward_mc);
            });
        }

        #endregion

        /// <summary>
        /// Walks the fixed slots reward_1 to reward_3. Slots beyond the list length are hidden, and
        /// list entries past the third are ignored. A visible slot whose requirement is at or below
        /// the total is darkened and gets an effect clip, whose frame depends on isResultTerm.
        /// Example: needs [5, 10] with total 7 leave slot 1 dark with an effect, slot 2 white, and
        /// slot 3 hidden.
        /// </summary>
        private void AddTotalRewardBadges(int totalWinCount, List<int> rewardNeedWinCounts, bool isResultTerm)
        {
            var total_rewards_mc = AppDisplayObjectContainer.AsMovieClip(mContainer_mc, "total_rewards");
            var frame = (isResultTerm) ? "BadgeGot" : "BadgeFix";
            int maxCount = 3;

            var c = rewardNeedWinCounts.Count;

            for (int i = 0; i < maxCount; ++i)
            {
                var mc = AppDisplayObjectContainer.AsMovieClip(total_rewards_mc, "reward_" + (i + 1));
                var base_mc = AppDisplayObjectContainer.AsMovieClip(mc, "base");

                bool isVisible = (i < c);
                bool isDarkness = false;
                if (isVisible)
                {
                    isDarkness = (rewardNeedWinCounts[i] <= totalWinCount);
                }

                if (isDarkness)
                {
                    var effect_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BWMATCH, frame);
                    mc.addChild(effect_mc);
                    effect_mc.x = 98;
                    effect_mc.y = 111;
                }

                base_mc.colorTransform = (isDarkness) ? REWARD_DARKNESS_COLOR : Color.white;
                mc.visible = isVisible;
            }
        }

        private void RemoveWinCount()
        {
            if (mWinCount_mc != null)
            {
                mWinCount_mc.Destroy();
                mWinCount_mc = null;
            }
        }

        private void RemoveRewardNeedWinCounts()
        {
            mNeedWinCounts.ForEach((mc) =>
            {
                mc.Destroy();
            });
            mNeedWinCounts.Clear();
        }

        private void RemoveRewardThumbnails()
        {
            mRewardThumbnails.ForEach((mc) =>
            {
                mc.Destroy();
                // Each thumbnail is also detached from its parent after being destroyed.
                mc.parent.removeChild(mc);
            });
            mRewardThumbnails.Clear();
        }
    }
}
