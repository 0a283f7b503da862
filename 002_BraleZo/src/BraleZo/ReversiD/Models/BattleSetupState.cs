/*
 * Prepares a battle before play begins, for first play, quest, how-to and PvP modes. Start starts
 * a coroutine that finds the loading view, then runs one long serial chain of routines: it builds
 * the object pool, board and UI, loads audio, textures, atlases and summons, rebuilds the view
 * from a snapshot when recovering, waits for PvP readiness, shows a start view, and finally picks
 * the first turn state. Most step methods decide when they are called whether to add work or
 * return Routine2.Empty(), based on game mode, recovery status and whether this is the first
 * round. Steps after the first report fixed progress fractions to the view found by Progress or
 * PvPProgress. TearDown and Disconnect undo the PvP handler, destroy the loading view and stop the
 * chain.
 */
using pumpkin.display;
using pumpkin.events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Chat;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Cpu;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Presentations.Pieces;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Stages;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Battles.Event;
namespace BraleZo.ReversiD.Models
{
	public class BattleSetupState : BattleState, IBattleState
	{
		private Routine2 nextStateTask;

		private IEnumerator setupProgressTask;

		private IProgressView progressView;

		private PvPLoadingView progressViewContainer;

		private Texture2D playerLeaderTex;

		private Texture2D opponentLeaderTex;

		private string playersLeaderId;

		private string opponentLeaderId;

		/// <summary>
		/// Treated as the first round as long as the player piece atlas is unset. This gates the
		/// one-time warmup and atlas building.
		/// </summary>
		private bool isFirstRound
		{
			get
			{
				return PieceAtlas.Atlas_player == null;
			}
		}

		/// <summary>
		/// In PvP, OnDisconnectPlayer is subscribed here and removed again in TearDown.
		/// </summary>
		public BattleSetupState(BattleMain main, BattleSnapShoot snapshoot = null)
			: base(main, snapshoot)
		{
			if (ApplicationSettings.IsGameModePvP)
			{
				PvP.Instance.PlayServer.DisconnectPlayerHandler += OnDisconnectPlayer;
			}
			TouchEventMediator.Instance.Initialize(_gameMaster);
		}

		public override void Start()
		{
			FPSManager.ChangeFPS(FPS.HIGH);
			UniSWFUtils.StopInteraction();
			ResetUI();
			// When recovering, the turn display resumes from the previous turn. For example,
			// TurnCount 5 gives 4; otherwise it starts at 0.
			TurnStartDisplay.Initialize((!IsRecovering) ? 0 : (_gameMaster.TurnCount - 1));
			PieceInteractionProxy.Instance.SetEnabledAllPiece(new PieceMessage(_gameMaster, false));
			CharaDetailPresentation.Hide();
			SkillDisplayPresentation.Initialize();
			// In first play no progress coroutine runs, so progressView stays null and every
			// UpdateProgressView call does nothing.
			if (!ApplicationSettings.IsGameModeFirstPlay)
			{
				setupProgressTask = ((!ApplicationSettings.IsGameModePvP) ? Routine2.Func(Progress) : Routine2.Func(PvPProgress));
				UnityUtils.StartCoroutine(setupProgressTask);
			}
			// Until the world scene exists there is no previous board to scroll from, so
			// ScrollStageTask contributes nothing.
			bool reqStageBuilding = !WorldScene.IsInitialized;
			// Arguments without Lazy or Func are built right here in Start, so their mode and
			// round checks use the current state. Steps passed as delegates are created only when
			// the chain reaches them, after earlier steps have run.
			nextStateTask = Routine2.Serial(new IEnumerator[28]
			{
				BattleObjectPool.IsInitialized ? Routine2.Empty() : BattleObjectPool.Initialize(_gameMaster.BattleEnv.BattleTotal),
				Routine2.Lazy(CreateBasicViewAndController),
				ScrollStageTask(reqStageBuilding),
				WarmupAssets_FirstRound(),
				EveryRoundTask(),
				Routine2.Func(delegate
				{
					UpdateProgressView(0.6f);
				}),
				FirstPlayTask(),
				WarmupAssets(),
				Routine2.Func(delegate
				{
					UpdateProgressView(0.7f);
				}),
				Routine2.Lazy(SummonsTask),
				Routine2.Func(delegate
				{
					UpdateProgressView(0.8f);
				}),
				Routine2.Lazy(AtlasTask),
				Routine2.Func(delegate
				{
					UpdateProgressView(0.75f);
				}),
				Routine2.Lazy(RecoveryTask),
				Routine2.Func(delegate
				{
					UpdateProgressView(0.8f);
				}),
				WarmupAssets_FirstPlayersTurn(),
				Routine2.Func(delegate
				{
					UpdateProgressView(0.9f);
				}),
				IsResumeSequence ? Routine2.Empty() : Routine2.Lazy(() => BoardArrangement.SetActivePresetCharacter(_gameMaster)),
				PvPAppointTask(),
				Routine2.Func(delegate
				{
					UpdateProgressView(0.95f);
				}),
				MakeSureCompleteProgress(),
				ShowStampHitArea(),
				SetupEndTask(),
				Routine2.Func(delegate
				{
					FPSManager.ChangeFPS(FPS.LOW);
				}),
				ShowPlayersUI(),
				RecoverHP(),
				IsResumeSequence ? Routine2.Serial(BoardArrangement.ShowUpPresetCharacter(_gameMaster), Routine2.Func(delegate
				{
					// Records in the snapshot that this battle's board arrangement has been shown.
					// This runs after the preset characters appear.
					_snapshoot.DoneSetupBoardArrangement[_gameMaster.Battle.BattleID] = true;
				})) : Routine2.Empty(),
				Routine2.Lazy(NextState)
			});
			UnityUtils.StartCoroutine(nextStateTask);
		}

		private IEnumerator EveryRoundTask()
		{
			return Routine2.Serial(CreateUI(), LoadVoice());
		}

		private bool IsResumeSequence
		{
			get
			{
				// True outside PvP when a snapshot exists and either this battle's arrangement is
				// not recorded as done or the snapshot is retrying recovery. In that case preset
				// characters are shown near the end of the chain instead of activated mid-chain.
				return !ApplicationSettings.IsGameModePvP && _snapshoot != null && (!_snapshoot.IsDoneToSetupBoardArrangement(_gameMaster.Battle.BattleID) || _snapshoot.RecoveryState == RecoveryState.RETRY_RECOVERING);
			}
		}

		private IEnumerator ScrollStageTask(bool reqStageBuilding)
		{
			if (reqStageBuilding)
			{
				return Routine2.Empty();
			}
			// The previous board is read now, while Start builds the chain. ScrollStage reads
			// GameBoardView.Instance again, as the current board, only when its delegate runs.
			GameBoardView prevBoard = GameBoardView.Instance;
			return Routine2.Lazy(() => ScrollStage(prevBoard, _gameMaster.Battle.BattleID, _gameMaster.BattleEnv));
		}

		/// <summary>
		/// The handler is removed only when PlayServer is non-null. The loading view container is
		/// destroyed and cleared so a later TearDown does not destroy it twice.
		/// </summary>
		public override void TearDown()
		{
			if (ApplicationSettings.IsGameModePvP && PvP.Instance.PlayServer != null)
			{
				PvP.Instance.PlayServer.DisconnectPlayerHandler -= OnDisconnectPlayer;
			}
			if (progressViewContainer != null)
			{
				progressViewContainer.Destroy();
			}
			progressViewContainer = null;
		}

		private IEnumerator CreateUI()
		{
			// boss is set inside the first step and read by the second, lazy step. If the first
			// step does not set it, the boss drawing is skipped.
			ICard boss = null;
			return Routine2.Serial(Routine2.Func(delegate
			{
				if (ApplicationSettings.IsGameModeQuest || ApplicationSettings.IsGameModePvP)
				{
					if (_main.OtherCam != null)
					{
						_main.OtherCam.SetActive(false);
					}
				}
				BattleInitialInfo battleEnv = _gameMaster.BattleEnv;
				Env mapTYpe = battleEnv.GetMapTYpe(1);
				LightsManager.Initialize(WorldScene.Lights, WorldScene.Scene.transform);
				EnemyUI enemyUI = EnemyUI.Instance as EnemyUI;
				// UIs are created only once. Later rounds reuse the existing instances, which
				// ResetUI has already reset.
				if (enemyUI == null)
				{
					enemyUI = EnemyUI.Create();
					// Enemy UI is anchored at the horizontal centre of the top edge; the player UI
					// at the bottom edge.
					enemyUI.x = (float)(global::UnityEngine.Screen.width / 2);
					enemyUI.y = 0f;
					enemyUI.Env = mapTYpe;
					enemyUI.Mode = ApplicationSettings.GameMode;
					enemyUI.DisableMenu();
					enemyUI.visible = false;
				}
				boss = GetBossCard();
				enemyUI.BossTribe = boss.Tribe;
				enemyUI.BossName = boss.Name_JP;
				// For example, StageName "Forest", BattleID 2 and BattleTotal 3 give "Forest2/3 ".
				// In PvP the opponent's name is used instead. A trailing space is appended in both
				// cases.
				enemyUI.StageName = ((!ApplicationSettings.IsGameModePvP) ? $"{battleEnv.StageName}{_gameMaster.Battle.BattleID}/{battleEnv.BattleTotal}" : PvP.Instance.OpponentName) + " ";
				SetupHPBar(_gameMaster.OpponentsDeck, () => enemyUI.Hpbar, PlayerType.OPPONENT);
				BossAction.Initialize(enemyUI, LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_ENEMY_UI, "enemyGuide"));
				PlayerUI playerUI = PlayerUI.Instance as PlayerUI;
				if (playerUI == null)
				{
					playerUI = PlayerUI.Create();
					playerUI.x = (float)(global::UnityEngine.Screen.width / 2);
					playerUI.y = (float)global::UnityEngine.Screen.height;
					playerUI.Env = mapTYpe;
					playerUI.visible = false;
				}
				PlayerAction.Initialize(playerUI, LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PLAYER_UI, "playerGuide"));
				SetupHPBar(_gameMaster.PlayersDeck, () => playerUI.Hpbar, PlayerType.PLAYER);
				// Each HP bar is linked to the other one as its opposite.
				playerUI.Hpbar.Opposite = enemyUI.Hpbar;
				enemyUI.Hpbar.Opposite = playerUI.Hpbar;
				if (ApplicationSettings.IsGameModePvP)
				{
					// The PvP area spans the full width, between the enemy guide's y and the
					// player guide's y. For example, 120 and 900 give a height of 780.
					Rect pvpLoadingRange = new Rect(0f, enemyUI.GuideRange.y, global::UnityEngine.Screen.width, playerUI.GuideRange.y - enemyUI.GuideRange.y);
					RemainTime.Create(pvpLoadingRange);
					ThinkingDisplay.Create();
				}
				HitAreaLayout.LayoutBackStagePieceHitArea(playerUI, PieceInteractionProxy.Instance.HitAreas);
				ChatPresentation.Instance.Initialize(_gameMaster);
				if (ApplicationSettings.IsGameModePvP)
				{
					HitAreaLayout.LayoutChatHitArea(playerUI, global::UnityEngine.GameObject.Find("chatHitArea"));
					ChatPresentation.Instance.SetStampEnable(false);
				}
				HitAreaLayout.LayoutMenuHitArea(enemyUI, global::UnityEngine.GameObject.Find("menuHitArea"));
				BuildBattleMenu(_gameMaster.BattleEnv);
				if (ApplicationSettings.IsGameModeQuest || ApplicationSettings.IsGameModeHowToBattle)
				{
					_menuCntrl.Initialize(_gameMaster.Battle.BattleID, _gameMaster.BattleEnv.BattleTotal);
				}
				else if (ApplicationSettings.IsGameModePvP)
				{
					_menuCntrl.Initialize();
				}
				BattleUIParticle.Initialize();
				BackstagePresentation.Initialize(_gameMaster, playerUI, enemyUI);
				// The backstage is restored only when recovering past the first turn, when entries
				// may already exist.
				if (IsRecovering && _gameMaster.TurnCount > 1)
				{
					BackstagePresentation.Recovery(_gameMaster);
				}
				DamageDisplay.OnLastDmgDispDestroied = CorrectHpBarView;
			}), Routine2.Lazy(() => (boss != null) ? ((EnemyUI)EnemyUI.Instance).DrawBoss(boss.Id) : Routine2.Empty()));
		}

		/// <summary>
		/// Clears both UIs and both backstages left from a previous round before anything is
		/// rebuilt, then asks Unity to unload assets that are no longer referenced.
		/// </summary>
		private void ResetUI()
		{
			if (PlayerUI.Instance != null)
			{
				PlayerUI.Instance.Reset();
			}
			if (EnemyUI.Instance != null)
			{
				EnemyUI.Instance.Reset();
			}
			if (BackstagePresentation.PlayerBS != null)
			{
				BackstagePresentation.PlayerBS.DestroyAllEntried();
			}
			if (BackstagePresentation.EnemyBS != null)
			{
				BackstagePresentation.EnemyBS.DestroyAllEntried();
			}
			global::UnityEngine.Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// Only in first play: loads opening-battle bundles, unless arriving from the intro, then
		/// sets up the scripted situation.
		/// </summary>
		private IEnumerator FirstPlayTask()
		{
			if (ApplicationSettings.IsGameModeFirstPlay)
			{
				return Routine2.Serial(new IEnumerator[2]
				{
					MainBattleBridge.FromIntro ? Routine2.Empty() : BattleWarmup.InitializeSwfBundles_OpeningBattle(),
					Routine2.Lazy(() => BattleScenario.SetUpSituation(_gameMaster))
				});
			}
			return Routine2.Empty();
		}

		/// <summary>
		/// One-time loading done only in the first round. The cards are collected from every deck
		/// when this method is called, so later routines get a fixed list.
		/// </summary>
		private IEnumerator WarmupAssets_FirstRound()
		{
			if (!isFirstRound)
			{
				return Routine2.Empty();
			}
			List<ICard> cards = DeckRegistry.Instance.GetAllDeckCards();
			return Routine2.Serial(new IEnumerator[16]
			{
				SkillPresentation.Initialize(),
				BattleAudioBank.LoadBasicBank(),
				BattleAudioBank.LoadSpecialBanks(_gameMaster.BattleEnv.BGMNames),
				Routine2.Func(delegate
				{
					UpdateProgressView(0.1f);
				}),
				LoadBoss(),
				Routine2.Func(delegate
				{
					UpdateProgressView(0.2f);
				}),
				MainBattleBridge.FromIntro ? Routine2.Empty() : Routine2.Serial(BattleWarmup.InitializeSwfBundles_PreBattleCommon(), BattleWarmup.InitializeSwfBundles_BattleCommon(), IsOpponentStampEnable ? BattleWarmup.InitializeSwfBundles_OpponentStamp() : Routine2.Empty()),
				Routine2.Func(delegate
				{
					UpdateProgressView(0.3f);
				}),
				ApplicationSettings.IsGameModePvP ? BattleWarmup.InitializeSwfBundles_PvPStart() : Routine2.Empty(),
				Routine2.Func(delegate
				{
					UpdateProgressView(0.35f);
				}),
				ApplicationSettings.IsGameModeHowToBattle ? BattleWarmup.InitializeSwfBundles_HowToBattle() : Routine2.Empty(),
				Routine2.Func(delegate
				{
					UpdateProgressView(0.4f);
				}),
				PreLoadAllCharaTex(cards),
				Routine2.Func(delegate
				{
					UpdateProgressView(0.45f);
				}),
				PreLoadAllSkillNames(cards),
				Routine2.Func(delegate
				{
					UpdateProgressView(0.5f);
				})
			});
		}

		private IEnumerator PreLoadAllCharaTex(IEnumerable<ICard> cards)
		{
			if (ApplicationSettings.IsGameModeFirstPlay)
			{
				yield break;
			}
			// The load operation is polled once per frame until keepWaiting turns false.
			AssetBundleSearchAssetsOperation searchOperation = AssetBundleUtils.PreloadCharas(cards.Select((ICard card) => card.Id).ToList(), "512");
			while (searchOperation.keepWaiting)
			{
				yield return null;
			}
		}

		private IEnumerator PreLoadAllSkillNames(IEnumerable<ICard> cards)
		{
			if (!ApplicationSettings.IsGameModeFirstPlay)
			{
				CustomYieldInstruction request = SkillDisplayPresentation.LoadAllSkillNames(cards);
				while (request.keepWaiting)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// Hides the new board while both UIs slide out and the stage scrolls from the old board to
		/// the new one. The scroll lasts 3 seconds, or 5 on the final battle, where a turn warning
		/// also runs in parallel.
		/// </summary>
		private IEnumerator ScrollStage(GameBoardView prevBoard, int battleId, BattleInitialInfo battleEnv)
		{
			GameBoardView currBoard = GameBoardView.Instance;
			currBoard.gameObject.SetActive(value: false);
			// victory keeps only the old board's pieces whose thumbs exist and are not hidden. The
			// first scroll callback syncs these thumbs.
			List<GamePiece> victory = prevBoard.AllCells.Where((GameBoardCellView cell) => cell.HasPiece).Select((GameBoardCellView cell) => cell.Piece).Where((GamePiece piece) => piece.Thumb != null && !piece.Thumb.IsHidden)
				.ToList();
			return Routine2.Serial(Routine2.Parallel(UIPresentation.SlideOut(PlayerType.PLAYER_AND_OPPONENT, false), StageBuilder.Scroll(prevBoard, currBoard, (battleId != battleEnv.BattleTotal) ? 3f : 5f, delegate
			{
				for (int i = 0; i < victory.Count; i++)
				{
					victory[i].Thumb.Sync(true);
				}
			}, delegate
			{
				// The second scroll callback hides the atlas for this battle, shows the new board
				// and returns the old pieces to the pool.
				PieceAtlas.SetVisible(battleId, false);
				currBoard.gameObject.SetActive(value: true);
				prevBoard.AllCells.Where((GameBoardCellView cell) => cell.HasPiece).Select((GameBoardCellView cell) => cell.Piece).ToList()
					.ForEach(delegate(GamePiece piece)
					{
						piece.ReturnToPool();
					});
			}), ShowBattleProgressView(_gameMaster.IsPlayersTurn, battleId, battleEnv)), Routine2.Func(delegate
			{
				// After the parallel part ends, every old cell's piece, its character and the cell
				// itself are returned to their pools, then the atlas is shown again.
				prevBoard.AllCells.ToList().ForEach(delegate(GameBoardCellView cell)
				{
					BattleObjectPool.PiecePool.Return(cell.Piece);
					BattleObjectPool.CharaPool.Return(cell.Chara);
					BattleObjectPool.CellPool.Return(cell);
				});
				PieceAtlas.SetVisible(battleId, true);
			}));
		}

		private IEnumerator ShowBattleProgressView(bool isPlayersTurn, int bid, BattleInitialInfo battleEnv)
		{
			int battleTotal = battleEnv.BattleTotal;
			// The turn warning appears only when bid equals BattleTotal, the last battle.
			return (bid != battleTotal) ? Routine2.Empty() : TurnWarningDisplay.Create().Show(isPlayersTurn);
		}

		/// <summary>
		/// Builds piece atlases for all player and enemy decks only in a fresh first round: not in
		/// first play and not when recovering. In PvP the atlas is hidden right away; ShowWorld
		/// later makes it visible.
		/// </summary>
		private IEnumerator AtlasTask()
		{
			if (ApplicationSettings.IsGameModeFirstPlay)
			{
				return Routine2.Empty();
			}
			if (IsRecovering)
			{
				return Routine2.Empty();
			}
			if (!isFirstRound)
			{
				return Routine2.Empty();
			}
			return Routine2.Serial(BattleWarmup.AtlasTask(DeckRegistry.Instance.PlayersDecks, DeckRegistry.Instance.EnemysDecks), (!ApplicationSettings.IsGameModePvP) ? Routine2.Empty() : Routine2.Func(delegate
			{
				PieceAtlas.SetVisible(_gameMaster.Battle.BattleID, false);
			}));
		}

		private IEnumerator SummonsTask()
		{
			if (ApplicationSettings.IsGameModeFirstPlay || ApplicationSettings.IsGameModeHowToBattle)
			{
				return Routine2.Empty();
			}
			int battleId = _gameMaster.Battle.BattleID;
			// Both deck lists are indexed by the current BattleID to pick this battle's decks.
			return SummonsRegistory.LoadAssets(DeckRegistry.Instance.PlayersDecks[battleId], DeckRegistry.Instance.EnemysDecks[battleId]);
		}

		private IEnumerator WarmupAssets()
		{
			return ApplicationSettings.IsGameModeFirstPlay ? Routine2.Empty() : BattleWarmup.WarmUp(true);
		}

		private IEnumerator WarmupAssets_FirstPlayersTurn()
		{
			if (IsRecovering)
			{
				return Routine2.Empty();
			}
			// Players-turn assets are warmed up in first play, or when this battle's warmup pool
			// is still empty.
			bool reqAssets = ApplicationSettings.IsGameModeFirstPlay || BattleWarmup.GetPool(_gameMaster.Battle.BattleID).Count == 0;
			return (!reqAssets) ? Routine2.Empty() : Routine2.Lazy(() => BattleWarmup.WarmupPlayersTurn(_gameMaster, true));
		}

		/// <summary>
		/// Runs unless in first play or a player atlas already exists. It collects the UqIds of
		/// live trap skills, rebuilds the board, backstage and regions from the snapshot, then
		/// blinks both HP indicators in parallel by their HP percentages.
		/// </summary>
		private IEnumerator RecoveryTask()
		{
			if (ApplicationSettings.IsGameModeFirstPlay)
			{
				return Routine2.Empty();
			}
			if (PieceAtlas.Atlas_player != null)
			{
				return Routine2.Empty();
			}
			List<string> trapSkillUqids = _gameMaster.TStateMachine.AllSkills.Where((ISkill skill) => skill.IsTrap && !skill.IsDead).Select((ISkill skill) => skill.UqId).ToList();
			return Routine2.Serial(BattleRecovery.RecoveryView(_snapshoot, _gameMaster.Board.AllCells.ToList(), trapSkillUqids, _gameMaster.PlayersDeck.BackStage.Entries, _gameMaster.OpponentsDeck.BackStage.Entries, _gameMaster.PlayersRegion, _gameMaster.OpponentsRegion, DeckRegistry.Instance.PlayersDecks, DeckRegistry.Instance.EnemysDecks), Routine2.Lazy(() => Routine2.Parallel(PlayerAction.BlinkByHPPer(_gameMaster.PlayersDeck.Per), BossAction.BlinkByHPPer(_gameMaster.OpponentsDeck.Per))));
		}

		/// <summary>
		/// Fresh PvP setup only: warms up the turn for the guest side, then waits on WaitPrepared
		/// before the chain goes on.
		/// </summary>
		private IEnumerator PvPAppointTask()
		{
			if (!ApplicationSettings.IsGameModePvP)
			{
				return Routine2.Empty();
			}
			if (IsRecovering)
			{
				return Routine2.Empty();
			}
			return Routine2.Serial(Routine2.Lazy(() => BattleWarmup.WarmupPlayersTurn_ForPvPGuest(_gameMaster)), PvP.Instance.WaitPrepared());
		}

		/// <summary>
		/// Picks the closing view for the mode. The exception for an unrecognised mode is thrown
		/// while Start builds the chain, before any step runs.
		/// </summary>
		private IEnumerator SetupEndTask()
		{
			if (ApplicationSettings.IsGameModeFirstPlay)
			{
				return Routine2.Serial(Routine2.Func(ApplicationUtils.RemoveIndicator), ShowOpeningBattleStartView());
			}
			if (ApplicationSettings.IsGameModeQuest || ApplicationSettings.IsGameModeHowToBattle)
			{
				return Routine2.Lazy(HideBattleStartView);
			}
			if (ApplicationSettings.IsGameModePvP)
			{
				return (!IsRecovering) ? ShowPvPStartView() : Routine2.Func(ShowWorld);
			}
			throw new Exception("unknown game mode.");
		}

		private void UpdateProgressView(float progress)
		{
			if (progressView != null)
			{
				progressView.Progress = progress;
			}
		}

		/// <summary>
		/// Skipped in first play, and for battles after the first on their first try. Otherwise it
		/// waits one frame, sets progress to 1 and, if the view was below 1, waits until its
		/// onCompleteEnd callback fires.
		/// </summary>
		private IEnumerator MakeSureCompleteProgress()
		{
			if (ApplicationSettings.IsGameModeFirstPlay)
			{
				yield break;
			}
			if (_gameMaster.Battle.BattleID > 1 && _gameMaster.Battle.TryCount == 1)
			{
				yield break;
			}
			yield return null;
			bool waiting = true;
			if (progressView != null && progressView.Progress < 1f)
			{
				progressView.onCompleteEnd = delegate
				{
					waiting = false;
				};
			}
			else
			{
				waiting = false;
			}
			UpdateProgressView(1f);
			while (waiting)
			{
				yield return null;
			}
		}

		/// <summary>
		/// PvP takes its progress view from the PvP loading view. The container is kept so it can
		/// be hidden and destroyed later.
		/// </summary>
		private void PvPProgress()
		{
			progressViewContainer = PvPLoadingView.Instance;
			progressView = progressViewContainer.Loading;
		}

		private void Progress()
		{
			// If no start view exists, progressView stays null and progress updates are ignored.
			if (!(BattleStartView.Instance == null))
			{
				progressView = BattleStartView.Instance.Loading;
			}
		}

		protected override void Disconnect(string message = null)
		{
			Debug.Log("[PvP] BattleSetupState.Disconnect");
			// The setup chain is stopped before the base disconnect handling, so no further setup
			// steps run.
			if (nextStateTask != null)
			{
				nextStateTask.Stop();
			}
			base.Disconnect(message);
		}

		private IEnumerator ShowStampHitArea()
		{
			return (!ApplicationSettings.IsGameModePvP) ? Routine2.Empty() : Routine2.Func(delegate
			{
				ChatPresentation.Instance.SetStampOpenButtonVisible = MainBattleBridge.GetSettingStamp();
			});
		}

		/// <summary>
		/// After the first battle, this slides back in the UIs that ScrollStage slid out. Nothing
		/// happens on battle 1 or when recovering.
		/// </summary>
		private IEnumerator ShowPlayersUI()
		{
			return (_gameMaster.Battle.BattleID == 1 || IsRecovering) ? Routine2.Empty() : UIPresentation.SlideIn(PlayerType.PLAYER_AND_OPPONENT);
		}

		private IEnumerator HideBattleStartView()
		{
			// The world is shown as soon as this runs, before the start view's hide animation.
			ShowWorld();
			return (BattleStartView.Instance != null) ? BattleStartView.Instance.Hide() : Routine2.Empty();
		}

		/// <summary>
		/// Loads the "Boss" textures of both leaders for the start views. It is skipped in quest
		/// and how-to, which show neither start view. In first play the player's leader is taken
		/// from deck slot 4.
		/// </summary>
		private IEnumerator LoadBoss()
		{
			if (ApplicationSettings.IsGameModeQuest || ApplicationSettings.IsGameModeHowToBattle)
			{
				yield break;
			}
			playersLeaderId = ((!ApplicationSettings.IsGameModeFirstPlay) ? _gameMaster.PlayersDeck.Leader.Id : _gameMaster.PlayersDeck[4].Id);
			AssetBundleLoadAssetOperation operation_player = AssetBundleUtils.LoadChara(playersLeaderId, "Boss");
			while (operation_player.keepWaiting)
			{
				yield return null;
			}
			playerLeaderTex = operation_player.GetAsset<Texture2D>();
			opponentLeaderId = _gameMaster.OpponentsDeck.Leader.Id;
			AssetBundleLoadAssetOperation operation_opponent = AssetBundleUtils.LoadChara(opponentLeaderId, "Boss");
			while (operation_opponent.keepWaiting)
			{
				yield return null;
			}
			opponentLeaderTex = operation_opponent.GetAsset<Texture2D>();
		}

		private IEnumerator LoadVoice()
		{
			if (ApplicationSettings.IsGameModeFirstPlay)
			{
				return BattleAudioBank.LoadVoiceForOpeningBattle();
			}
			// Loads voices only for cards from both decks that are leaders or have rich voice.
			return BattleAudioBank.LoadVoice((from card in _gameMaster.PlayersDeck.AllCards.Concat(_gameMaster.OpponentsDeck.AllCards)
				where card.HasRichVoice || card.IsLeader
				select card.CharacterVoice).ToArray());
		}

		private IEnumerator HidePvPLoading()
		{
			return (progressViewContainer != null) ? Routine2.Lazy(progressViewContainer.Hide) : Routine2.Empty();
		}

		/// <summary>
		/// Hides the PvP loading view first. A start view is built only for the first battle when
		/// not recovering, so otherwise nothing else happens.
		/// </summary>
		private IEnumerator ShowPvPStartView()
		{
			return Routine2.Serial(HidePvPLoading(), Routine2.Lazy(delegate
			{
				IPvPStartView pvpView = null;
				if (_gameMaster.Battle.BattleID <= 1 && !IsRecovering)
				{
					pvpView = PvPStartFactory.CreatePvPStartView();
				}
				PvP instance = PvP.Instance;
				ICard playersLeader = _gameMaster.PlayersDeck.Leader;
				ICard opponentsLeader = _gameMaster.OpponentsDeck.Leader;
				string playerName = instance.PlayerName;
				string opponentName = instance.OpponentName;
				// Class match IDs are passed only for CLASS_MATCH games; otherwise null.
				string playerClassMatchID = (instance.PvPType != PvPType.CLASS_MATCH) ? null : instance.PlayerClassMatchID;
				string opponentClassMatchID = (instance.PvPType != PvPType.CLASS_MATCH) ? null : instance.OpponentClassMatchID;
				// Player statistics come from the host fields when this side is host, otherwise
				// from the guest fields. The opponent always gets the other side's values.
				int playerWinningStreak = ((!instance.IsHost) ? instance.GuestContinuousWinCount : instance.HostContinuousWinCount);
				int playerRanking = ((!instance.IsHost) ? instance.GuestRanking : instance.HostRanking);
				int opponentWinningStreak = ((!instance.IsHost) ? instance.HostContinuousWinCount : instance.GuestContinuousWinCount);
				int opponentRanking = ((!instance.IsHost) ? instance.HostRanking : instance.GuestRanking);
				PvPType pvPType = instance.PvPType;
				// The view is built, then shown with ShowWorld as a callback, then destroyed after
				// showing.
				return (pvpView == null) ? Routine2.Empty() : Routine2.Serial(pvpView.Build(playersLeader.Tribe, opponentsLeader.Tribe, playerName, opponentName, playerLeaderTex, opponentLeaderTex, playersLeaderId, opponentLeaderId, pvPType, playerClassMatchID, opponentClassMatchID, playerWinningStreak, playerRanking, opponentWinningStreak, opponentRanking), Routine2.Lazy(() => pvpView.Show(ShowWorld, null)), Routine2.Func(delegate
				{
					pvpView.Destroy();
				}));
			}));
		}

		/// <summary>
		/// Builds the opening start view like the PvP one, using leader names, UNKNOWN type, null
		/// class IDs and zero statistics. The second show callback restores the skill icons of
		/// every board piece that holds a card.
		/// </summary>
		private IEnumerator ShowOpeningBattleStartView()
		{
			return Routine2.Serial(Routine2.Lazy(delegate
			{
				IPvPStartView pvpView = null;
				if (_gameMaster.Battle.BattleID <= 1 && !IsRecovering)
				{
					pvpView = PvPStartFactory.CreatePvPStartView();
				}
				ICard playersLeader = ((!ApplicationSettings.IsGameModeFirstPlay) ? _gameMaster.PlayersDeck.Leader : _gameMaster.PlayersDeck[4]);
				ICard opponentsLeader = _gameMaster.OpponentsDeck.Leader;
				string playersName = playersLeader.Name_JP;
				string opponentsName = opponentsLeader.Name_JP;
				return (pvpView == null) ? Routine2.Empty() : Routine2.Serial(pvpView.Build(playersLeader.Tribe, opponentsLeader.Tribe, playersName, opponentsName, playerLeaderTex, opponentLeaderTex, playersLeaderId, opponentLeaderId, PvPType.UNKNOWN, null, null, 0, 0, 0, 0), Routine2.Lazy(() => Routine2.Parallel(pvpView.Show(ShowWorld, delegate
				{
					_gameMaster.Board.FilledCells.Where((ICell cell) => cell.HasCard).Select((ICell cell) => GameBoardView.Instance[cell.Col, cell.Row].Piece)
						.ToList()
						.ForEach(delegate(GamePiece piece)
						{
							piece.RecoverySkillIcon();
						});
				}))), Routine2.Func(delegate
				{
					pvpView.Destroy();
				}));
			}));
		}

		/// <summary>
		/// Makes this battle's atlas, the world and both UIs visible. In PvP the loading progress
		/// view is also removed from the display list.
		/// </summary>
		private void ShowWorld()
		{
			PieceAtlas.SetVisible(_gameMaster.Battle.BattleID, true);
			if (ApplicationSettings.IsGameModePvP)
			{
				UniSWFUtils.RemoveFromDisplayList(progressView as DisplayObject);
			}
			WorldScene.Show();
			PlayerUI.Instance.visible = true;
			EnemyUI.Instance.visible = true;
		}

		/// <summary>
		/// Heals the player's deck between battles and animates the bar by the amount gained. It is
		/// skipped in first play and PvP, and when recovering unless the snapshot started on a
		/// multiple-battle stage.
		/// </summary>
		private IEnumerator RecoverHP()
		{
			if (ApplicationSettings.IsGameModeFirstPlay)
			{
				return Routine2.Empty();
			}
			if (ApplicationSettings.IsGameModePvP)
			{
				return Routine2.Empty();
			}
			if (IsRecovering && !_snapshoot.IsStartupOnMultipleBattleStage)
			{
				return Routine2.Empty();
			}
			return Routine2.Lazy(delegate
			{
				int addHP = _gameMaster.PlayersDeck.RecoverHP();
				return PlayerUI.Instance.Hpbar.RecoverHP(addHP);
			});
		}

		private IEnumerator NextState()
		{
			UnityEngine.Resources.UnloadUnusedAssets();
			// Stops the progress coroutine, which is no longer needed once setup ends.
			UnityUtils.StopCoroutine(setupProgressTask);
			// Outside PvP without recovery, the side with initiative moves first. When recovering,
			// the state comes from the snapshot: OPPONENT_TURN, END (mapped to BATTLE_END_PROCESS)
			// or PLAYERS_TURN, else initiative decides. In PvP, odd turns go to the initiative
			// holder and even turns to the other side. For example, TurnCount 2 with player
			// initiative gives OPPONENT_TURN.
			State state = (!ApplicationSettings.IsGameModePvP) ? ((!IsRecovering) ? ((!_gameMaster.HasPlayerInitiative) ? State.OPPONENT_TURN : State.PLAYERS_TURN) : ((!_snapshoot.IsRecoveryStartAt(State.OPPONENT_TURN)) ? ((!_snapshoot.IsRecoveryStartAt(State.END)) ? ((!_snapshoot.IsRecoveryStartAt(State.PLAYERS_TURN)) ? ((!_gameMaster.HasPlayerInitiative) ? State.OPPONENT_TURN : State.PLAYERS_TURN) : State.PLAYERS_TURN) : State.BATTLE_END_PROCESS) : State.OPPONENT_TURN)) : ((_gameMaster.TurnCount % 2 != 1) ? ((!_gameMaster.HasPlayerInitiative) ? State.PLAYERS_TURN : State.OPPONENT_TURN) : ((!_gameMaster.HasPlayerInitiative) ? State.OPPONENT_TURN : State.PLAYERS_TURN));
			// Relies on enum order: any state before BATTLE_END_PROCESS switches the snapshot to
			// recording.
			if (state < State.BATTLE_END_PROCESS)
			{
				_snapshoot.Mode = SnapShootMode.RECORD;
			}
			// The start time and state change happen only when the chain runs this returned step,
			// after the unload above.
			return Routine2.Func(delegate
			{
				_gameMaster.SetBattleStartTime();
				ChangeState(state);
			});
		}

		/// <summary>
		/// The HP bar is fetched through the factory and initialized with the deck's current, total
		/// and original total HP.
		/// </summary>
		private HpBar SetupHPBar(MutableDeckModel deck, Func<HpBar> factory, PlayerType type)
		{
			HpBar hpBar = factory();
			hpBar.Initialize(deck.CurrentHP, deck.TotalHP, deck.OriginalTotalHP, type, _gameMaster);
			return hpBar;
		}

		/// <summary>
		/// Opponent stamps are enabled outside first play, in PvP or when the battle has opponent
		/// lines.
		/// </summary>
		private bool IsOpponentStampEnable
		{
			get
			{
				return !ApplicationSettings.IsGameModeFirstPlay && (ApplicationSettings.IsGameModePvP || _gameMaster.BattleEnv.HasOpponentSerif);
			}
		}
	}
}
