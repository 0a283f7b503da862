/*
 * Static helpers that drive the first-play tutorial overlay as coroutine-style IEnumerator steps
 * composed with Routine2. Each overlay element (hand cursor, title, message, reward, masks, texts,
 * balloon, rings) lives in a static field. A Show step creates, positions and shows an element,
 * and a Remove step runs that element's removal if one exists. OpeningBattleEnd chains these steps
 * with the intro movie and WaitStageTap into one serial sequence and ends with RemoveAllUI.
 * WaitStageTap and OnStageClick share static flags, so only one tap wait should be active at a
 * time.
 */
namespace BraleZo.ReversiD.Tutorial.Presentations {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using BraleZo.ReversiD;
	using BraleZo.ReversiD.Assets;
	using BraleZo.ReversiD.Battles.Views;
	using BraleZo.ReversiD.Bridge;
	using BraleZo.ReversiD.Common;
	using BraleZo.ReversiD.Logger;
	using BraleZo.ReversiD.Tutorial.Views;
	using BraleZo.ReversiD.Utils;
	using pumpkin.display;
	using pumpkin.events;
	using UnityEngine;

	public class FirstPlayUIPresentation
	{
		#region Members

		/// <summary>
		/// Each field holds the single live instance of its element. Show steps call Destroy on the
		/// old instance before creating a new one. Remove steps play the removal but leave the
		/// field set, except RemoveAlphaRect, which also nulls it.
		/// </summary>
		private static HandCursor hand;
		private static HowToBattleTitle title;
		private static HowToMessage message;
		private static RewardDisplay reward;
		private static BlackRect blackRect;
		private static BlackRect alphaRect;
		private static PreparationText preparationText;
		private static RevengeBalloon balloon;

		/// <summary>
		/// Every ring currently on screen. RemovePointer empties this list once their removal
		/// finishes, and both ring Show methods call it first.
		/// </summary>
		private static List<RingPointer> pointers = new List<RingPointer>();
		/// <summary>
		/// Tap-wait state shared by WaitStageTap, which writes it every frame, and OnStageClick,
		/// which clears it.
		/// </summary>
		private static bool isWaitingForStageTap = true;
		private static bool ignoreCharaDetailStatus = false;
		private static bool isShownCharaDetail = false;

		#endregion

		#region Functions

		#region HandCursor

		/// <summary>
		/// 手のアイコンを表示
		/// </summary>
		public static IEnumerator ShowHandCursor(Vector2 targetPos, bool isUp = true, float offset = 0f)
		{
			// Create and Show are separate steps, and the show lambda reads the hand field when it
			// runs, so it picks up the cursor created by the step before it.
			IEnumerator[] procedure = new IEnumerator[]
			{
				Routine2.Func(() =>
				{
					if (hand != null)
					{
						hand.Destroy();
					}
					hand = HandCursor.Create(isUp);
					hand.x = targetPos.x;
					hand.y = targetPos.y;
					hand.SetOffset(offset);
				}),
				// ハンドアイコン表示
				Routine2.Lazy(() => hand.Show())
			};
			return Routine2.Serial(procedure);
		}

		/// <summary>
		/// Places the cursor near the bottom-right corner of the screen and waits 0.5 s before
		/// showing it.
		/// </summary>
		public static IEnumerator ShowHandCursorForFullScreen()
		{
			IEnumerator[] procedure = new IEnumerator[]
			{
				Routine2.Func(() =>
				{
					if (hand != null)
					{
						hand.Destroy();
					}
					hand = HandCursor.Create(true);
					hand.scaleY = hand.scaleX = hand.scaleX * 0.72f;
					// Width is read after the scale is applied on the previous line. For example,
					// with screenWidth 1024 and a hand width of 100, x = 1024 - 50 - 10 = 964.
					hand.x = (UniSWFUtils.StageRef.screenWidth + (hand.width * -0.5f)) - 10f;
					hand.y = (UniSWFUtils.StageRef.screenHeight + (hand.height * -0.5f)) - 20f;
				}),
				Routine2.Wait(0.5f),
				// ハンドアイコン表示
				Routine2.Lazy(() => hand.Show())
			};
			return Routine2.Serial(procedure);
		}

		/// <summary>
		/// Same as ShowHandCursorForFullScreen, except the cursor sits 180 px above the bottom edge
		/// instead of 20.
		/// </summary>
		public static IEnumerator ShowHandCursorForPlayerUI()
		{
			IEnumerator[] procedure = new IEnumerator[]
			{
				Routine2.Func(() =>
				{
					if (hand != null)
					{
						hand.Destroy();
					}
					hand = HandCursor.Create(true);
					hand.scaleY = hand.scaleX = hand.scaleX * 0.72f;
					hand.x = (UniSWFUtils.StageRef.screenWidth + (hand.width * -0.5f)) - 10f;
					hand.y = (UniSWFUtils.StageRef.screenHeight + (hand.height * -0.5f)) - 180f;
				}),
				Routine2.Wait(0.5f),
				// ハンドアイコン表示
				Routine2.Lazy(() => hand.Show())
			};
			return Routine2.Serial(procedure);
		}


		/// <summary>
		/// ハンドカーソルを消す
		/// </summary>
		public static IEnumerator RemoveHandCursor()
		{
			// The null check happens inside the lambda, when the step runs, so the result depends
			// on the field at that moment and not on when the routine was built.
			return Routine2.Lazy(() =>
			{
				if (hand == null)
				{
					return Routine2.Empty();
				}
				return hand.Remove();
			});
		}

		#endregion

		#region HowToBattleTitle

		/// <summary>
		/// TOP画面のタイトルを表示
		/// </summary>
		/// <param name="titleNum">1はよくわかるロナルド TOP、2はバトルの始め方 2_1_03</param>
		public static IEnumerator ShowHowToBattleTitle(int titleNum)
		{
			IEnumerator[] procedure = new IEnumerator[]
			{
				Routine2.Func(() =>
				{
					if (title != null)
					{
						title.Destroy();
					}
					title = HowToBattleTitle.Create(titleNum);
					// The title is centred on the stage. The same centring is used by ShowReward
					// and ShowRevengeBalloon.
					title.x = UniSWFUtils.StageRef.screenWidth / 2f;
					title.y = UniSWFUtils.StageRef.screenHeight / 2f;
				}),
				// タイトル表示
				Routine2.Lazy(() => title.Show())
			};
			return Routine2.Serial(procedure);
		}

		/// <summary>
		/// バトルの始め方のタイトルを消す
		/// </summary>
		public static IEnumerator RemoveHowToBattleTitle()
		{
			return Routine2.Lazy(() =>
			{
				if (title == null)
				{
					return Routine2.Empty();
				}
				return title.Remove();
			});
		}

		#endregion

		#region HowToMessage

		/// <summary>
		/// キャッチコピーを表示
		/// </summary>
		/// <param name="messageID">表示するキャッチコピー。"2_2_01"など</param>
		public static IEnumerator ShowMessage(
			Vector2 targetPos, string messageID, bool usePointer = false, Vector2 pointerOffset = new Vector2())
		{
			IEnumerator[] procedure = new IEnumerator[]
			{
				Routine2.Func(() =>
				{
					if (message != null)
					{
						message.Destroy();
					}
					message = HowToMessage.Create(messageID);
					message.x = targetPos.x;
					message.y = targetPos.y;
					if (usePointer)
					{
						message.AddPointer(pointerOffset);
					}
					// For every message ID except "1_5_2k_2", the message is swapped in display
					// order with the character detail view.
					if (messageID != "1_5_2k_2")
					{
						Overlay2DCamera.SwapDisplay(message, CharaDetail.Instance);
					}
				}),
				// カッコ表示
				Routine2.Lazy(() => message.Show())
			};
			return Routine2.Serial(procedure);
		}

		/// <summary>
		/// キャッチコピーを消す
		/// </summary>
		public static IEnumerator RemoveMessage()
		{
			return Routine2.Lazy(() =>
			{
				if (message == null)
				{
					return Routine2.Empty();
				}
				return message.Remove();
			});
		}

		#endregion

		#region RingPointer

		/// <summary>
		/// リングを表示
		/// </summary>
		public static IEnumerator ShowPointer(Vector2 targetPos, RingPointer.Type type)
		{
			// The local is assigned in the Func step and read by the Show step that follows, so
			// the two steps must stay in this order.
			RingPointer pointer = null;
			return Routine2.Serial(new IEnumerator[]
			{
				// すでに表示されている場合一度消す
				RemovePointer(),
				Routine2.Func(() =>
				{
					pointer = RingPointer.Create(type);
					pointer.x = targetPos.x;
					pointer.y = targetPos.y;
					pointers.Add(pointer);
				}),
				// リング表示
				Routine2.Lazy(() => pointer.Show())
			});
		}

		/// <summary>
		/// バックステージキャラのステータスにに表示
		/// </summary>
		public static IEnumerator ShowPointerATKs()
		{
			IEnumerator[] procedure = new IEnumerator[]
			{
				// すでに表示されている場合一度消す
				RemovePointer(),
				Routine2.Func(() =>
				{
					// Adds one WIDE ring at the global position of each backstage status display.
					// An empty list produces no rings, and the parallel show over it has nothing
					// to run.
					List<BackStageStatusDisplay> statuses = PlayerUI.Instance.StatusDisplays;
					statuses.ForEach((status) =>
					{
						RingPointer pointer = RingPointer.Create(RingPointer.Type.WIDE);
						Vector2 pos = status.GlobalPosition;
						pointer.x = pos.x;
						pointer.y = pos.y;
						pointers.Add(pointer);
					});
				}),
				// リング表示
				Routine2.Lazy(() =>
				{
					// The Select is evaluated when this lambda runs, so it covers every ring added
					// by the step above.
					return Routine2.Parallel(pointers.Select(p => p.Show()));
				})
			};
			return Routine2.Serial(procedure);
		}

		/// <summary>
		/// リングを消す
		/// </summary>
		public static IEnumerator RemovePointer()
		{
			// Checking Count inside the lambda lets callers build this routine before any ring
			// exists.
			return Routine2.Lazy(() =>
			{
				if (pointers.Count == 0)
				{
					return Routine2.Empty();
				}
				// The list is cleared only after all removal animations have finished, so the
				// rings are still referenced while they animate out.
				return Routine2.Serial(new IEnumerator[]
				{
					Routine2.Parallel(pointers.Select(p => p.Remove())),
					Routine2.Func(() => pointers.RemoveAll(p => true))
				});
			});
		}

		#endregion

		#region Reward

		/// <summary>
		/// 報酬のアイコンを表示
		/// </summary>
		public static IEnumerator ShowReward(RewardDisplay.Type type)
		{
			IEnumerator[] procedure = new IEnumerator[]
			{
				Routine2.Func(() =>
				{
					if (reward != null)
					{
						reward.Destroy();
					}
					reward = RewardDisplay.Create(type);
					reward.x = UniSWFUtils.StageRef.screenWidth / 2f;
					reward.y = UniSWFUtils.StageRef.screenHeight / 2f;
				}),
				Routine2.Lazy(() => reward.Show())
			};
			return Routine2.Serial(procedure);
		}

		/// <summary>
		/// 報酬のアイコンを消す
		/// </summary>
		public static IEnumerator RemoveReward()
		{
			return Routine2.Lazy(() =>
			{
			   if (reward == null)
			   {
				   return Routine2.Empty();
			   }
			   return Routine2.Lazy(() => reward.Remove());
			});
		}

		#endregion

		#region BlackRect

		/// <summary>
		/// マスクを表示
		/// </summary>
		private static Tween ShowBlackRect(float feedTime)
		{
			if (blackRect != null)
			{
				blackRect.Destroy();
			}
			blackRect = BlackRect.Create();
			blackRect.alpha = 0f;
			blackRect.visible = true;

			// Fades from fully transparent to fully opaque over feedTime seconds.
			Tween tween = Tween.Create(0f, 1f, feedTime, 0f, Easing.easeInOutExpo);
			tween.OnUpdate((float v) =>
			{
				blackRect.alpha = v;
			});

			return tween;
		}

		/// <summary>
		/// マスクを消す
		/// </summary>
		public static IEnumerator RemoveBlackRect()
		{
			return Routine2.Lazy(() =>
			{
				if (blackRect == null)
				{
					return Routine2.Empty();
				}
				return Routine2.Lazy(() => blackRect.Remove());
			});
		}

		#endregion

		#region AlphaBlackRect

		/// <summary>
		/// マスクを表示
		/// </summary>
		public static void ShowAlphaRect()
		{
			if (alphaRect != null)
			{
				alphaRect.Destroy();
			}
			alphaRect = BlackRect.Create();
			alphaRect.visible = true;
			alphaRect.alpha = 0f;
		}

		/// <summary>
		/// マスクを消す
		/// </summary>
		public static void RemoveAlphaRect()
		{
			// Unlike the other Remove methods, this destroys the rect at once and nulls the field,
			// so a second call does nothing.
			if (alphaRect != null)
			{
				alphaRect.Destroy();
				alphaRect = null;
			}
		}

		#endregion

		#region PreparationText

		/// <summary>
		/// 準備おーけー？テキストを表示
		/// </summary>
		public static IEnumerator ShowPreparationText(int textNum)
		{
			IEnumerator[] procedure = new IEnumerator[]
			{
				Routine2.Func(() =>
				{
					if (preparationText != null)
					{
						preparationText.Destroy();
					}
					preparationText = PreparationText.Create(textNum);
				}),
				// 表示
				Routine2.Lazy(() => preparationText.Show())
			};
			return Routine2.Serial(procedure);
		}

		/// <summary>
		/// 準備おーけー？テキストを消す
		/// </summary>
		public static IEnumerator RemovePreparationText()
		{
			return Routine2.Lazy(() =>
			{
				if (preparationText == null)
				{
					return Routine2.Empty();
				}
				return preparationText.Remove();
			});
		}
		#endregion

		#region RevengeBalloon

		/// <summary>
		/// リベンジゲージ吹き出しを表示
		/// </summary>
		public static IEnumerator ShowRevengeBalloon()
		{
			IEnumerator[] procedure = new IEnumerator[]
			{
				Routine2.Func(() =>
				{
					balloon = RevengeBalloon.Create();
					balloon.x = UniSWFUtils.StageRef.screenWidth / 2f;
					balloon.y = UniSWFUtils.StageRef.screenHeight / 2f;
				}),
				// 表示
				Routine2.Lazy(() => balloon.Show())
			};
			return Routine2.Serial(procedure);
		}

		/// <summary>
		/// リベンジゲージの吹き出しを消す
		/// </summary>
		public static IEnumerator RemoveRevengeBalloon()
		{
			return Routine2.Lazy(() =>
			{
				if (balloon == null)
				{
					return Routine2.Empty();
				}
				return balloon.Remove();
			});
		}

		#endregion

		#region RectMask

		/// <summary>
		/// 背景にマスクを表示（盤面の個数で表示）
		/// </summary>
		public static IEnumerator SetMaskByCell(List<ILocation> cellLocs)
		{
			// Requires at least two cell locations, because indexes 0 and 1 are read without a
			// check. The third and fourth are optional and passed as null when absent, and entries
			// after the fourth are ignored.
			IEnumerator[] procedure = new IEnumerator[]
			{
				// マスクの枠の位置を設定
				Routine2.Func(() =>
				{
					GameBoardCellView targetCell1 = GameBoardView.Instance.GetCellByLocation(cellLocs[0]);
					GameBoardCellView targetCell2 = GameBoardView.Instance.GetCellByLocation(cellLocs[1]);
					GameBoardCellView targetCell3 = cellLocs.Count <= 2 ? null : GameBoardView.Instance.GetCellByLocation(cellLocs[2]);
					GameBoardCellView targetCell4 = cellLocs.Count <= 3 ? null : GameBoardView.Instance.GetCellByLocation(cellLocs[3]);
					RectMaskView.CreateMask(null, 11, 0.02f);
					RectMaskView.SetAlpha(0);
					RectMaskView.SetMaskByCellViews(targetCell1, targetCell2, targetCell3, targetCell4);
				}),
				// マスクを表示
				Tween.Create(0f, 0.6f, 0.2f, 0f, Easing.easeInOutExpo)
					.OnUpdate((v) =>
					{
						RectMaskView.SetAlpha(v);
					}
				).ToRoutine()
			};
			return Routine2.Serial(procedure);
		}

		/// <summary>
		/// 背景にマスクを表示
		/// </summary>
		public static IEnumerator SetMaskByRect(Rect rect, Rect? rect2 = null, bool useRoundCorner = true)
		{
			IEnumerator[] procedure = new IEnumerator[]
			{
				// マスクの枠の位置を設定
				Routine2.Func(() =>
				{
					// useRoundCorner chooses between 0.02 and 0 for the third CreateMask argument.
					// SetMaskByCell always passes 0.02.
					RectMaskView.CreateMask(null, 11, useRoundCorner ? 0.02f : 0f);
					RectMaskView.SetAlpha(0);
					RectMaskView.SetMaskByRect(rect, rect2);
				}),
				// マスクを表示
				Tween.Create(0f, 0.6f, 0.2f, 0f, Easing.easeInOutExpo)
					.OnUpdate((v) =>
					{
						RectMaskView.SetAlpha(v);
					}
				).ToRoutine()
			};
			return Routine2.Serial(procedure);
		}

		/// <summary>
		/// 背景のマスクを消す
		/// </summary>
		public static IEnumerator RemoveMask()
		{
			// The fade runs first and RemoveMask is called only after it ends, so the mask stays
			// while it fades out.
			IEnumerator[] procedure = new IEnumerator[]
			{
				Tween.Create(0.6f, 0f, 0.2f, 0f, Easing.easeInOutExpo)
					.OnUpdate((v) =>
					{
						RectMaskView.SetAlpha(v);
					}
				).ToRoutine(),
				Routine2.Func(() =>
				{
					RectMaskView.RemoveMask();
				})
			};
			return Routine2.Serial(procedure);
		}

		#endregion

		/// <summary>
		/// Every routine in this array is built when the method is called. The Show and Remove
		/// bodies read the static fields only when they run, so the three
		/// ShowHandCursorForFullScreen steps each replace the cursor left by the step before. The
		/// sequence is: intro movie, log calls, BGM, then preparation text, star reward, gold
		/// reward and second text, each held until a stage tap. It ends by removing everything,
		/// including the black rect left by CreateStoryView.
		/// </summary>
		public static IEnumerator OpeningBattleEnd()
		{
			IEnumerator[] procedure = new IEnumerator[]
			{
				// プレゼンテーション開始
				CreateStoryView(),
				// 再協議ログAPI
				MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.INTRO_END, true),
				// AD用スキップログ送信
				Routine2.Func(() =>
				{
					AdLogger.SendCompleteHowToBattle();
				}),
				Routine2.Func(() =>
				{
					AudioUtils.PlayBGM("mus014");
				}),
				Routine2.Wait(0.7f),
				ShowPreparationText(1), // 準備おーけーテキストを表示
				ShowHandCursorForFullScreen(), // ハンドカーソルを表示
				WaitStageTap(),
				Routine2.Parallel(RemovePreparationText(), RemoveHandCursor()),
				Routine2.Parallel(
					Routine2.Then(0.3f, Routine2.Func(() =>
					{
						// Inside the Parallel, this sound plays 0.3 s after the reward starts
						// showing.
						AudioManager.PlayAudioEvent("sfx_sys030");
					})),
					ShowReward(RewardDisplay.Type.STAR)
				),
				ShowHandCursorForFullScreen(),
				WaitStageTap(),
				Routine2.Parallel(RemoveReward(), RemoveHandCursor()),
				Routine2.Parallel(
					Routine2.Then(0.3f, Routine2.Func(() =>
					{
						AudioManager.PlayAudioEvent("sfx_sys030");
					})),
					ShowReward(RewardDisplay.Type.GOLD)
				),
				ShowHandCursorForFullScreen(),
				WaitStageTap(),
				Routine2.Parallel(RemoveReward(), RemoveHandCursor()),

				ShowPreparationText(2), // とりあえず具体的に教えて！を表示
				ShowHandCursorForFullScreen(),
				WaitStageTap(),

				// 全部消す
				RemoveAllUI()
			};
			return Routine2.Serial(procedure);
		}

		/// <summary>
		/// プレゼンテーションを表示
		/// </summary>
		private static IEnumerator CreateStoryView()
		{
			// This is an iterator, so nothing is loaded until the routine is stepped. The
			// frame-by-frame wait ends when both SWFs have finished loading.
			AssetBundleSearchAssetsOperation op = LinkageSWF.LoadSwfs(
				LinkageSWF.BATTLE_FIRSTPLAY_MOV, LinkageSWF.INTRO_TEXT
			);
			while (op.keepWaiting)
			{
				yield return null;
			}
			MovieClip mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY_MOV, "scene4");
			MovieClip mcText = LinkageSWF.CreateMovieClip(LinkageSWF.INTRO_TEXT, "scene4_txt");
			DisplayObject text1 = mcText.getChildByName("txt1");
			DisplayObject text2 = mcText.getChildByName("txt2");
			// Both text lines start transparent and are faded in one after the other below.
			text1.alpha = 0;
			text2.alpha = 0;

			// bgmを止める
			CustomYieldInstruction responseStop = AudioUtils.StopBGM();
			while (responseStop.keepWaiting)
			{
				yield return null;
			}
			// UniSWFに追加
			UniSWFUtils.AddToDisplayList(mc, false, Layer.OVERLAY);
			UniSWFUtils.AddToDisplayList(mcText, false, Layer.OVERLAY);
			// swf座標合わせ
			float scale = LayoutUtils.STAGE_H / 1536f;
			mc.scaleY = mc.scaleX = scale;
			mc.x = LayoutUtils.STAGE_W / 2f;
			Vector2 screen_offset = new Vector2(Screen.width / 2f, Screen.height / 2f);
			mcText.x = screen_offset.x;
			mcText.y = screen_offset.y;
			mcText.scaleY = mcText.scaleX = LayoutUtils.STAGE_W / 1024f;

			// 音鳴らす
			AudioManager.PlayAudioEvent("jingle005");
			// The realtime waits are not affected by Time.timeScale. After the jingle, the
			// sequence runs 1.7 s, narration and text 1, 1.8 s, text 2, 5.9 s, then a 3 s fade to
			// black, about 12.4 s in all.
			yield return new WaitForSecondsRealtime(1.7f);
			AudioManager.PlayAudioEvent("na4");

			Tween tween_text1 = Tween.Create(0f, 1f, 0.7f, 0f, Easing.easeInOutExpo)
				.OnUpdate((v) =>
				{
					text1.alpha = v;
				}
			);
			tween_text1.Play();

			yield return new WaitForSecondsRealtime(1.8f);
			Tween tween_text2 = Tween.Create(0f, 1f, 0.7f, 0f, Easing.easeInOutExpo)
				.OnUpdate((v) =>
				{
					text2.alpha = v;
				}
			);
			tween_text2.Play();
			yield return new WaitForSecondsRealtime(5.9f);
			Tween tween_alpha = ShowBlackRect(3f);
			tween_alpha.Play();
			// The clips are removed and the SWFs unloaded only after the screen is fully black.
			// The black rect itself stays on screen.
			while (tween_alpha.IsPlaying)
			{
				yield return null;
			}

			// UniSWFから消す
			UniSWFUtils.RemoveFromDisplayList(mc);
			UniSWFUtils.RemoveFromDisplayList(mcText);
			// swfをアンロード
			LinkageSWF.UnloadSwfs(LinkageSWF.BATTLE_FIRSTPLAY_MOV, LinkageSWF.INTRO_TEXT);
		}

		/// <summary>
		/// ステージのタップを待つ
		/// </summary>
		public static IEnumerator WaitStageTap(bool ignoreCharaDetail = false)
		{
			// Resets the shared flags, shows the transparent rect and registers OnStageClick. The
			// loop then polls each frame until OnStageClick clears isWaitingForStageTap.
			UniSWFUtils.StartInteraction();
			isWaitingForStageTap = true;
			ignoreCharaDetailStatus = ignoreCharaDetail;
			isShownCharaDetail = false;
			ShowAlphaRect();
			UniSWFUtils.StageRef.addEventListener(MouseEvent.CLICK, OnStageClick);

			while (isWaitingForStageTap)
			{
				// This is set again on every frame in which the character detail is showing. A
				// click that OnStageClick swallows while the detail is still up is therefore
				// followed by another swallowed click.
				if (CharaDetail.IsShow)
				{
					isShownCharaDetail = true;
				}
				yield return new WaitForEndOfFrame();
			}

			RemoveAlphaRect();
			UniSWFUtils.StopInteraction();
		}

		private static void OnStageClick(CEvent e)
		{
			// Unless ignoreCharaDetail was passed, the first click after the character detail has
			// been seen only clears the flag. For example, if the detail opens and closes with no
			// stage click, the next click is swallowed and the one after it ends the wait.
			if (isShownCharaDetail && !ignoreCharaDetailStatus)
			{
				// キャラ詳細が返ってきた時のために処理を終える前に消しておく
				isShownCharaDetail = false;
				return;
			}

			// The listener is removed only when the tap counts, so swallowed clicks keep it
			// registered for the next click.
			UniSWFUtils.StageRef.removeEventListener(MouseEvent.CLICK, OnStageClick);
			AudioManager.PlayAudioEvent("sfx_sys002");
			isWaitingForStageTap = false;
			isShownCharaDetail = false;
		}

		/// <summary>
		/// 表示されているばべるを全て削除
		/// </summary>
		public static IEnumerator RemoveAllUI()
		{
			// All removals start together. The alpha rect is destroyed immediately, while each
			// Remove step checks its own field when it runs. The fields other than alphaRect keep
			// their references, and the next Show of that element destroys them.
			return Routine2.Parallel(
				Routine2.Func(() => RemoveAlphaRect()),
				RemoveMask(),
				RemoveHandCursor(),
				RemoveMessage(),
				RemovePointer(),
				RemoveBlackRect(),
				RemovePreparationText(),
				RemoveRevengeBalloon(),
				RemoveReward()
			);
		}

		#endregion
	}
}
