/*
 * Runs the end-of-battle phase. An invalid battle only shows an error dialog and then leaves for
 * the title or the main screen. Otherwise Start counts KPI, settles the result, records a recovery
 * snapshot and battle records, then picks one ending sequence by game mode and runs it as a
 * coroutine. Each sequence is built from Routine2 steps: clean the board, show the result banner
 * and boss lines, call the progress and regist APIs, show the clear view and wait for a tap. It
 * then retries, moves to the next or extra battle, or returns to Main. The tap handler, API
 * callbacks and later Lazy steps share the flags, views and campaign tasks held in fields.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Chat;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Presentations.Pieces;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Stages;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Tutorial.Presentations;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Campaign;
using BraleZo.ReversiD.Meta;
using static BraleZo.ReversiD.Utils.Routine2;

namespace BraleZo.ReversiD.Battles.Models
{
	// 状態クラス 戦闘終了
	public class BattleEndState : BattleState, IBattleState
	{
		/// <summary>
		/// Set only by MouseEventHandler when btn_retry is tapped. Lazy steps read it after
		/// WaitTapClearView to choose RetryProcess instead of registering the result.
		/// </summary>
		private bool IsRetry = false;
		/// <summary>
		/// Loop flag for WaitTapClearView. Tapping an exit button or pressing the hardware back key
		/// clears it.
		/// </summary>
		private bool IsWaiting = false;
		private BattleResultView resultView = null;
		/// <summary>
		/// The sequence started in Start. API failure callbacks stop it before returning to main,
		/// so no later step of the sequence runs.
		/// </summary>
		private Routine2 EndingTask = null;
		/// <summary>
		/// Filled by the PvP regist success callback and run by a later Lazy step. In the recovery
		/// path it falls back to BattleTransition's task when null.
		/// </summary>
		private IEnumerator PvPCampaingTask = null;
		/// <summary>
		/// Filled by the quest regist callback and run in QuestEndProcess. It is nulled by
		/// BackToBattle and Dispose.
		/// </summary>
		private IEnumerator CampaingTask = null;
		/// <summary>
		/// Realtime at which the first-play boss voice starts. WaitToSpeak measures elapsed time
		/// from here.
		/// </summary>
		private float playStartTime;

		/// <summary>
		/// Either the PvP result view or a BattleClearView. WaitTapClearView casts it to
		/// EventDispatcher, so it must already exist by then.
		/// </summary>
		private IDisplay clearView = null;

		public BattleEndState(BattleMain main, BattleSnapShoot recoveryInfo = null) : base(main, recoveryInfo) {}

		/// <summary>
		/// Static hook given the first-time reward label location of a BattleClearView. Dispose
		/// resets it to null, so it must be set again for each battle.
		/// </summary>
		public static Func<Vector2, IEnumerator> ExtraEndingTask
		{
			get; set;
		}

		/// <summary>
		/// Disconnects are ignored once the battle has ended.
		/// </summary>
		internal override void Disconnect(string message = null) { }

		#region IBattleState
		public override void Start()
		{
			// リトライしても良いか
			if(_gameMaster.Battle.IsInvalidBattle)
			{
				// Only quest mode records an END snapshot marked NOUSE_HISTORY before the error
				// dialog.
				if( ApplicationSettings.IsGameModeQuest == true )
				{
					// リカバリー情報を作成
					_snapshoot.RecordSnapshoot(State.END, _gameMaster, RecoveryState.NOUSE_HISTORY, true, true);
				}

				MainBattleBridge.HideLoading();
				// When the dialog closes, it returns to the title if the battle failed to start,
				// otherwise to main. The return below skips all ending work.
				MainBattleBridge.CreateCommonDialog(
					_gameMaster.Battle.Error.Message,
					(a, b) => {
					if(_gameMaster.Battle.IsBattleStartFailed)
						BackToTitle();
					else
						BackToMain();
				},
					"閉じる");
				return;
			}

			// カウントする
			var battleKPI = _gameMaster.BattleKPI;
			// Corners are counted before the result is settled, so the KPI reflects the final
			// board.
			if(battleKPI != null)
				battleKPI.CountAquiredCorners(_gameMaster.Board, _gameMaster.PlayersRegion);

			// 結果が決まっていないとき
			if(_gameMaster.Battle.Result == BattleResult.UNKNOWN)
				_gameMaster.UpdateBattleResult();

				// リカバリー情報を作成
			if(_gameMaster.Battle.Result != BattleResult.UNKNOWN &&
				_gameMaster.Battle.Result != BattleResult.NOGAME &&
				IsRecovering == false)
			{
				// Skipped for UNKNOWN or NOGAME results and during recovery, because recovery
				// resumes from an END record that already exists.
				_snapshoot.RecordSnapshoot(State.END, _gameMaster, RecoveryState.NORMAL_RECOVERING, true, true);
			}

			// 戦闘記録を更新
			if(_gameMaster.BattleRecords != null)
			{
				// The game result is set on the records before they are sent.
				_gameMaster.BattleRecords.SetGameResult(_gameMaster);
				MainBattleBridge.SendBattleRecords(_gameMaster.BattleRecords);
			}

			// 指定したオーナーを抑制(ナナシをここでは止める)
			PieceInteractionProxy.Instance.EndGameState();

			// キャラ詳細を閉じる
			CharaDetailPresentation.Hide();

			// プールをクリア
			BattleWarmup.ClearPoolByBattleId_forCharaAndParticles(_gameMaster.Battle.BattleID);

			// HPアニメーション(リカバリー中は以前に行われているので省略)
			if(IsRecovering == false)
			{
				// 相手のHPアニメーション
				ExtraHPAnimation();
			}


			// Mode priority is PvP, then quest or how-to (both use QuestEndTask), then first play.
			// Any other mode goes straight back to main.
			EndingTask = ApplicationSettings.IsGameModePvP ?
				PvPEndTask() :
				(ApplicationSettings.IsGameModeQuest || ApplicationSettings.IsGameModeHowToBattle) ?
					QuestEndTask() :
					ApplicationSettings.IsGameModeFirstPlay ? FirstPlayEndTask() :
					Func(BackToMain);

			// Start returns at once; the chosen sequence runs frame by frame.
			UnityUtils.StartCoroutine(EndingTask);
		}

		/// <summary>
		/// HPアニメーション
		/// </summary>
		private void ExtraHPAnimation()
		{
			// Without a game master or board there is nothing to animate.
			if(_gameMaster == null)
				return;

			if(_gameMaster.Board == null)
				return;

			// 敵味方判定
			IBattleUI extraAnimation = null;
			// When one colour completely occupies the board, the other side's HP bar drains to
			// zero. For example, if black occupies everything and the player is black, EnemyUI
			// drains. If neither colour is complete, no bar animates.
			if(_gameMaster.Board.CompleteOccupation(Region.BLACK) == true)
				extraAnimation = (_gameMaster.PlayersRegion == Region.BLACK) ? (IBattleUI)EnemyUI.Instance : (IBattleUI)PlayerUI.Instance;
			else if(_gameMaster.Board.CompleteOccupation(Region.WHITE) == true)
				extraAnimation = (_gameMaster.PlayersRegion == Region.WHITE) ? (IBattleUI)EnemyUI.Instance : (IBattleUI)PlayerUI.Instance;

			if(extraAnimation != null)
				UnityUtils.StartCoroutine(extraAnimation.Hpbar.TransitionToZero());
		}

		/// <summary>
		/// A GIVEUP result only calls progress and regist, disposes NPC chat and returns to main,
		/// with no result view.
		/// </summary>
		private Routine2 QuestEndTask() {
			// バトル挑戦放棄の場合
			if(_gameMaster.Battle.Result == BattleResult.GIVEUP)
			{
				return Serial(CallAPI(), Func(NPCChatProxy.Instance.Dispose), Func(BackToMain));
			}

			// Win, lose and clear are chosen when the sequence is built. The extra-battle check is
			// wrapped in Lazy because CallProgress's callback sets the extra battle only after
			// that API call has run.
			return Serial(
					  CleanBattleUI(),
					  Parallel(
						AddResultView(),
						// キャラ切り替えモーション
						BossAnimation(),
						(_gameMaster.Battle.IsLose || _gameMaster.Battle.IsClear) ? ChatPresentation.Instance.ShowNPCChat(_gameMaster) : Empty()
					  ),
					  // ボスセリフ
					  BossSerif(),
					  Func(NPCChatProxy.Instance.Dispose),
					  (_gameMaster.Battle.IsWin || _gameMaster.Battle.IsClear) ? Func(() => BattleKPI.AddBattleKPI(_gameMaster.Battle.BattleID, _gameMaster.BattleKPI)) : Empty(),
					  // 勝利
					  _gameMaster.Battle.IsWin ? Serial(
						Func(()=>{
						// On a win between waves, the banner is removed and the indicator shown
						// before the APIs are called.
						RemoveResultView();
						ApplicationUtils.ShowIndicator(0);
					   }),
						CallAPI(),
						Func(()=>{
						// Advancing to the next battle must come before BackToBattle switches the
						// state to START_UP.
						_gameMaster.Battle.NextBattle();
						BackToBattle();
						 })
					  ) :
					  _gameMaster.Battle.IsLose ? Serial(
						IsRecovering == true ? BattleAudioBank.LoadBasicBank() : Empty(),
						PrepareClearView(),
						CallProgress(),
						PvERegisterTask()
					  ) :
					  // 全クリ
					  _gameMaster.Battle.IsClear ? Serial(
						IsRecovering == true ? BattleAudioBank.LoadBasicBank() : Empty(),
						PrepareClearView(),
						CallProgress(),
						Lazy(() => _gameMaster.HasExtraBattle ? ExtraBattleTask() : Serial(
							CallRegist(),
							PvERegisterTask()
						))
					  ) : Empty()
					);
		}

		/// <summary>
		/// Loads end bundles, preloads reward characters on clear, shows the clear view and waits
		/// for a tap. A loss registers only if the player does not retry. A clear has already
		/// registered before reaching here, so it is not registered twice.
		/// </summary>
		private Routine2 PvERegisterTask()
		{
			return Serial(
				BattleWarmup.InitializeSwfBundles_BattleEnd(_gameMaster.Battle.IsLose, _gameMaster.Battle.IsRetryEnable),
				_gameMaster.Battle.IsClear ? PreloadRewardCharas() : Empty(),
				ShowClearView(),
				WaitTapClearView(),
				Lazy(()=> IsRetry ? RetryProcess() : Serial(
					_gameMaster.Battle.IsLose ? CallRegist() : Empty(),
					QuestEndProcess()
				))
			);
		}

		/// <summary>
		/// Shown when the progress API reports an extra battle. It makes sure the object pool is
		/// initialized, plays the extra-battle wave display with its sound, then asks whether to
		/// take on the hidden battle.
		/// </summary>
		private IEnumerator ExtraBattleTask()
		{
			UniSWFUtils.StartInteraction();
			if (BattleObjectPool.IsInitialized == false)
			{
				UnityUtils.StartCoroutine(BattleObjectPool.Initialize(_gameMaster.BattleEnv.Waves, ApplicationSettings.IsGameModePvP == false));
				// Polls once per frame until the pool finishes initializing.
				while (BattleObjectPool.IsInitialized == false)
				{
					yield return null;
				}
			}
			var waveDisp = new WaveDisplay(WaveDisplayType.EXTRA_BATTLE, () =>
			{
				AudioManager.PlayAudioEvent(this._gameMaster.ExtraBattle.SE);
			});
			while (waveDisp.IsPlaying == true)
			{
				yield return null;
			}
			var extraBattle = _gameMaster.ExtraBattle;
			var alert = MainBattleBridge.ImageLinkAlert("隠しバトル出現！", extraBattle.HTMLText, extraBattle.BannerURL, "dummyText", "挑戦", "やめる", (sender, index) =>
			{
				UniSWFUtils.StopInteraction();
				var cancel = false;
				// The extra battle needs more enemy decks than battleEnv.Waves. For example, with
				// Waves 3 and only 3 decks the choice is forced to cancel.
				var waveLength = DeckRegistry.Instance.EnemysDecks.Count;
				var battleEnv = _gameMaster.BattleEnv;

				if (waveLength <= battleEnv.Waves)
				{
					Debug.LogErrorFormat("apiはエクストラバトルがあると返したが敵のデッキが存在しない: 現在のWave{0} 敵デッキ数:{1}", this._gameMaster.Battle.BattleID, waveLength);
					cancel = true;
				}
				else if (sender.IsSelectPositive == false)
				{
					cancel = true;
				}
				// A cancel, or too few enemy decks, falls back to the normal clear flow: register
				// the clear, then PvERegisterTask, as a separate coroutine.
				if (cancel == true)
				{
					UnityUtils.StartCoroutine(Serial(
						CallRegist(),
						PvERegisterTask()
					));
				}
				else
				{
					// The environment switches first, then a NEXT_BATTLE_RECOVERING snapshot is
					// taken, then the battle switches, so recovery restarts inside the extra
					// battle.
					_gameMaster.BattleEnv.StartExtraBattle();
					_snapshoot.RecordSnapshoot(State.START_QUEST, _gameMaster, RecoveryState.NEXT_BATTLE_RECOVERING, true, false);
					_gameMaster.Battle.StartExtraBattle();
					// The stage name is updated only when not recovering.
					if (IsRecovering == false)
					{
						var enemyUI = (EnemyUI)EnemyUI.Instance;
						enemyUI.StageName = this._gameMaster.StageNameText;
					}
					BackToBattle();
				}
			});
			alert.ShowAt(UniSWFUtils.StageRef, "sfx_sys005");

			// Waits 10 frames after showing the alert before removing the wave display.
			for (var frm = 0; frm < 10; frm++)
			{
				yield return null;
			}
			waveDisp.Destroy();
		}

		/// <summary>
		/// Intro battle ending. After the boss lines it fades to white over 0.7 s, sends the intro
		/// log, tears down chat, atlases, pools, world, both UIs and sound effects. It then fades
		/// out while the opening end UI plays, and returns to main.
		/// </summary>
		private Routine2 FirstPlayEndTask()
		{
			return Serial(
					CleanBattleUI(),
					Parallel(
						AddResultView(),
						// キャラ切り替えモーション
						BossAnimation()
					),
					// ボスセリフ
					BossSerif(),
					Func(() => MainBattleBridge.FadeInWhiteOverlay(0.7f, null)),
					Wait(0.7f),
					MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.INTRO_BATTLE_END, false),
					Func(()=> {
						NPCChatProxy.Instance.Dispose();
						PieceAtlas.DestroyAtlases();
						BattleObjectPool.Destroy();
						BattleWarmup.ClearPool();
						WorldScene.DestroyWorld();
						UniSWFUtils.RemoveFromDisplayList(PlayerUI.Instance as DisplayObject);
						UniSWFUtils.RemoveFromDisplayList(EnemyUI.Instance as DisplayObject);
						AudioUtils.StopSE();
					}),
					Parallel(
						Func(() => MainBattleBridge.FadeOutWhiteOverlay(0.7f, null)),
						Lazy(FirstPlayUIPresentation.OpeningBattleEnd)
					),
					Func(BackToMain)
				);
		}

		/// <summary>
		/// In recovery, the banner and boss steps were already seen, so it reloads audio and
		/// bundles and jumps straight to the clear view.
		/// </summary>
		private Routine2 PvPEndTask() {
			if(IsRecovering == true)
			{
				return Serial(
					BattleAudioBank.LoadBasicBank(),
					BattleWarmup.InitializeSwfBundles_PvPEnd(),
					ShowClearView(),
					Func(()=> {
						// The transition status and PvP snapshot are cleared before the tap wait.
						// A NOGAME result also saves its number.
						BattleTransition.Instance.ResetStatus();
						BattleSnapShoot.DeletePvPSnapShoot();
						if(_gameMaster.Battle.Result == BattleResult.NOGAME)
							_gameMaster.Battle.SaveLastNoGameNo();
					}),
					WaitTapClearView(),
					Lazy(() => PvPCampaingTask ?? BattleTransition.Instance.PvPCampaingTask),
					// 開通ヒーキャラ機能(自分から送った時)
					_gameMaster.Battle.Result != BattleResult.NOGAME ? ApplyHelperAsFriend() : Empty(),
					CleanBattleParticles(),
					Func(()=>{
						// Snapshot mode returns to RECORD before leaving for main.
						_snapshoot.Mode = SnapShootMode.RECORD;
						ChatPresentation.Instance.Destroy();
						ApplicationSettings.GameMode = GameMode.PVP;
						BackToMain();
					})
				);
			}

			// Normal PvP: stops status checks, plays the result, chat and grace period together,
			// then registers the result before showing the clear view.
			return Serial(
				Func(PvP.Instance.StopPvPStatusCheck),
				  CleanBattleUI(),
				  Parallel(
					AddResultView(),
					// キャラ切り替えモーション
					BossAnimation(),
					// チャット演出中はボスのセリフを表示しない為に演出終了を遅らせる処理を投げ込む。
					GracePeriodForChatPresentation(),
					ChatPresentation.Instance.ShowNPCChat(_gameMaster)
				  ),
				// 勝敗結果登録
				CallAPI(),
				PrepareClearView(),
				BattleWarmup.InitializeSwfBundles_PvPEnd(),
				Func(()=>{
					// Chat is destroyed before the clear view appears.
					ChatPresentation.Instance.Destroy();
				}),
				ShowClearView(),
				WaitTapClearView(),
				// キャンペーンを作る
				Lazy(()=>{
					// Read lazily because the regist callback assigns the campaign only after
					// CallAPI runs.
					return PvPCampaingTask;
				}),
				// 開通ヒーキャラ機能(自分から送った時)
				ApplyHelperAsFriend(),
				CleanBattleParticles(),
				Func(()=>{
					// PvP and chat objects are torn down only after the campaign and friend steps
					// have finished.
					NPCChatProxy.Instance.Dispose();
					PvP.Instance.Destroy();
					ApplicationSettings.GameMode = GameMode.PVP;
					ChatPresentation.Instance.Destroy();
					BackToMain();
				})
			);
		}

		/// <summary>
		/// Duplicate reward card ids are collapsed before preloading. The size key is "Main" on
		/// tablets and "512" otherwise.
		/// </summary>
		private IEnumerator PreloadRewardCharas()
		{
			if(_gameMaster.RewardRegistry == null)
			{
				Debug.LogError("RewardRegistryがnull");
				yield break;
			}

			var charaIds = _gameMaster.RewardRegistry.RewardCards.Select(card => card.Id).Distinct().ToList();
			yield return AssetBundleUtils.PreloadCharas(charaIds, UnityUtils.IsTablet ? "Main" : "512", true);
		}

		/// <summary>
		/// Runs inside the result Parallel so the group lasts at least 3 s while chat plays. It
		/// then hides the stamp view and destroys the touch mediator.
		/// </summary>
		private IEnumerator GracePeriodForChatPresentation()
		{
			return Serial(
				Wait(3),
				Lazy(ChatPresentation.Instance.HideStampView),
				Func(TouchEventMediator.Instance.Destroy)
			);
		}

		/// <summary>
		/// Runs the achievement task, campaign, friend request and particle unload. Only a clear
		/// with CanClearCount present and at most 1 (for example 1, but not null or 2) resets the
		/// battle and marks VS_CPU_EVENT before returning to main.
		/// </summary>
		private IEnumerator QuestEndProcess()
		{
			return Serial(
				MainBattleBridge.ArcievementTask ?? Empty(),
				Lazy(() => CampaingTask ?? Empty()),
				ApplyHelperAsFriend(),
				CleanBattleParticles(),
				// < 増築画面遷移用追加
				_gameMaster.Battle.IsClear && _gameMaster.Battle.CanClearCount.HasValue && _gameMaster.Battle.CanClearCount <= 1
					? Func(()=>
				{
					// 増築にジャンプする際に、初めから画面を作り直すことで
					// 実現するためバトル状態をリセットする（クエスト増築はリロードしな
					// いため）
					MainBattleBridge.CallResetBattleJustBefore();

					// vsCPUEvent用の情報を格納
					MainBattleBridge.SetBattleToMain(Common.BattleToMain.VS_CPU_EVENT);
				}) :
				Empty(),
				Func(BackToMain)
				);
		}

		/// <summary>
		/// Only resets the opponent's expanded HP and starts the continue-item purchase.
		/// ConsumeStarDust's callbacks decide whether the battle restarts.
		/// </summary>
		private IEnumerator RetryProcess()
		{
			return Func(()=>{
			   _gameMaster.OpponentsDeck.ResetExpandedHP();

			   ConsumeStarDust();
			});
		}
		#endregion

		#region TearDown
		/// <summary>
		/// Restores the device sleep timeout when leaving this state.
		/// </summary>
		public override void TearDown()
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}
		#endregion

		/// <summary>
		/// 盤面情報を削除 : BattleAllParticleDeactivate()の役割
		/// </summary>
		private IEnumerator CleanBattleUI()
		{
			// Skipped for simulations and during recovery, where the remaining board display is
			// still needed.
			if(PvP.Instance.IsSimulation == true)
				yield break;

			if(IsRecovering == true) // リカバリー時はリメイン時の画面を出すためここで除去しない
				yield break;
			
			SkillDisplayPresentation.Destroy();
			PlayerUI.Instance.Icon_status.Clear();
			EnemyUI.Instance.Icon_status.Clear();
			EnemyUI.Instance.RemoveBackStagePieceAll();
			AuraDisplay.DestroyAll();
			ConfusionDisplay.DestroyAll();

			ChargePresentation.ClearChargeEffect();
			CursePresentation.ClearAll();

			// Yields one frame after destroying effects so the removal takes effect before the
			// next step.
			ParticleManager.Instance.DestroyActiveBoardParticleAll();

			yield return null;
		}

		/// <summary>
		/// パーティクルアセットバンドルの解放（戦闘開始時にロード）
		/// </summary>
		/// <returns></returns>
		private IEnumerator CleanBattleParticles()
		{
			// Releases the particle bundle loaded at battle start. It runs near the end of the PvP
			// and quest flows.
			AssetBundleUtils.UnloadBattleParticle();

			yield return null;
		}

		/// <summary>
		/// ボスのセリフ
		/// </summary>
		protected override IEnumerator BossSerif()
		{
			// リカバリー中は飛ばす
			if(IsRecovering == true)
				return Empty();

			// PvPの時は飛ばす
			if(ApplicationSettings.IsGameModePvP == true)
				return Empty();

			// Line selection order: how-to lines first, then extra-battle lines when one is
			// pending, else normal post-battle lines for the result.
			var battleResult = _gameMaster.Battle.Result;
			var bossSerifs = _gameMaster.BattleEnv.BossSerif;
			var bossSerif = ApplicationSettings.IsGameModeHowToBattle ? bossSerifs.GetHowToBattleSerifAfter(battleResult) : _gameMaster.HasExtraBattle ? bossSerifs.GetSerifExtraAfter(battleResult) : bossSerifs.GetSerifAfter(battleResult);

			// No lines means no balloon is created.
			if(bossSerif.Length == 0)
				return Empty();

			// The balloon starts hidden and appears after 0.5 s, at the same moment the result
			// banner is removed.
			var balloon = EnemyBalloon.Create();
			balloon.visible = false;

			// Each line entry becomes one Parallel of adding text, running its boss action,
			// showing it and waiting for a tap. The entries play in order, with interaction
			// enabled only during the dialogue.
			return Serial(
				Wait(0.5f),
				Func(()=>{
					// BossAnimation で実行されるのを遅らせる
					RemoveResultView();
					balloon.visible = true;
					UniSWFUtils.StartInteraction();
					// In first play, the voice starts here and its start time is saved for
					// WaitToSpeak.
					if(ApplicationSettings.IsGameModeFirstPlay)
					{
						AudioManager.PlayAudioEvent("sfx_btl1001");
						playStartTime = Time.realtimeSinceStartup;
					}
				}),
				// BOSSのセリフを会話回数に応じて表示させる
				Serial(
					(from serif in bossSerif
					 select Parallel(
						 balloon.AddBalloon(new List<string>(serif.Value.Split('\n'))),
						 Lazy(() => BossAction.DoExec(serif.Action)),
						 balloon.ShowNext(),
						 balloon.WaitTap()
					 )
					).Cast<IEnumerator>().ToArray()
				),
				Func(UniSWFUtils.StopInteraction),
				balloon.Dispose(),
				ApplicationSettings.IsGameModeFirstPlay ? WaitToSpeak(6F) : Empty()
			);
		}

		/// <summary>
		/// Waits until waitTime seconds have passed since playStartTime. For example, with 6 s and
		/// lines that took 4 s, it waits about 2 s more. If the time has already passed, it
		/// finishes at once.
		/// </summary>
		private IEnumerator WaitToSpeak(float waitTime)
		{
			while(waitTime > Time.realtimeSinceStartup - playStartTime)
			{
				yield return null;
			}
		}

		/// <summary>
		/// ボスの退場(仮)
		/// </summary>
		private IEnumerator BossAnimation()
		{
			var boss = GetBossCard();
			// Clear maps to lostAsEnemy, any non-win to wonAsEnemy, a win on the last wave to
			// lostAsEnemy, and other wins play no voice. First play never plays it. A PvP win also
			// runs the boss DIE action.
			var voiceType = _gameMaster.Battle.IsClear ? "lostAsEnemy" :
							   !_gameMaster.Battle.IsWin ? "wonAsEnemy" :
								   _gameMaster.IsLastWave ? "lostAsEnemy" : string.Empty;

			return Parallel(
				ApplicationSettings.IsGameModeFirstPlay ? Empty() :
				voiceType != string.Empty ? Func(() => AudioUtils.PlayBattleVoice(boss.CharacterVoice, voiceType)) : Empty(),
				_gameMaster.Battle.IsWin && ApplicationSettings.IsGameModePvP ? BossAction.DoExec(BattleUIAction.DIE) : Empty()
			);
		}

		private IEnumerator AddResultView()
		{
			// Lazy builds the banner when the step runs, so it reflects the final result.
			// Simulations and recovery show nothing.
			return !PvP.Instance.IsSimulation && !IsRecovering ? Lazy(() =>
			 {
				 RemoveResultView();

				 // Win or clear shows the result from the player's side. Anything else is shown as
				 // LOSE from the opponent's side, with the UIs swapped and the BGM stopped.
				 if(_gameMaster.Battle.IsWinOrClear)
				 {
					 resultView = BattleResultView.Create(
						 _gameMaster.Battle.Result,
						 _gameMaster.PlayersRegion,
						 BackstagePresentation.PlayerBS.BattleUI,
						 BackstagePresentation.EnemyBS.BattleUI
					 );

					 AudioManager.PlayAudioEvent("jingle001");
				 }
				 else
				 {
					 resultView = BattleResultView.Create(
						 BattleResult.LOSE,
						 _gameMaster.OpponentsRegion,
						 BackstagePresentation.EnemyBS.BattleUI,
						 BackstagePresentation.PlayerBS.BattleUI
					 );
					 AudioUtils.StopBGM();
					 AudioManager.PlayAudioEvent("sfx_me002");

					 // 負け時はAuraDisplay.DestroyAllを使わないのでHideだけこちらで行う
					 BackstagePresentation.PlayerBS.BattleUI.HideAuraDisplayAll();
				 }

				 // The banner's Show routine becomes the rest of this step.
				 return resultView.Show;
			 }) : Empty();
		}

		/// <summary>
		/// Progress is always sent before regist.
		/// </summary>
		private IEnumerator CallAPI()
		{
			return Serial(
					  CallProgress(),
					  CallRegist()
					);
		}

		/// <summary>
		/// On success, rewards and the extra battle are stored. GIVEUP records END with no
		/// recovery; WIN records START_QUEST for the next battle. On failure, the ending sequence
		/// stops and the game returns to main.
		/// </summary>
		private IEnumerator CallProgress()
		{
			return Serial(
				Func(() => NativeIndicatorUtils.Appear(1)),
				Lazy(() => MainBattleBridge.CallBattleProgressAPI(_gameMaster.BattleEnv, _gameMaster.Battle, _gameMaster.PlayersDeck, _gameMaster.ReversalCountModel, new BattleKPIDTO(_gameMaster.BattleKPI),
					(rewards, rewardCards, extraBattle) =>
					{
						_gameMaster.RewardRegistry.SetRewards(rewards, rewardCards, null, null);
						_gameMaster.SetExtraBattle(extraBattle);

						if(_gameMaster.Battle.Result == BattleResult.GIVEUP)
							_snapshoot.RecordSnapshoot(State.END, _gameMaster, RecoveryState.NO_NEED_RECOVERY, true, true);
						else if(_gameMaster.Battle.Result == BattleResult.WIN)
							_snapshoot.RecordSnapshoot(State.START_QUEST, _gameMaster, RecoveryState.NEXT_BATTLE_RECOVERING, true, false);
					}, () =>
					{
						if(EndingTask != null)
							EndingTask.Stop();

						BackToMain();
					}
				)),
				Func(NativeIndicatorUtils.Disappear)
			);
		}

		/// <summary>
		/// The mode is checked when the step runs, not when it is built.
		/// </summary>
		private IEnumerator CallRegist()
		{
			return Serial(
				Func(() => NativeIndicatorUtils.Appear(1)),
				Lazy(() => ApplicationSettings.IsGameModePvP ? CallRegist_PvP() : CallRegist_Quest()),
				Func(NativeIndicatorUtils.Disappear)
			);
		}

		private IEnumerator CallRegist_PvP()
		{
			// Starts empty. The callbacks append steps that run after the API call, so its
			// contents depend on which callback fired.
			Routine2 finalTask = Parallel();
			return Serial(MainBattleBridge.CallPvPRegistAPI(_gameMaster.Battle.BattleNO, _gameMaster.Battle.Result, false, _gameMaster.PlayersDeck, _gameMaster.OpponentsDeck,
					_gameMaster.ReversalCountModel, new BattleKPIDTO(_gameMaster.BattleKPI), false, (errMessage) =>
					{
						Debug.LogError(string.Format("pvpbattle/registに失敗: {0}", errMessage));
						// "alreadynogame" turns the result into NOGAME and lets the sequence
						// continue. Any other error stops it and returns to main.
						if(errMessage == "errors.pvpbattle.alreadynogame")
						{
							_gameMaster.Battle.SetResult(BattleResult.NOGAME);
						}
						else
						{
							finalTask.Add(Func(() =>
							{
								EndingTask.Stop();
								BackToMain();
							}));
						}
					},
					(campaign, penalty, res, isfriend, rewardRegistry) =>
					{
						_gameMaster.RewardRegistry.SetRewards(rewardRegistry);
						// Only OR-ed, so an earlier friend flag is never cleared.
						if(_gameMaster.BattleEnv.HasHelper)
							_gameMaster.BattleEnv.HelperModel.IsFriend |= isfriend;
						else
							Debug.LogError("友達かどうかフラグを立てようとしたが_gameMaster.BattleEnv.HelperModelがない");

						PvPCampaingTask = campaign;
						finalTask.Add(PvP.Instance.Leave());
					}, null),
				finalTask);
		}

		private IEnumerator CallRegist_Quest()
		{
			// Only CLEAR and LOSE are registered here; other results skip the call.
			return _gameMaster.Battle.Result == BattleResult.CLEAR || _gameMaster.Battle.Result == BattleResult.LOSE ? MainBattleBridge.CallBattleRegistAPI(_gameMaster.Battle, new BattleKPIDTO(_gameMaster.BattleKPI), (ImmutableBattleResultModel resultModel) =>
			{
				RewardRegistry r = MainBattleBridge.ConvertRewardModel(resultModel);
				_gameMaster.RewardRegistry.SetRewards(r);

				// リカバリー情報を作成
				_snapshoot.RecordSnapshoot(State.END, _gameMaster, RecoveryState.NO_NEED_RECOVERY, true, true);

				// キャンペーン
				CampaingTask = CamaignReward.LilliaRewardTask(resultModel.Campaign);
			}, () =>
			{
				if(EndingTask != null)
					EndingTask.Stop();

				BackToMain();
			}
			) : Empty();
		}

		/// <summary>
		/// Shows the indicator and removes the banner before the clear view loads.
		/// </summary>
		private IEnumerator PrepareClearView()
		{
			return Func(() =>
			{
				ApplicationUtils.ShowIndicator(0);

				RemoveResultView();
			});
		}

		private IEnumerator PrepareBattleEndMediator()
		{
			return Func(() => {
				// PvP only: the touch mediator is initialized and the clear view registered as its
				// colleague.
				BattleEndTouchEventMediator.Instance.Initialize(_gameMaster);
				BattleEndTouchEventMediator.Instance.AddColleague((IColleague)clearView);
			});
		}

		/// <summary>
		/// クリアビュー表示
		/// </summary>
		/// <returns></returns>
		private IEnumerator ShowClearView()
		{
			var battleEnv = _gameMaster.BattleEnv;

			// The inner Lazy is needed because clearView is created by the first Func, and
			// clearView.Show() can only be reached after that.
			return Serial(
				Func(()=>{
					if(_main.OtherCam != null)
						_main.OtherCam.SetActive(true);
					UniSWFUtils.StartInteraction();

					// Non-PvP views get the title "Area -Stage-" built from the environment.
					clearView = 
						ApplicationSettings.IsGameModePvP ? MainBattleBridge.CreatePvPResultView(_gameMaster.Battle.Result, _gameMaster.RewardRegistry, IsRecovering) :
						BattleClearView.Create(
							_gameMaster.Battle.Result,
							_gameMaster.Battle.IsFirstPlay, 
							_gameMaster.Battle.IsRetryEnable,
							_gameMaster.BattleEnv.IsEvent, 
							_gameMaster.RewardRegistry.Rewards,
							_gameMaster.RewardRegistry.FstTmRewards,
							_gameMaster.RewardRegistry.RankUpInfo,
							string.Format("{0} -{1}-", battleEnv.AreaName, battleEnv.StageName)
						);

					ApplicationUtils.RemoveIndicator();
				}),
				Parallel(
					Lazy(()=>Serial(
					ApplicationSettings.IsGameModePvP ? PrepareBattleEndMediator() : Empty(), 
					BattleBGM.LoadSpecificBanks(_gameMaster),
					Lazy(() => BattleBGM.PlayEndingSound(_gameMaster)),
					Parallel(
						clearView.Show(),
						UIPresentation.SlideOut(PlayerType.PLAYER_AND_OPPONENT, true)
					),
					Func(()=> {
						// Once the view is on screen, board atlases, pools and the world are
						// released.
						PieceAtlas.SetVisible(_gameMaster.Battle.BattleID, false);
						BattleObjectPool.Destroy();
						BattleWarmup.ClearPool();
						WorldScene.DestroyWorld();
					}),
					ExtraEndingTask != null && clearView is BattleClearView ? ExtraEndingTask(((BattleClearView)clearView).FstTimeRewardLabelGlobalLoc) : Empty()
					))
				)
			);
		}

		private IEnumerator WaitTapClearView()
		{
			// Both flags are reset on each call, so a second wait after a failed purchase starts
			// fresh. How-to does not wait at all.
			IsWaiting = false;
			IsRetry = false;

			IsWaiting = !ApplicationSettings.IsGameModeHowToBattle;
			((EventDispatcher)clearView).addEventListener(MouseEvent.MOUSE_DOWN, MouseEventHandler);

			EnabledBackHardKey(true);

			while(IsWaiting)
			{
				yield return null;
			}

			((EventDispatcher)clearView).removeAllEventListeners(MouseEvent.MOUSE_DOWN);

			EnabledBackHardKey(false);
		}

		/// <summary>
		/// The back key ends the wait with IsRetry still false, so the flow registers the result
		/// instead of retrying.
		/// </summary>
		protected override void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
		{
			IsWaiting = false;

			base.OnBackHardKeyEvent(sender, args);
		}

		private void MouseEventHandler(CEvent e)
		{
			var target = (DisplayObject)e.target;
			var name = target.name;

			PlayTapSound(name);

			// クエストでリザルトあり報酬（報酬カードのみ)
			if(ApplicationSettings.IsGameModeQuest && _gameMaster.Battle.IsClear && name.Contains("reward_"))
			{
				// Names are split on "_". For example, "reward_EVOITEM_12" gives type "EVOITEM"
				// and id "12".
				string rid = name.Split('_').Last();
				string type = name.Split('_')[1];
				var reward = _gameMaster.RewardRegistry.RewardCards.FirstOrDefault(c => c.UqId == rid);

				// カードタイプでなければそれぞれ別対応
				if(reward == null) {
					switch(type) {
						case "EVOITEM":
							MainBattleBridge.ShowEvItemNamePlate(rid, target, target.parent);
							break;
						default:
							Debug.LogWarning(string.Format("reward card[{0}]'s not found in Bridge.", rid));
							break;
					}
				}
				else {
					// Taps are disabled while the card detail is open and restored when it closes.
					var dispatcher = (EventDispatcher)clearView;
					dispatcher.removeAllEventListeners(MouseEvent.MOUSE_DOWN);

					MainBattleBridge.ShowCardDetail(reward, () =>
					{
						dispatcher.addEventListener(MouseEvent.MOUSE_DOWN, MouseEventHandler);
					});
				}
				
				AudioManager.PlayAudioEvent("sfx_sys002");
			}
			else if(ApplicationSettings.IsGameModeQuest && _gameMaster.Battle.IsRetryEnable == false && _gameMaster.Battle.IsLose == true)
			{
				// A quest loss without retry keeps waiting for any tap except btn_top.
				IsRetry = false;
				IsWaiting = name != "btn_top";
			}
			else if(_gameMaster.Battle.IsWinOrClear || ApplicationSettings.IsGameModePvP)
			{
				IsWaiting = name != "btn_top";
			}
			else
			{
				// A retryable loss: btn_retry sets retry, btn_giveup ends the wait, and anything
				// else keeps waiting.
				if(name == "btn_retry")
				{
					IsRetry = true;
					IsWaiting = false;
				}
				else
				{
					IsWaiting = name != "btn_giveup";
				}
			}
		}

		private void PlayTapSound(string type = null)
		{
			if(type == null)
				return;

			// The sound plays only for the three buttons. A stage-specific click sound replaces
			// "sfx_sys002" when it is set.
			if(type != "btn_giveup" && type != "btn_retry" && type != "btn_top")
				return;

			// エリマスの場合ステージ選択音を鳴らす
			var seKey = string.IsNullOrEmpty(_gameMaster.BattleEnv.StageSelectClick) ? "sfx_sys002" : _gameMaster.BattleEnv.StageSelectClick;
			AudioManager.PlayAudioEvent(seKey);
		}

		/// <summary>
		/// スタードット消費
		/// </summary>
		private void ConsumeStarDust()
		{
			// On success, the board is rebuilt by resetting its arrangement flag and going back to
			// battle. On failure, it waits for a tap again and repeats the retry-or-register
			// choice. The second callback prepares the retry and records a RETRY_RECOVERING
			// snapshot.
			MainBattleBridge.UseContinueGameItem(UniSWFUtils.StageRef, (isSuccess) =>
			{
				if(isSuccess)
				{
					BattleState.DestroyBoardCntrl();

					_snapshoot.DoneSetupBoardArrangement[_gameMaster.Battle.BattleID] = false;
					_snapshoot.Mode = SnapShootMode.RECORD;

					Resources.UnloadUnusedAssets();

					BackToBattle();
				}
				else
				{
					UnityUtils.StartCoroutine(
						Serial(
							WaitTapClearView(),
							Lazy(()=>IsRetry ? RetryProcess() :
								Serial(
									CallRegist(),
									QuestEndProcess()
								)
							)
						)
					);
				}
			}, ()=>{
				_gameMaster.Battle.Retry();

				QuestState.OpponentHP = _gameMaster.OpponentsDeck.CurrentHP;

				_snapshoot.RecordSnapshoot(State.START_QUEST, _gameMaster, RecoveryState.RETRY_RECOVERING, true, true);
			});
		}

		private void RemoveClearView()
		{
			if(clearView == null)
				return;

			// Safe to call repeatedly: the field is nulled after Destroy.
			clearView.Destroy();
			clearView = null;
		}

		private void RemoveResultView()
		{
			if(resultView == null)
				return;

			resultView.Destroy();
			resultView = null;
		}

		private IEnumerator ApplyHelperAsFriend()
		{
			if(ApplicationSettings.IsGameModeHowToBattle)
				yield break;

			// Skipped in how-to, for a quest loss that can be retried, and when the helper is
			// already a friend.
			if(ApplicationSettings.IsGameModeQuest && _gameMaster.Battle.IsClear == false && _gameMaster.Battle.IsRetryEnable)
				yield break;

			var battleInfo = _gameMaster.BattleEnv;
			if(battleInfo.HasHelper == true && battleInfo.IsHelperFriend == true)
			{
				Debug.Log("[Battle] 既に友達 (BattleEnv.IsHelperFriend)");
				yield break;
			}

			// コールバック待ち
			bool waiting = true;

			var pvp = PvP.Instance;
			// The opponent counts as NPC if either the live PvP state or the snapshot says so.
			bool isOpponentNPC = ApplicationSettings.IsGameModePvP && (pvp.IsOpponentNPC || _snapshoot.PvP.IsOpponentNPC);

			MainBattleBridge.ApplyFriend(isOpponentNPC, _gameMaster.BattleEnv, battleInfo.HelperCard, UniSWFUtils.StageRef, (b) =>
			{
				waiting = false;
			});

			// Blocks the sequence until the friend dialog callback fires.
			while(waiting == true)
				yield return null;
		}

		private void BackToBattle()
		{
			ApplicationUtils.ShowIndicator(0);

			// Campaign tasks and views are cleared before the state switches to START_UP.
			PvPCampaingTask = null;
			CampaingTask = null;
			RemoveClearView();
			RemoveResultView();

			_snapshoot.Mode = SnapShootMode.RECORD;
			ChangeState(State.START_UP);

			PlayerUI.DestroyHpBar();
			EnemyUI.DestroyHpBar();

			Resources.UnloadUnusedAssets();

			ApplicationUtils.RemoveIndicator();
		}

		private void BackToMain()
		{
			UnityUtils.StartCoroutine(BackToMainCoroutine());
		}

		private void BackToTitle()
		{
			UnityUtils.StartCoroutine(BackTotitleCoroutine());
		}

		private IEnumerator BackTotitleCoroutine()
		{
			// Acts only while this is still the current state, so a late call after leaving does
			// nothing.
			if(CurrentState != this)
				yield break;

			yield return Dispose();
			yield return MainBattleBridge.BackToTitle();
		}

		private IEnumerator BackToMainCoroutine()
		{
			if(CurrentState != this)
				yield break;

			MainBattleBridge.ShowLoading();

			yield return null;

			// For non-event battles, anything other than a clear is reported as LOSE.
			if(!_gameMaster.BattleEnv.IsEvent)
				MainBattleBridge.QuestResult = _gameMaster.Battle.IsClear ? BattleResult.CLEAR : BattleResult.LOSE;

			yield return Dispose();
			//戦闘中は別のBGM再生制御になるのでメインBGMの再開はここで
			if(!ApplicationSettings.IsGameModeFirstPlay && !ApplicationSettings.IsGameModeHowToBattle)
				AudioUtils.PlayBGM("mus014");

			MainBattleBridge.HideLoading();

			// The coroutine yields until the Main scene has finished loading.
			var loadAsync = SceneManager.LoadSceneAsync("Main");

			//シーンが切り替わるまでは排出されないようにしています。
			yield return loadAsync;
		}

		/// <summary>
		/// Clears tasks, the hook and the mediators first, then removes the views on the next
		/// frame, then stops the jingle and the pool a frame later.
		/// </summary>
		private IEnumerator Dispose()
		{
			if(_snapshoot != null)
				_snapshoot.Mode = SnapShootMode.RECORD;

			PvPCampaingTask = null;
			CampaingTask = null;
			ExtraEndingTask = null;
			
			TouchEventMediator.Instance.Destroy();
			BattleEndTouchEventMediator.Instance.Destroy();

			yield return null;

			RemoveClearView();
			RemoveResultView();

			yield return null;
			AudioUtils.StopJingle();
			BattleObjectPool.Destroy();
		}
	}
}
