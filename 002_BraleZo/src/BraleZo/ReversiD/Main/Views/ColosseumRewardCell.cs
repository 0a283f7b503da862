/*
 * Shows one colosseum reward as a table cell: a tappable thumbnail, a reward icon, the reward's
 * name, a win count, a focus frame and a "completed" mark. The constructor builds every child from
 * the "RewardCell" asset and lays them out. Update must be called before the icon, name and count
 * show anything, because those steps read the stored Reward. The completed state can be shown at
 * once with CompleteReward or as a short animation, and focusing hands the frame animation to
 * ColosseumRewardCellFocusFrame while the base clip bounces.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.text;
using pumpkin.tweener;
using System;
using UnityEngine;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Main.Views
{
	public class ColosseumRewardCell : AbstractCell
	{
		public static readonly Rect CELL_RECT = new Rect(0, 0, 966, 204);

		/// <summary>
		/// Called with this cell when its thumbnail is tapped (see AddThumb), so the receiver can
		/// read Reward from it.
		/// </summary>
		private Action<ColosseumRewardCell> mCardSelectCallback;

		private ColosseumRewardCellFocusFrame mFocusFrame_mc;
		private MovieClip mCompleted_mc;
		private RewardThumbnail mThumb_mc;
		private MovieClip mBase_mc;
		private MovieClip mIcon_mc;
		private ColosseumRewardCellText mName_mc;
		private WinText mNeedWinCount_mc;

		public ColosseumRewardCell(Action<ColosseumRewardCell> cardSelectCallback)
		{
			mCardSelectCallback = cardSelectCallback;
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			RemoveName();
			base.Destroy();
		}

		public ImmutableRewardModel Reward { get; private set; }

		/// <summary>
		/// Reward is assigned first because AddIcon, UpdateName and UpdateNeedWinCount all read it.
		/// </summary>
		public void Update(int displayNeedWinCount, ImmutableRewardModel reward)
		{
			Reward = reward;
			mThumb_mc.Update(Reward);
			AddIcon();
			UpdateName();
			UpdateNeedWinCount(displayNeedWinCount);
		}

		public void CompleteReward()
		{
			// Zero duration and zero delay darken the base at once, with no tween.
			ColorTo(mBase_mc, Thumbnail.DARKNESS_COLOR, 0, 0);
			mCompleted_mc.visible = true;
		}

		public TweenerObj StartFocusInAnimation(float time, int totalWin, int restWin, bool allComplted)
		{
			// The sound plays only for an animated focus, not for an instant one.
			if (time > 0)
			{
				AudioManager.PlayAudioEvent("sfx_sys065_s");
			}

			mFocusFrame_mc.FocusIn(time, totalWin, restWin, allComplted);

			// This is a zero-duration move to the cell's current position, delayed by time, so it
			// does not move anything; it schedules the base bounce and gives the caller a tweener
			// to chain on.
			return MoveTo(this, x, y, 0, time, false, "easeOutExpo")
			.OnStart(() =>
			{
				if (time > 0)
				{
					float baseY = mBase_mc.y;
					// The base is lifted 10 and bounces back to where it was over 0.3s, for
					// example y 0 → -10 → 0; when all rewards are complete the offset is 0 and
					// nothing visibly moves.
					mBase_mc.y -= !allComplted ? 10 : 0;
					MoveTo(mBase_mc, mBase_mc.x, baseY, 0.3f, 0, true, "easeOutBounce");
				}
			});
		}

		public TweenerObj StartCompleteRewardAnimation(float delay = 0)
		{
			ColorTo(mBase_mc, Thumbnail.DARKNESS_COLOR, 0.1f, delay, false);
			// With delay 0, the base darkens over 0–0.1s, the mark fades in from 0.1s with its
			// sound, and it shrinks from scale 2 to 1 over 0.2–0.5s; the returned no-op move ends
			// at 0.8s and marks when the whole sequence is done.
			Scale(mCompleted_mc, 2);

			delay += 0.1f;
			FadeIn(mCompleted_mc, 0.1f, delay)
					.OnStart(() =>
					{
						AudioManager.PlayAudioEvent("sfx_sys064_s");
					});

			delay += 0.1f;
			ScaleTo(mCompleted_mc, 1, 0.3f, delay, false, "easeOutBounce");

			return MoveTo(mCompleted_mc, mCompleted_mc.x, mCompleted_mc.y, 0.6f, delay, false, "easeOutExpo");
		}

		/// <summary>
		/// The frame's heights are fixed, so this comes to 110 + 30 = 140.
		/// </summary>
		public float FocusTotalHeight
		{
			get
			{
				return FocusTopHeight + FocusBottomHeight;
			}
		}

		public float FocusTopHeight
		{
			get
			{
				return mFocusFrame_mc.TopHeight;
			}
		}

		public float FocusBottomHeight
		{
			get
			{
				return mFocusFrame_mc.BottomHeight;
			}
		}

		private void AddChildren()
		{
			// The later children are found by instance name inside this asset, so it has to be
			// added before them.
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COLOSSEUM, "RewardCell"));

			mBase_mc = AsMovieClip(mAsset_mc, "base_mc");

			AddThumb();
			AddName();
			AddNeedWinCount();

			// The frame drives two clips that belong to this cell's asset; its constructor hides
			// them until the cell is focused.
			mFocusFrame_mc = new ColosseumRewardCellFocusFrame(
			  AsMovieClip(mAsset_mc, "focusFrameTop_mc"),
			  AsMovieClip(mAsset_mc, "focusFrameBottom_mc")
			);

			mCompleted_mc = AsMovieClip(mAsset_mc, "completed_mc");
			// The mark stays hidden until CompleteReward or StartCompleteRewardAnimation shows it.
			mCompleted_mc.visible = false;
		}

		private void AddThumb()
		{
			mThumb_mc = new RewardThumbnail(false, true, false,
				() =>
				{
					mCardSelectCallback(this);
				});
			mBase_mc.addChild(mThumb_mc);
			mThumb_mc.x = 750;
			mThumb_mc.y = 15;
		}

		private void AddIcon()
		{
			// Any previous icon is removed first, so calling Update again replaces the icon
			// instead of stacking a new one on top.
			if (mIcon_mc != null)
			{
				mBase_mc.removeChild(mIcon_mc);
				mIcon_mc = null;
			}
			mIcon_mc = IconFactory.Reward(Reward);
			mBase_mc.addChild(mIcon_mc);
			mIcon_mc.x = 38;
			mIcon_mc.y = 133;
			// Whatever the icon's own size, it is forced to a 44×44 box.
			mIcon_mc.width = mIcon_mc.height = 44;
		}

		private void AddName()
		{
			// Sized from the cell width, so the asset must already be added; one line is the text's 36pt.
			mName_mc = new ColosseumRewardCellText(width, 36f);
			mBase_mc.addChild(mName_mc);
			mName_mc.x = 93;
			mName_mc.y = 137;
		}

		/// <summary>
		/// Destroy calls this; the null check lets a second call do nothing.
		/// </summary>
		private void RemoveName()
		{
			if (mName_mc != null)
			{
				mName_mc.Destroy();
				mName_mc = null;
			}
		}

		private void AddNeedWinCount()
		{
			mNeedWinCount_mc = new WinText();
			mBase_mc.addChild(mNeedWinCount_mc);
			mNeedWinCount_mc.x = 53;
			mNeedWinCount_mc.y = 32;
		}

		private void UpdateName()
		{
			mName_mc.Text = Reward.DetailName;
		}

		private void UpdateNeedWinCount(int displayNeedWinCount)
		{
			// The number shown comes from the caller, while the "more" suffix depends only on
			// whether the model's own NeedWinCount is 0.
			mNeedWinCount_mc.SetCount(displayNeedWinCount, Reward.NeedWinCount == 0);
		}
	}
}
