/*
 * Draws the white-versus-black gauge: team pieces from the custom SWF, leader labels, win-count
 * numbers, a ranking button and two leader buttons. SetWinCounts rebuilds the number displays and
 * starts a tween. On each update the tween moves the clip rects of the two gauge bars according to
 * the white share of wins and counts the numbers up. When the tween completes, a looping edge
 * effect starts at the boundary between the bars and the top area shakes for one frame. The tween
 * and the effect coroutine live in fields so StopGaugeAnimation can end them on restart or
 * Destroy.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using System;
using UnityEngine;
using System.Collections;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	/// <summary>
	/// VSゲージビュー
	/// </summary>
	public class BWMatchVSGaugeView : AppDisplayObjectContainer
	{
		/// <summary>
		/// カスタムSWF名
		/// </summary>
		private string[] mCustomSwfName;

		/// <summary>
		/// ランキングボタン
		/// </summary>
		private UIShiftDownButton mRanking_btn;

		/// <summary>
		/// ランキングコールバック
		/// </summary>
		private Action mRankingCallback;

		/// <summary>
		/// リーダーコールバック
		/// </summary>
		private Action<BWMatchTeam> mLeaderCallback;

		/// <summary>
		/// 上部エリア
		/// </summary>
		private MovieClip mTop_mc;

		/// <summary>
		/// エフェクト
		/// </summary>
		private MovieClip mEffect_mc;

		/// <summary>
		/// エフェクト再生タスク
		/// </summary>
		private IEnumerator mPlayEffectTask;

		/// <summary>
		/// ゲージアニメーショントゥイーン
		/// </summary>
		private Tween mGaugeAnimTween;

		/// <summary>
		/// 白リーダー
		/// </summary>
		private BWMatchFriendLabel mWhiteLeader_mc;

		/// <summary>
		/// 黒リーダー
		/// </summary>
		private BWMatchFriendLabel mBlackLeader_mc;

		/// <summary>
		/// 白リーダーボタン
		/// </summary>
		private UIShiftDownButton mWhiteLeader_btn;

		/// <summary>
		/// 黒リーダーボタン
		/// </summary>
		private UIShiftDownButton mBlackLeader_btn;

		/// <summary>
		/// 白陣営勝利数
		/// </summary>
		private BitmapFontDisplay mWhiteWinCount_mc;

		/// <summary>
		/// 黒陣営勝利数
		/// </summary>
		private BitmapFontDisplay mBlackWinCount_mc;

		/// <summary>
		/// 白陣営勝利数矩形
		/// </summary>
		private Rect mWhiteWinCountRect;

		/// <summary>
		/// 黒陣営勝利数矩形
		/// </summary>
		private Rect mBlackWinCountRect;

		/// <summary>
		/// VSゲージ
		/// </summary>
		/// <param name="asset_mc">アセット</param>
		/// <param name="customSwfName">カスタムSWF名</param>
		public BWMatchVSGaugeView(MovieClip asset_mc, string[] customSwfName)
			: base(asset_mc)
		{
			// Has to be stored before AddChildren, which loads the Piece_W and Piece_B clips from
			// these SWF names.
			mCustomSwfName = customSwfName;

			AddChildren();
		}

		/// <summary>
		/// ビューの破棄
		/// </summary>
		public override void Destroy()
		{
			mRankingCallback = null;
			if (mRanking_btn != null)
			{
				mRanking_btn.Destroy();
			}

			// Stops the tween and the effect loop first, so nothing keeps updating the displays
			// that are removed next.
			StopGaugeAnimation();

			RemoveLeaders();
			RemoveWinCounts();

			mLeaderCallback = null;
			if (mWhiteLeader_btn != null)
			{
				mWhiteLeader_btn.Destroy();
			}

			if (mBlackLeader_btn != null)
			{
				mBlackLeader_btn.Destroy();
			}
		}

		/// <summary>
		/// エントリーコールバック設定
		/// </summary>
		/// <param name="rankingCallback">ランキングコールバック</param>
		public void SetEntryCallback(Action rankingCallback)
		{
			mRankingCallback = rankingCallback;
		}

		/// <summary>
		/// リーダー設定
		/// </summary>
		/// <param name="whiteLeader">白リーダー</param>
		/// <param name="blackLeader">黒リーダー</param>
		public void SetLeaders(IFriend whiteLeader, IFriend blackLeader)
		{
			// Clears any earlier labels, so calling SetLeaders again replaces them rather than
			// stacking them.
			RemoveLeaders();

			MovieClip whiteBotton_mc = AsMovieClip(mAsset_mc, "w_leader_btn");
			MovieClip whitePlaceholder_mc = AsMovieClip(whiteBotton_mc, "placeholder");
			// The placeholder shows only when there is no leader; a leader label takes its
			// position inside the button clip instead.
			whitePlaceholder_mc.visible = whiteLeader == null;
			if (whiteLeader != null)
			{
				mWhiteLeader_mc = new BWMatchFriendLabel(whiteLeader, BWMatchTeam.W);
				whiteBotton_mc.addChild(mWhiteLeader_mc);
				mWhiteLeader_mc.x = whitePlaceholder_mc.x;
				mWhiteLeader_mc.y = whitePlaceholder_mc.y;
			}

			MovieClip blackBotton_mc = AsMovieClip(mAsset_mc, "b_leader_btn");
			MovieClip blackPlaceholder_mc = AsMovieClip(blackBotton_mc, "placeholder");
			blackPlaceholder_mc.visible = blackLeader == null;
			if (blackLeader != null)
			{
				mBlackLeader_mc = new BWMatchFriendLabel(blackLeader, BWMatchTeam.B);
				blackBotton_mc.addChild(mBlackLeader_mc);
				mBlackLeader_mc.x = blackPlaceholder_mc.x;
				mBlackLeader_mc.y = blackPlaceholder_mc.y;
			}
		}

		/// <summary>
		/// リーダーに関するコールバック設定
		/// </summary>
		/// <param name="leaderCallback">リーダーコールバック</param>
		public void SetLeaderCallback(Action<BWMatchTeam> leaderCallback)
		{
			mLeaderCallback = leaderCallback;
		}

		/// <summary>
		/// 勝利数設定
		/// </summary>
		/// <param name="whiteWinCount">白陣営の勝利数</param>
		/// <param name="blackWinCount">黒陣営の勝利数</param>
		public void SetWinCounts(int whiteWinCount, int blackWinCount)
		{
			// Old number displays are destroyed first, so repeated calls do not stack them.
			RemoveWinCounts();

			int fontSize = 78;
			mWhiteWinCountRect = new Rect(85f, 166f, 270f, 65f);
			// Starts at 0; the tween's update step counts it up to the real total.
			mWhiteWinCount_mc = BitmapFontDisplayFactory.CreateSilverWinCount(mAsset_mc, 0, fontSize, mWhiteWinCountRect);

			// Rect is a struct, so this copies the white rect; black uses the same y, width and
			// height with only x moved to 670.
			mBlackWinCountRect = mWhiteWinCountRect;
			mBlackWinCountRect.x = 670;
			mBlackWinCount_mc = BitmapFontDisplayFactory.CreateSilverWinCount(mAsset_mc, 0, fontSize, mBlackWinCountRect);

			// The gauge animation needs the number displays created above, because its update step
			// writes into them.
			StartGaugeAnimation(whiteWinCount, blackWinCount);
		}

		/// <summary>
		/// 陣営設定
		/// </summary>
		/// <param name="team">陣営</param>
		public void SetTeam(BWMatchTeam team)
		{
			MovieClip w_you = AsMovieClip(mAsset_mc, "w_you");
			MovieClip b_you = AsMovieClip(mAsset_mc, "b_you");
			// Exactly one "you" marker is shown when the team is W or B; any other value hides
			// both.
			w_you.visible = team == BWMatchTeam.W;
			b_you.visible = team == BWMatchTeam.B;
		}

		/// <summary>
		/// ビューの初期化
		/// </summary>
		private void AddChildren()
		{
			mTop_mc = AsMovieClip(mAsset_mc, "top_mc");
			mEffect_mc = AsMovieClip(mTop_mc, "gauge_effect");
			// Stops the effect at once; it stays idle until PlayEffect steps through it frame by
			// frame after the gauge tween.
			mEffect_mc.stopAll();

			MovieClip w_piece_mc = LinkageSWF.CreateMovieClip(mCustomSwfName, "Piece_W");
			MovieClip w_container_mc = AsMovieClip(mTop_mc, "w_container");
			w_container_mc.addChild(w_piece_mc);

			MovieClip b_piece_mc = LinkageSWF.CreateMovieClip(mCustomSwfName, "Piece_B");
			MovieClip b_container_mc = AsMovieClip(mTop_mc, "b_container");
			b_container_mc.addChild(b_piece_mc);

			MovieClip ranking_mc = AsMovieClip(mAsset_mc, "ranking_btn");
			// The handler reads mRankingCallback when clicked, so SetEntryCallback can run after
			// construction.
			mRanking_btn = new UIShiftDownButton(ranking_mc, delegate (UIButton sender)
			{
				if (mRankingCallback != null)
				{
					mRankingCallback();
				}
			});

			MovieClip whiteLeader_mc = AsMovieClip(mAsset_mc, "w_leader_btn");
			// Both leader buttons share mLeaderCallback and pass their own team, so one callback
			// tells the two sides apart.
			mWhiteLeader_btn = new UIShiftDownButton(whiteLeader_mc, delegate(UIButton sender)
			{
				if (mLeaderCallback != null)
				{
					mLeaderCallback(BWMatchTeam.W);
				}
			});

			MovieClip blackLeader_mc = AsMovieClip(mAsset_mc, "b_leader_btn");
			mBlackLeader_btn = new UIShiftDownButton(blackLeader_mc, delegate(UIButton sender)
			{
				if (mLeaderCallback != null)
				{
					mLeaderCallback(BWMatchTeam.B);
				}
			});
		}

		/// <summary>
		/// リーダー削除
		/// </summary>
		private void RemoveLeaders()
		{
			if (mWhiteLeader_mc != null)
			{
				mWhiteLeader_mc.Destroy();
				// Removed through its parent because the label sits inside a leader button clip,
				// not directly in mAsset_mc.
				mWhiteLeader_mc.parent.removeChild(mWhiteLeader_mc);
				mWhiteLeader_mc = null;
			}

			if (mBlackLeader_mc != null)
			{
				mBlackLeader_mc.Destroy();
				mBlackLeader_mc.parent.removeChild(mBlackLeader_mc);
				mBlackLeader_mc = null;
			}
		}

		/// <summary>
		/// 勝利数削除
		/// </summary>
		private void RemoveWinCounts()
		{
			if (mWhiteWinCount_mc != null)
			{
				mWhiteWinCount_mc.Destroy();
				// Removed from mAsset_mc, the container that was passed to the factory when the
				// display was created.
				mAsset_mc.removeChild(mWhiteWinCount_mc);
				mWhiteWinCount_mc = null;
			}

			if (mBlackWinCount_mc != null)
			{
				mBlackWinCount_mc.Destroy();
				mAsset_mc.removeChild(mBlackWinCount_mc);
				mBlackWinCount_mc = null;
			}
		}

		/// <summary>
		/// ゲージアニメーションと演出の停止
		/// </summary>
		private void StopGaugeAnimation()
		{
			if (mGaugeAnimTween != null)
			{
				// The tween is stopped and cleared first; OnComplete checks this field so it will
				// not start effects after Destroy or a restart.
				mGaugeAnimTween.Stop();
				mGaugeAnimTween = null;
			}

			if (mPlayEffectTask != null)
			{
				// PlayEffect loops forever, so it has to be stopped here or it keeps driving a
				// destroyed clip or a second loop.
				UnityUtils.StopCoroutine(mPlayEffectTask);
				mPlayEffectTask = null;
			}
		}

		/// <summary>
		/// ゲージアニメーション開始
		/// </summary>
		/// <param name="whiteWinCount">白陣営の勝利数</param>
		/// <param name="blackWinCount">黒陣営の勝利数</param>
		private void StartGaugeAnimation(int whiteWinCount, int blackWinCount)
		{
			// Ends any running tween or effect loop, so a second SetWinCounts starts cleanly.
			StopGaugeAnimation();

			mEffect_mc.visible = false;

			MovieClip whiteGuage_mc = AsMovieClip(mTop_mc, "w_gauge_mc");
			MovieClip blackGuage_mc = AsMovieClip(mTop_mc, "b_gauge_mc");
			// Both bars stay hidden until the tween's OnStart makes them visible.
			whiteGuage_mc.visible = blackGuage_mc.visible = false;

			int total = whiteWinCount + blackWinCount;
			// The white share of the total; 0 wins on each side gives an even 0.5 split instead of
			// dividing by zero. For example, 3 white and 1 black wins give 0.75.
			float winRatio = total == 0 ? 0.5f : (float)whiteWinCount / (float)total;

			var whiteMask = new Rect(0.0f, 0.0f, whiteGuage_mc.width, whiteGuage_mc.height);
			float whiteMaskMinX = -whiteGuage_mc.width;
			float whiteMaskMaxX = 0.0f;

			var blackMask = new Rect(0.0f, 0.0f, blackGuage_mc.width, blackGuage_mc.height);
			float blackMaskMinX = 0.0f;
			float blackMaskMaxX = -blackGuage_mc.width;

			mGaugeAnimTween = Tween.Create(0f, 1f, 0.7f, 0.2f, Easing.easeInExpo)
				.OnStart(delegate ()
				{
					whiteGuage_mc.visible = blackGuage_mc.visible = true;
				})
				.OnUpdate(delegate (float v)
				{
					// Mathf.Lerp clamps its factor to 0..1. With a bar width of 400 and a ratio of
					// 0.75, white moves from -400 to -100 and black from 0 to -100 as v reaches 1.
					whiteMask.x = Mathf.Lerp(whiteMaskMinX, whiteMaskMaxX, v * winRatio);
					blackMask.x = Mathf.Lerp(blackMaskMinX, blackMaskMaxX, v * (1.0f - winRatio));
					whiteGuage_mc.clipRect = whiteMask;
					blackGuage_mc.clipRect = blackMask;

					// The cast truncates, and Min caps the count at the final value; with 3 wins
					// at v = 0.5, Lerp gives 1.5, so "1W" is shown.
					int whiteCount = (int)Mathf.Min(Mathf.Lerp(0, whiteWinCount, v), whiteWinCount);
					int blackCount = (int)Mathf.Min(Mathf.Lerp(0, blackWinCount, v), blackWinCount);
					BitmapFontDisplayFactory.UpdateValue(mWhiteWinCount_mc, whiteCount + "W", mWhiteWinCountRect);
					BitmapFontDisplayFactory.UpdateValue(mBlackWinCount_mc, blackCount + "W", mBlackWinCountRect);
				})
				.OnComplete(delegate ()
				{
					if (mGaugeAnimTween == null)
					{
						return;
					}

					mEffect_mc.visible = true;
					// Puts the effect on the boundary between the bars; for example, a bar at x
					// 100 with width 400 and a ratio of 0.75 gives 400.
					mEffect_mc.x = whiteGuage_mc.x + whiteGuage_mc.width * winRatio;
					// Only the effect loop is kept in a field, because it never ends by itself;
					// ShakeTop lasts one frame and is not tracked.
					mPlayEffectTask = PlayEffect();
					UnityUtils.StartCoroutine(mPlayEffectTask);

					UnityUtils.StartCoroutine(ShakeTop());
				});

			mGaugeAnimTween.Play();
			// The sound coroutine runs apart from the tween and is not stopped by
			// StopGaugeAnimation.
			UnityUtils.StartCoroutine(PlaySE());
		}

        private IEnumerator PlaySE()
        {
            // The 0.4 s wait lets the sound land partway into the gauge motion rather than when it
            // begins.
            yield return new WaitForSeconds(0.4f);
            AudioManager.PlayAudioEvent("sfx_sys065_s");
        }

		/// <summary>
		/// 上部の振動
		/// </summary>
		private IEnumerator ShakeTop()
		{
			if (mTop_mc == null)
			{
				yield break;
			}

			// Raises the top area by 4 for one frame, then restores it, giving a single jolt.
			mTop_mc.y = -4.0f;
			yield return null;

			mTop_mc.y = 0.0f;
		}

		/// <summary>
		/// エフェクト再生
		/// </summary>
		private IEnumerator PlayEffect()
		{
			if (mEffect_mc == null)
			{
				yield break;
			}

			// Rewinds to frame 1 so the intro frames play each time the effect starts.
			mEffect_mc.gotoAndStop(1);
			while (true)
			{
				// After the last frame it jumps back to the "loop" label, so the intro plays once
				// and only the section from that label repeats.
				if (mEffect_mc.currentFrame == mEffect_mc.totalFrames)
                {
				    mEffect_mc.gotoAndStop("loop");
                }
				else
				{
                    mEffect_mc.gotoAndStop(mEffect_mc.currentFrame + 1);
				}

				// Advances one frame per rendered frame; the loop ends only when
				// StopGaugeAnimation stops the coroutine.
				yield return null;
			}
		}
	}
}
