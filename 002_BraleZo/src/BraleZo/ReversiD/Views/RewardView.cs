/*
 * Builds and plays the post-battle reward panel: one coin per card or evolution-item reward, a
 * gold counter and a first-clear "excellent" badge. The constructor reparents the asset and hides
 * the view. Build must finish before Show, because Show's tasks read the coins in rewardsViews and
 * the goldNum display that Build creates. Show composes the animations as routines, and each
 * animated step registers a matching skip action. Intro, highlight and gold skips go into
 * defaultSkipTask; each coin popup and the badge get their own skip in skipTaskQueue, and a tap
 * advances that queue up to currentSkipTask. waitTaskQueue makes coin popups play one after
 * another, and Destroy unloads the materials Build loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Meta;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using BraleZo.ReversiD.AssetBundles;
using Linage = BraleZo.ReversiD.Assets.LinkageSWF;

namespace BraleZo.ReversiD.Views
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class RewardView : DisplayObjectContainer
	{
		/// <summary>
		/// Grid cursor used by CreateCoin: coin_sx is the x where each row starts, and cx/cy give
		/// the slot for the next coin.
		/// </summary>
		DisplayObjectContainer coinContainer;
		int coin_sx;
		int cx;
		int cy;

		List<Reward> rewards;
		BattleResult result;
		MovieClip gold;
		public MovieClip excellent;
		MovieClip starDust;
		MovieClip rewardGuide;

		/// <summary>
		/// Gates both the static and the animated first-clear badge.
		/// </summary>
		bool HasFstTmClear;

		/// <summary>
		/// Collects skip actions for the intro zoom, coin highlights and gold count. The first tap
		/// runs it, then it is replaced with Empty so later taps do not rerun it.
		/// </summary>
		Routine2 defaultSkipTask = Routine2.Empty();
		/// <summary>
		/// The queued skip that a tap runs up to, inclusive.
		/// </summary>
		Routine2 currentSkipTask;
		Queue<Routine2> skipTaskQueue = new Queue<Routine2>();
		/// <summary>
		/// Popup tasks waiting their turn; only the task at the head may start animating.
		/// </summary>
		Queue<Routine2> waitTaskQueue = new Queue<Routine2>();
		List<MovieClip> highlightCoins = new List<MovieClip>();
		/// <summary>
		/// Filled by BuildRewrdPiece and read by RewrdPieceTask; Add throws if the same Reward
		/// object appears twice.
		/// </summary>
		Dictionary<Reward, MovieClip> rewardsViews = new Dictionary<Reward, MovieClip>();
		private BitmapFontDisplay goldNum;

		Reward prevReward;
		/// <summary>
		/// The first animated coin waits 1.0s, and every later one waits 0.4s; the value is not
		/// restored afterwards.
		/// </summary>
		float popupDelay = 1.0f;

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public RewardView(MovieClip asset, BattleResult result, bool isFirstPlay, List<Reward> rewards, List<Reward> fstTmRewards)
		{
			// Sorting here makes the coin layout order and the popup order agree.
			this.rewards = SortReward(rewards);
			this.result = result;

			// Moves the asset's offset onto this container and puts the asset at its origin, so
			// scaling this view pivots on that point instead of the stage origin.
			var cp = new Vector2(asset.x, asset.y);
			asset.x = 0.0f;
			asset.y = 0.0f;
			addChild(asset);
			x = cp.x;
			y = cp.y;

			HasFstTmClear = isFirstPlay;

			// Frame 1 is the win layout; LOSE and GIVEUP both use frame 2.
			asset.gotoAndStop(result == BattleResult.WIN ? 1 : 2);

			gold = asset.getChildByName<MovieClip>("gold");
			excellent = asset.getChildByName<MovieClip>("excellent");
			// The badge stays invisible and the star dust collapsed until the first-clear step
			// reveals them.
			excellent.alpha = 0;
			starDust = excellent.getChildByName<MovieClip>("starDust");
			starDust.scaleX = starDust.scaleY = 0.0f;

			var consumeLabel = asset.getChildByName<MovieClip>("label_consume");
			if(consumeLabel != null)
			{
				consumeLabel.visible = result != BattleResult.GIVEUP;
			}

			coinContainer = new DisplayObjectContainer();
			addChild(coinContainer);
			
			rewardGuide = asset.getChildByName<MovieClip>("rewardGuide");
			// Only the guide's position is used, as the top-left coin slot; the guide itself is
			// hidden.
			coin_sx = cx = Mathf.RoundToInt(rewardGuide.x);
			cy = Mathf.RoundToInt(rewardGuide.y);
			rewardGuide.visible = false;
			
			// 初期状態では非表示
			this.visible = false;
			gold.mouseEnabled = false;
			gold.mouseChildrenEnabled = false;
			excellent.mouseEnabled = false;
			excellent.mouseChildrenEnabled = false;
		}

		public void Destroy()
		{
			// Unloads exactly the materials BuildRewrdPiece loaded per card or item; gold needs
			// nothing.
			foreach (var reward in rewards)
			{
				if (reward.IsCard)
				{
					AssetBundleUtils.UnloadCharaMaterial(reward.ID, "Piece");
				}
				else if (reward.IsItem)
				{
					AssetBundleUtils.UnloadEvItemMaterial(reward.ID);
				}
			}
		}

		List<Reward> SortReward(List<Reward> rewards)
		{
			// A null list becomes empty; a non-null list is sorted in place, so the caller's list
			// is reordered too.
			rewards = rewards ?? new List<Reward>();
			// Higher rarity comes first; equal rarity is ordered by ID, and for the same ID a
			// first-acquired chara comes first. Example: rarities 60 and 40 give -1, so the 60
			// goes first.
			rewards.Sort((a, b) =>
				(a.Rarity == b.Rarity) ?
					(string.Compare(a.ID, b.ID) == 0) ?
						(a.IsFirstAquiredChara == b.IsFirstAquiredChara) ? 0 :
							(!b.IsFirstAquiredChara) ? -1 : 1 :
							string.Compare(a.ID, b.ID) :
				((int)a.Rarity >= (int)b.Rarity) ? -1 : 1);
			return rewards;
		}

		public IEnumerator Build()
		{
			var reward = rewards.FirstOrDefault(reward_ => reward_.Type == RewardType.GOLD);
			if(reward == null) {
				rewards.Add(Reward.Create(RewardType.GOLD, "0", Rarity.UNKNOWN, RarityType.UNKNOWN, false, null));
			}
			
			// All reward builds (including asset loads) run in parallel, and the first-clear badge
			// is set up only after every one has finished.
			return Routine2.Parallel(
				Routine2.Serial(
					Routine2.Parallel(
						rewards.Where(reward_ => reward_.Type == RewardType.CARD || reward_.Type == RewardType.EVOITEM || reward_.Type == RewardType.GOLD).Select(reward_ => BuildRewards(reward_)).ToArray()),
					HasFstTmClear ? BuildFstTmClearReward() : Routine2.Empty()
				)
			);
		}

		IEnumerator BuildRewards(Reward reward)
		{
			switch(reward.Type)
			{
				case RewardType.CARD:
				case RewardType.EVOITEM:
					return BuildRewrdPiece(reward);
				case RewardType.GOLD:
					// The gold amount is carried in the ID string; int.Parse throws if it is not
					// numeric.
					return BuildGold(int.Parse(reward.ID));
			}
			return Routine2.Empty();
		}

		IEnumerator BuildRewrdPiece(Reward reward)
		{
			// Takes the next grid slot and advances the cursor.
			var coin = CreateCoin(reward.Type, (int)reward.Rarity);
			rewardsViews.Add(reward, coin);

			var view = new MovieClip();
			view.name = "canvas";
			view.mouseEnabled = false;

			coin.name = string.Format("reward_{0}_{1}", reward.Type,
				(reward.Type == RewardType.CARD) ? reward.Name : reward.ID);
			// The artwork stays hidden until PreparePopup reveals it when the coin lands.
			view.visible = false;

			if(reward.IsCard)
			{
				// Polls the load once per frame; the offsets and scale centre the card art on the
				// coin.
				var operation = AssetBundleUtils.LoadCharaMaterial(reward.ID, "Piece");
				while(operation.keepWaiting)
				{
					yield return null;
				}
				var material = operation.GetMaterial();
				UniSWFUtils.DrawMaterial(material, view);
				view.scaleX = view.scaleY = 0.75f;
				view.x = -95.0f;
				view.y = -100.0f;
				coin.addChild(view);
			}
			else
			if(reward.IsItem)
			{
				// Item art uses its own offset and a smaller scale than card art.
				var operation = AssetBundleUtils.LoadEvItemMaterial(reward.ID);
				while(operation.keepWaiting)
				{
					yield return null;
				}
				var material = operation.GetMaterial();
				UniSWFUtils.DrawMaterial(material, view);
				view.x = -82.56f;
				view.y = -104.96f;
				view.scaleX = view.scaleY = 0.65f;
				coin.addChild(view);
			}
		}

		IEnumerator BuildGold(int amount)
		{
			// The counter is right-aligned at x 380, 4 units above the gold label.
			goldNum = BitmapFontDisplay.Create(NumberStyle.YELLOW61, Align.RIGHT, 1f);
			goldNum.Size = (float)61;
			goldNum.Num = amount;
			goldNum.x = 380.0f;
			goldNum.y = (float)(this.gold.y - 4);
			this.addChild(goldNum);
			
			return Routine2.Empty();
		}

		IEnumerator BuildFstTmClearReward()
		{
			// On loss or give-up the badge is shown in its final state at once; on a win
			// FstTmClearRewardTask animates it in instead.
			if(result == BattleResult.LOSE || result == BattleResult.GIVEUP)
			{
				// 既に出ている状態
				this.excellent.alpha = 1.0f;
				this.starDust.alpha = 1.0f;
				this.excellent.scaleX = this.excellent.scaleY = 1.0f;
				this.starDust.scaleX = this.starDust.scaleY = 1.0f;
			}
			return Routine2.Empty();
		}

		/// <summary>
		/// Coin face depends on type, then on rarity thresholds. For example, rarity 75 gives
		/// "gold" with a highlight, 45 gives "silver", and an EVOITEM of rarity 3 gives "item3".
		/// </summary>
		MovieClip CreateCoin(RewardType type, int rarity)
		{
			var coin = Linage.CreateMovieClip(Linage.BATTLE_CLEAR, "coin");
			coin.mouseChildrenEnabled = false;
			var coinBase = coin.getChildByName<MovieClip>("base");

			if (type == RewardType.EVOITEM)
			{
				coinBase.gotoAndStop("item" + rarity);
				RegisterHighlightCoin(coinBase);
			}
			else if (rarity >= 90)
			{
				coinBase.gotoAndStop("rainbow");
				RegisterHighlightCoin(coinBase);
			}
			else if (rarity >= 60)
			{
				coinBase.gotoAndStop("gold");
				RegisterHighlightCoin(coinBase);
			}
			else if (rarity >= 40)
			{
				coinBase.gotoAndStop("silver");
			}
			else
			{
				coinBase.gotoAndStop("copper");
			}

			coin.x = cx;
			coin.y = cy;
			coinContainer.addChild(coin);

			// Checked after advancing. If the guide sits at x 70, coins go at 70, 211 and 352,
			// then cx reaches 493 and the next row starts 130 lower.
			cx += 141;
			if (cx > 354)
			{
				cx = coin_sx;
				cy += 130;
			}

			return coin;
		}

		void RegisterHighlightCoin(MovieClip coinBase)
		{
			// The highlight is the first child of the coin base; if there is none, nothing is
			// registered.
			var highlight = coinBase.getChildAt<MovieClip>(0);
			if (highlight == null)
			{
				return;
			}

			highlightCoins.Add(highlight);
		}

		public IEnumerator Show()
		{
			var isWin = result == BattleResult.WIN;

			var hArea = Linage.CreateMovieClip(Linage.BATTLE_CLEAR, "trans");

			// Resets all skip state so each Show call starts clean.
			defaultSkipTask = Routine2.Parallel();
			skipTaskQueue.Clear();
			currentSkipTask = null;
			waitTaskQueue.Clear();

			// The intro zoom runs alongside the chain of highlight, coin and gold tasks and the
			// badge. The chain ends by disabling the hit area.
			var task = Routine2.Parallel(
				_Show(),
				Routine2.Serial(
					CoinHightTask(),
					Routine2.Parallel(rewards.Where(reward => reward.Type == RewardType.CARD || reward.Type == RewardType.EVOITEM || reward.Type == RewardType.GOLD).Select(reward => CreateRewardsTask(reward, isWin)).ToArray()),
					HasFstTmClear ? FstTmClearRewardTask() : Routine2.Empty(),
					Routine2.Func(() =>
				{
					hArea.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
					hArea.mouseEnabled = false;
				})
				)
			);

			// Only a win gets a tap-to-skip area; otherwise the tasks run without animation.
			if(isWin)
			{
				hArea.mouseChildrenEnabled = false;
				hArea.name = "rewardViewHit";
				hArea.width = Screen.width;
				hArea.height = Screen.height;
				UniSWFUtils.StageRef.addChild(hArea);
				hArea.addEventListener(MouseEvent.MOUSE_DOWN, (e) =>
				{
					// With nothing queued to skip, a tap removes the hit area and the remaining
					// animations play out.
					if(skipTaskQueue.Count == 0 || currentSkipTask== null)
					{
						hArea.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
						UniSWFUtils.RemoveFromDisplayList(hArea);

						return;
					}
					UnityUtils.StartCoroutine(defaultSkipTask);
					defaultSkipTask = Routine2.Empty();
					Routine2 skip = null;
					// Starts queued skips in order up to and including currentSkipTask. Example:
					// with the queue [A,B,C] and B current, A and B run and C becomes current.
					do
					{
						skip = skipTaskQueue.Dequeue();
						UnityUtils.StartCoroutine(skip);
					}while(skip != currentSkipTask && skipTaskQueue.Count > 0);
					currentSkipTask = skipTaskQueue.Count == 0 ? null: skipTaskQueue.Peek();
				});
			}
			return task;
		}

		IEnumerator _Show()
		{
			// Captured before zeroing so both the zoom and the skip restore the original scale.
			var s = this.scaleX;
			var task = Routine2.Serial(
				Routine2.Wait(0.1f),
				Routine2.Func(() =>
				{
					this.visible = true;
					this.scaleY = this.scaleX = 0.0f;
				}),
				BasicAnimation.ZoomUp(this, 0.0f, s, s * 1.2f, 0.3f, 0.4f)
				);
			defaultSkipTask.Add(Routine2.Func(() =>
			{
				task.Stop();
				this.visible = true;
				this.scaleY = this.scaleX = s;
			}));
			return task;
		}

		IEnumerator CoinHightTask()
		{
			var task = Routine2.Serial(
				Routine2.Func(() =>
			{
				highlightCoins.ForEach(c => c.gotoAndPlay(1));
			}));
			defaultSkipTask.Add(Routine2.Func(() => 
			{
				task.Stop();
				// PopupCoin sets highlightCoins to null, so once any coin has popped this skip no
				// longer touches highlights.
				if(highlightCoins != null)
				{
					highlightCoins.ForEach(c => c.gotoAndStop(c.totalFrames));
				}
			}));
			return task;
		}

		IEnumerator CreateRewardsTask(Reward reward, bool withAnim)
		{
			switch(reward.Type)
			{
				case RewardType.CARD:
				case RewardType.EVOITEM:
					return RewrdPieceTask(reward, withAnim);
				case RewardType.GOLD:
					return GoldTask(int.Parse(reward.ID), withAnim);
			}
			return Routine2.Empty();
		}

		IEnumerator GoldTask(int amount, bool withAnim)
		{
			// Counts from 0 to the amount over 0.6s; the skip stops it and sets the final number.
			var task = Routine2.Serial(
				withAnim ? Tween.Create(0.0f, amount, 0.6f).OnUpdate(v => goldNum.Num = Mathf.RoundToInt(v)).ToRoutine() : Routine2.Empty()
				);
			defaultSkipTask.Add(Routine2.Func(() =>
			{
				task.Stop();
				goldNum.Num = amount;
			}));
			return task;
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		IEnumerator FstTmClearRewardTask()
		{
			if(result == BattleResult.LOSE || result == BattleResult.GIVEUP)
			{
				return Routine2.Empty();
			}
			var skip = Routine2.Serial();

			// The badge starts a quarter screen-width off the left edge. The tween runs v from 1
			// down to 0, so it starts rotated 700, scaled 4 and transparent, and lands at its
			// layout position.
			var begin = new Vector2(-Screen.width * 0.25f, 0);
			var end = new Vector2(excellent.x, excellent.y);
			// Record whether the sound and particle already fired, so the skip plays them only if
			// they have not.
			var needSE = true;
			var needParticle = true;

			var task = Routine2.Parallel(
				Routine2.Func(() =>
				{
					// Makes the badge the skip target as soon as it starts.
					currentSkipTask = skip;
				}),
				Routine2.Then(0.25f, Routine2.Func(() =>
				{
					needSE = false;
					AudioManager.PlayAudioEvent("sfx_btl034");
				})),
				Tween.Create(1.0f, 0.0f, 0.8f, 0.0f, Easing.easeInExpo)
					.OnStart(() =>
					{
						excellent.x = begin.x;
						excellent.y = begin.y;
					})
					.OnUpdate(v =>
					{
						excellent.rotation = 700.0f * v;
						excellent.scaleX = excellent.scaleY = 1.0f + v * 3;
						excellent.alpha = 1.0f - v;
						var p = Vector2.Lerp(end, begin, v);
						excellent.x = p.x;
						excellent.y = p.y;
					})
					.OnComplete(() =>
					{
						excellent.alpha = 1.0f;
						excellent.rotation = 0.0f;
						excellent.scaleX = excellent.scaleY = 1.0f;
						starDust.scaleX = starDust.scaleY = 1.0f;
					})
					.ToRoutine(),
				Routine2.Serial(
					Routine2.Wait(0.7f),
					Routine2.Parallel(
						BasicAnimation.ZoomUp(starDust, 0.0f, 1.0f, 3.0f, 0.2f, 0.9f),
						Routine2.Func(() =>
						{
							needParticle = false;
						}),
						CoinParticle(excellent.localToGlobal(new Vector2(starDust.x, starDust.y)), 0.15f)
					)
				)
			);
			// The skip stops the task and snaps the badge to its final state; Lazy reads
			// needParticle when the skip runs, not when it is built.
			skip.Add(
				Routine2.Serial(
					Routine2.Func(() =>
					{
						task.Stop();
						excellent.x = end.x;
						excellent.y = end.y;
						excellent.alpha = 1.0f;
						excellent.rotation = 0.0f;
						excellent.scaleX = excellent.scaleY = 1.0f;
						starDust.scaleX = starDust.scaleY = 1.0f;
						if(needSE)
						{
							AudioManager.PlayAudioEvent("sfx_btl034");
						}
					}),
					Routine2.Lazy(() =>
						needParticle ?
							CoinParticle(excellent.localToGlobal(new Vector2(starDust.x, starDust.y)), 0.15f) :
							Routine2.Empty()
					)
				)
			);
			skipTaskQueue.Enqueue(skip);
			return task;
		}

		IEnumerator RewrdPieceTask(Reward reward, bool withAnim)
		{
			var view = rewardsViews[reward];
			// Every animated coin after the first uses the shorter delay.
			if(withAnim && prevReward != null)
			{
				popupDelay = 0.4f;
			}
			prevReward = reward;
			return withAnim ? PopupCoin(reward, view, popupDelay) : Routine2.Empty();
		}

		IEnumerator CoinParticle(Vector2 loc, float s = 1.0f)
		{
			const int layer = 16;
			var operation = AssetBundleUtils.LoadBattleParticle("Reward");
			while (operation.keepWaiting)
			{
				yield return null;
			}

			var particle = UnityUtils.CreateParticle(operation.GetAsset<GameObject>(), layer);
			OverlayParticlesCamera.AddGameObject(particle, loc);
			particle.transform.localScale = new Vector3(s, s, s);
		}

		IEnumerator PopupCoin(Reward reward, MovieClip coin, float delay)
		{
			return Routine2.Serial(
				Routine2.Func(() => {
					// Resets this coin's highlight to frame 1 and drops the highlight list, so the
					// highlight skip leaves frames alone from now on.
					var view = coin.getChildByName<MovieClip>("base").getChildAt<MovieClip>(0);
					if(view == null) {
						return;
					}
					view.gotoAndStop(1);
					highlightCoins = null;
				}),
				_PopupCoin(reward, coin, delay)
			);
		}

		IEnumerator _PopupCoin(Reward reward, MovieClip coin, float delay)
		{
			var task = Routine2.Serial();
			var skip = Routine2.Serial();

			// The first popup becomes the skip target right away, so a tap before its tween starts
			// still has something to skip to.
			if(currentSkipTask == null) {
				currentSkipTask = skip;
			}

			var end = new Vector3(coin.x, coin.y, 0);
			// Scale shrinks from 5 to 1 while position moves from (0,-150) to the coin's slot,
			// both over 0.4s after the delay with easeInBack.
			var scaleTween = Tween.Create(5.0f, 1.0f, 0.4f, delay, Easing.easeInBack)
			.OnStart(() =>
			{
				currentSkipTask = skip;
				// 初取得カード、別ロジックで順序制御
				if(reward.Type != RewardType.CARD || !reward.IsFirstAquiredChara)
				{
					DequeueWaitTask(task);
				}

				PreparePopup(reward, coin);
				AudioManager.PlayAudioEvent("sfx_sys010");
				UnityUtils.StartCoroutine(CoinParticle(new Vector2(Screen.width / 2, Screen.height * 0.4f)));
			})
			.OnUpdate(v =>
			{
				coin.scaleX = coin.scaleY = v;
			});

			var moveTween  = new Tween(new Vector3(0.0f, -150.0f, 0.0f), end, 0.4f, delay, Easing.easeInBack)
							.OnUpdate(v =>
							{
								coin.x = v.x;
								coin.y = v.y;
							});

			task.Add(
				Routine2.Serial(
					skipTaskQueue.Count == 0 ? Routine2.Empty() : Routine2.FromEnumerator(WaitPrevTask(task)),
					Routine2.Parallel(
						scaleTween.ToRoutine(),
						moveTween.ToRoutine()
					),
					reward.Type != RewardType.CARD || !reward.IsFirstAquiredChara? Routine2.Empty():
						Routine2.Serial(
							Routine2.Func(() => {
								DequeueWaitTask(task);
								Tween.GlobalPause();
							}),
							Routine2.Wait(0.3f),
							Routine2.Func(() =>
							{
								CreateFirstAquiredView(reward.ID, reward.RarityType, Tween.GlobalResume);
							})
						)
				)
			);

			waitTaskQueue.Enqueue(task);
			// The skip stops the popup, frees the wait queue, snaps the coin into place, reveals
			// it and resumes tweens in case a reveal paused them.
			skip.Add(Routine2.Func(() =>
			{
				task.Stop();
				DequeueWaitTask(task);
				coin.x = end.x;
				coin.y = end.y;
				coin.scaleX = coin.scaleY = 1.0f;
				PreparePopup(reward, coin);
				Tween.GlobalResume();
			}));
			skipTaskQueue.Enqueue(skip);

			return task;
		}

		void DequeueWaitTask(Routine2 task)
		{
			// Removes the task only when it is at the head, so the second call from OnStart and
			// the skip does nothing.
			if(waitTaskQueue.Count > 0 && waitTaskQueue.Peek() == task)
			{
				waitTaskQueue.Dequeue();
			}
		}


		IEnumerator WaitPrevTask(Routine2 task)
		{
			// Polls once per frame until this task reaches the head of the queue.
			while(waitTaskQueue.Peek() != task)
			{
				yield return null;
			}
		}

		void PreparePopup(Reward reward, MovieClip coin)
		{
			var type = reward.Type;
			var rarity = (int)reward.Rarity;
			var coinBase = coin.getChildByName<MovieClip>("base");
			var view = coin.getChildByName<DisplayObject>("canvas");

			// Cards switch to the black base and items keep their item frame, and the canvas art
			// is shown. Removing and re-adding the coin draws it above the other coins.
			coinBase.gotoAndStop(type == RewardType.EVOITEM ? "item"+rarity : "black");
			view.visible = true;
			coinContainer.removeChild(coin);
			coinContainer.addChild(coin);

		}

		void CreateFirstAquiredView(string charaID, RarityType rarity, Action closeCallBack)
		{
			try
			{
				// The camera is found by object name. Any failure is logged and the callback still
				// runs, so paused tweens resume.
				var camera = GameObject.Find("2D Camera Front").GetComponent<MovieClipOverlayCameraBehaviour>();
				var viewContainer = new MovieClip { };
				camera.stage.addChild(viewContainer);
				MainBattleBridge.ShowFirstGetRarityDisplay(viewContainer, charaID, rarity, UniSWFUtils.StageRef, CameraLayer.MAIN_3D_FRONT, CameraLayer.MAIN_3D_BACK, closeCallBack);
			}catch(Exception ex)
			{
				Debug.LogError(ex);
				closeCallBack();
			}
		}
	}
}
