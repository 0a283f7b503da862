/*
 * Shows a rank-up panel. The asset's rank1 and rank2 clips get the old and new rank numbers. A
 * detail container stacks a full-recovery row plus one centred row for each stat that changed:
 * stamina, deck cost, friends and box slots. Build must run before ExecTask, because ExecTask
 * reads the detail container and the stored rank info. The call order is Show, then ExecTask, then
 * Hide. Show scales the panel in while a jingle plays. ExecTask fades the rows in one after
 * another, waits for a max-rank dialog when one is needed, and then waits for a full-screen tap.
 * Hide scales the panel out and removes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.text;
using UniLinq;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Meta;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views {
	public class Rankup : DisplayObjectContainer {

		private MovieClip							rank_before;
		private MovieClip							rank_after;
		private DisplayObjectContainer				rankupDetail;
		private RankUpInfo							_rankUpInfo;
		/// <summary>
		/// Starts at 1. SetRankUpItemCount adds one for each changed stat and never resets it, so
		/// two changed stats make it 3 after one call.
		/// </summary>
		private int									_rankupItemCount = 1;

		public Rankup (MovieClip asset) {
			asset.x = 0.0f;
			asset.y = 120.0f;

			this.addChild(asset);
			asset.mouseEnabled = asset.mouseChildrenEnabled = false;

			rank_before = asset.getChildByName<MovieClip>("rank1");
			rank_after	= asset.getChildByName<MovieClip>("rank2");

			// Stays hidden until Show's tween starts.
			this.visible = false;
		}

		private IEnumerator PLaySound()
		{
			AudioManager.PlayAudioEvent("jingle004");
			yield return null;
		}
		
		public IEnumerator Show () {
			// The scale tweens from 0 to whatever scaleX was before the call, so the caller's
			// scale becomes the final size.
			return Routine2.Parallel(
				PLaySound(),
				Tween.Create (0, this.scaleX, 0.4f, 0f, Easing.easeOutBack)
				.OnStart (() => {
					this.visible = true;
				})
				.OnUpdate (v => {
					this.scaleY = this.scaleX = v;
				})
				.ToRoutine ()
			);
		}

		public IEnumerator ExecTask (bool waitTapAndNext = true) {
			bool animEnd = false;
			
			// 背景と詳細表示の挙動.
			float delay = 0.0f;
			var children = rankupDetail.IterateContainer ();
			// Each row's delay += 0.2f starts its fade 0.2 after the previous row's: 0.2, 0.4, 0.6
			// and so on. Each number zoom uses delay - 0.2f, so it starts 0.2 before its own row's
			// fade.
			Routine2 task = Routine2.Lazy(() =>
				Routine2.Serial(
					Routine2.Parallel(
						// それぞれのディテール.
						children.Select (tf => Routine2.Parallel (
							// 位置計算.
							Tween.Create (0.0f, 1.0f, 0.4f, delay += 0.2f, Easing.easeOutBack)
							.OnStart (() => {
								tf.visible = true;
							})
							.OnUpdate (v => {
								tf.alpha = v;
							})
							.ToRoutine (),
							// 数字のズ～ン.
							Routine2.Then (delay - 0.2f,
								BasicAnimation.ZoomUp (tf.getChildByName ("number"), 1.0f, 1.0f, 1.2f, 0.2f, 0.4f)
							)
						)).Cast<IEnumerator> ()
					),
					// 完了を知らせる.
					Routine2.Func (() => {
						animEnd = true;
					})
				)
			);
			// Runs on a separate coroutine, and this method polls animEnd each frame until the
			// final Func step sets it.
			UnityUtils.StartCoroutine (task);

			
			while (!animEnd) {
				yield return null;
			}

			// 最大ランクの時はボタンのタップを待つ.
			bool waiting = _rankUpInfo.Rank_After == _rankUpInfo.MaxRank;
			if (waiting) {
				MainBattleBridge.ReachMaxRank (UniSWFUtils.StageRef, _rankUpInfo, (IAlert a, int b) => {
					waiting = false;
				});
			}

			while (waiting) {
				yield return null;
			}

			// Tapで飛ばすかのフラグ以下.
			if (!waitTapAndNext) {
				yield break;
			}

			// タップした時に飛ばす.
			MovieClip hArea = LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_CLEAR, "trans");
			hArea.mouseChildrenEnabled = false;
			hArea.name = "rankupHit";
			// Sized to the screen in pixels so that a tap anywhere lands on it.
			hArea.width = UnityEngine.Screen.width;		// 固定でええやろ.
			hArea.height = UnityEngine.Screen.height;

			UniSWFUtils.StageRef.addChild (hArea);
			// Stops the row task and forces every row, and any child named number, to full alpha
			// and scale 1.
			hArea.addEventListener (MouseEvent.MOUSE_DOWN, e => {
				hArea.removeAllEventListeners (MouseEvent.MOUSE_DOWN);
				task.Stop();
				rankupDetail.IterateContainer ().ToList().ForEach(tf => {
					tf.visible = true;
					tf.alpha = 1.0f;
					tf.scaleY = tf.scaleX = 1.0f;
					if(tf.getChildByName<DisplayObject>("number") != null)
					{
						tf.getChildByName<DisplayObject>("number").scaleY = tf.getChildByName<DisplayObject>("number").scaleX = 1.0f;
					}
				});
				animEnd = true;
			});

			bool waitTap = true;
			// Removes the tap area and releases the wait loop below.
			hArea.addEventListener (MouseEvent.MOUSE_DOWN, e => {
				hArea.removeAllEventListeners (MouseEvent.MOUSE_DOWN);
				hArea.RemoveFromDisplayList ();
				waitTap = false;
			});

			while (waitTap) {
				yield return null;
			}
		}

		public IEnumerator Hide () {
			return Tween.Create (this.scaleX, 0.0f, 0.4f, 0f, Easing.easeInBack)
			.OnUpdate (v => {
				this.scaleY = this.scaleX = v;
			})
			.OnComplete (() => {
				// Removes the panel once its scale reaches 0.
				UniSWFUtils.RemoveFromDisplayList (this);
			})
			.ToRoutine ();
		}

		public IEnumerator Build (RankUpInfo rankUpInfo) {
			_rankUpInfo = rankUpInfo;
			rankupDetail = new DisplayObjectContainer ();
			addChild (rankupDetail);

			// 数字を組む = 最初から見えるようにしておく
			DisplayObject rankNum = BuildRank (rankUpInfo.Rank_Before, rank_before, Align.RIGHT);
			 // The number is right-aligned, so the label moves left by the number's width.
			 rank_before.getChildByName<DisplayObject> ("label").x = -rankNum.width;
			BuildRank (rankUpInfo.Rank_After, rank_after, Align.LEFT);

			// Rows for unchanged stats come back null, and LayoutTF skips them so the remaining
			// rows close up.
			LayoutTF (
				LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_CLEAR, "tx_full"),
				CreateRankUpDetailTF ("tx_hp", rankUpInfo.Stamina_Before, rankUpInfo.Stamina_After),	//体力.
				CreateRankUpDetailTF ("tx_cost", rankUpInfo.DeckCost_Before, rankUpInfo.DeckCost_After),//コスト.
				CreateRankUpDetailTF ("tx_friend", rankUpInfo.Friends_Before, rankUpInfo.Friends_After),	//フレンド.
				CreateRankUpDetailTF ("tx_piece", rankUpInfo.BoxSlot_Before, rankUpInfo.BoxSlot_After)	//アイテム.
		    	);

			yield return null;
		}
		
		public int SetRankUpItemCount( RankUpInfo info )
		{
			if(info.Stamina_Before != info.Stamina_After) _rankupItemCount++;
			if(info.DeckCost_Before != info.DeckCost_After) _rankupItemCount++;
			if(info.Friends_Before != info.Friends_After) _rankupItemCount++;
			if(info.BoxSlot_Before != info.BoxSlot_After) _rankupItemCount++;
			
			return _rankupItemCount;
		}

		private DisplayObject BuildRank (int rank, DisplayObjectContainer container, Align align) {
			// Rank numbers use size 102, larger than the 82 used for the stat rows.
			BitmapFontDisplay bfd = BitmapFontDisplay.Create (NumberStyle.GOLD164, align, 0.9f);
			bfd.Size = 102.0f;
			bfd.Num = rank;
			container.addChild (bfd);
			return bfd;
		}

		private void LayoutTF (params DisplayObject[] tfs) {
			// Rows start at y 268 and step by 100, counting only non-null rows, so three rows land
			// at 268, 368 and 468. They stay hidden until ExecTask reveals them.
			int curY = 268;
			foreach (DisplayObject tf in tfs) {
				if (tf == null)	continue;
				tf.visible = false;
				tf.y = curY;
				rankupDetail.addChild (tf);
				curY += 100;
			}
		}

		private DisplayObjectContainer CreateRankUpDetailTF (string prefix, int value_before, int value_after) {
			// diffが0　ならnull.
			if (value_before == value_after) {
				// A stat with no change gets no row.
				return null;
			}

			DisplayObjectContainer dc = new DisplayObjectContainer ();
			MovieClip pre = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, prefix);
			BitmapFontDisplay bfd = BitmapFontDisplay.Create (NumberStyle.GOLD164, Align.LEFT, 0.9f);
			bfd.Size = 82.0f;
			bfd.Num = value_after;
			bfd.x = -bfd.width / 2.0f;

			// 数字にアニメさせたいので、それ用にdcを分けましょう.
			DisplayObjectContainer num = new DisplayObjectContainer ();
			num.addChild (bfd);
			// The digits start 10 past the prefix. For example, a prefix 100 wide and digits 60
			// wide give bfd.x -30 and num.x 140, so the digits span 110 to 170 and post.x is 180.
			num.x = pre.width - bfd.x + 10.0f;
			num.y = -24.0f;
			// ExecTask and the tap handler look up this name to zoom or reset the number.
			num.name = "number";

			MovieClip post = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "tx_post");
			post.x = num.x + bfd.width + bfd.x + 10.0f;

			dc.addChild (pre);
			dc.addChild (num);
			dc.addChild (post);

			// 中央に並べてdcを量産したいので元点は中央にしておく.
			dc.x = -(post.x + post.width) / 2.0f;
			
			return dc;
		}
	}
}
