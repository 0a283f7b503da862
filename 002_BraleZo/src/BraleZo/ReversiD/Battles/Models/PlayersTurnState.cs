/*
 * Runs the local player's turn in a battle, in either quest or PvP mode. Start chooses one of
 * three paths: resume a turn whose card was already drawn, show a pass dialog when the deck is
 * empty or no cell is puttable, or start a coroutine that stages the turn (warm-up, draw, turn
 * banner) and then enables input. A placement goes through SendTurn, which may be checked against
 * a scripted scenario, records a snapshot and plays the placement. The coroutine then waits until
 * allowNextTurn is set and calls NextState, which moves to END or OPPONENT_TURN. In PvP, callbacks
 * from the server turn routine set the shared flags, and Timeout picks a move when time runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Presentations.Pieces;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Chat;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
	/// <summary>
	/// Registers with the touch mediator in Start, so menu taps sent through SendMessage come back
	/// to Receive.
	/// </summary>
	public class PlayersTurnState : BattleState, IColleague
	{
		/// <summary>
		/// Assigned in the shown code only by PvPTask. In quest turns it stays null unless set
		/// elsewhere, so the null checks in SendTurn and ConfusedSubmit skip it.
		/// </summary>
		IPlaceCommand placeCommand;
		/// <summary>
		/// Set true by the first PvP turn callback. WaitStartPvPInteraction polls it every frame,
		/// and OnDownMenu checks it before re-enabling input.
		/// </summary>
		bool canInteractionOnPvP;
		/// <summary>
		/// Cleared when each turn is staged. It is set by OnLastDmgDispDestroied or by the last two
		/// PvP callbacks, and the WaitAllowNextState loops poll it before NextState runs.
		/// </summary>
		bool allowNextTurn;
		/// <summary>
		/// Holds the running turn coroutine so PreventTask can stop it. StartPresentation replaces
		/// it with the placement sequence.
		/// </summary>
		Routine2 task;
		
		/// <summary>
		/// SendTurn reports the real time elapsed since Start as thinking time. For example, Start
		/// at 10.0 s and a send at 14.5 s logs 4.5.
		/// </summary>
		float thinkStartTime;
		/// <summary>
		/// Set by DrawTask from UpdateBattleResult. When true, the turn skips input, adds one to
		/// TurnCount, waits one second and calls NextState.
		/// </summary>
		bool isBattleEndAfterDraw;
		PlayersTurnInteraction interaction;

		Vector2 placedCellLoc;

		/// <summary>
		/// In PvP the constructor subscribes to player disconnects, and TearDown removes that
		/// subscription.
		/// </summary>
		public PlayersTurnState(BattleMain main, BattleSnapShoot snapshoot = null) : base(main, snapshoot)
		{
			if (ApplicationSettings.IsGameModePvP == true)
			{
				PvP.Instance.PlayServer.DisconnectPlayerHandler += OnDisconnectPlayer;
			}
		}
		/// <summary>
		/// Input is stopped first and the send guard and think clock are reset, so nothing from an
		/// earlier turn carries over.
		/// </summary>
		override public void Start()
		{
			TouchEventMediator.Instance.AddColleague(this);

			bool isInternetMatch = ApplicationSettings.IsGameModePvP;
			StopInteraction();
			EnabledBackHardKey(true);
			_sendTurnSemaphore = false;
			thinkStartTime = Time.realtimeSinceStartup;

			// A PvP match against an NPC while offline calls the disconnect callback directly and
			// stages no turn.
			if ((isInternetMatch == true) &&
				(PvP.Instance.IsOpponentNPC == true) && (NetworkReachabilityChecker.IsOnline() == false))
			{
				PvP.Instance.PlayServer.InvokeDisconnectPlayerCallBack(null);
				return;
			}
			else if (isInternetMatch == true)
			{
				ChatPresentation.Instance.SetStampEnable(MainBattleBridge.GetSettingStamp());
				ChatPresentation.EnabledAll();
			}

			// Outside PvP, a turn that was already drawn is resumed without drawing again or
			// counting the turn again. Removing the handler before adding it keeps a single
			// subscription.
			if ((isInternetMatch == false) && (_gameMaster.IsAlreadyDrawnThisTurn == true))
			{
				DamageDisplay.OnLastDmgDispDestroied -= OnLastDmgDispDestroied;
				DamageDisplay.OnLastDmgDispDestroied += OnLastDmgDispDestroied;
				StartInteraction();
				return;
			}
			else
			{
				_gameMaster.BattleKPI.AddTurnCount();
			}

			if (_gameMaster.PlayersDeck.IsEmpty == true)
			{
				StopAllInteraction();
				ShowPassDialog();
			}
			else if (_gameMaster.HasPlayerPuttableCell == false)
			{
				StopAllInteraction();
				ShowPassDialog();
			}
			else
			{
				// The player's first turn is turn 1 when the player moves first, otherwise turn 2.
				// For example, no initiative and TurnCount 2 gives true, so StagingTask shows the
				// one-shot banner.
				bool isFirstTurn = ((_gameMaster.HasPlayerInitiative == true) && (_gameMaster.TurnCount == 1)) || 
									((_gameMaster.HasPlayerInitiative == false) && (_gameMaster.TurnCount == 2));
				task = (isInternetMatch == false) ? QuestTask(isFirstTurn) : PvPTask(isFirstTurn);
				UnityUtils.StartCoroutine(task);
			}
		}

		/// <summary>
		/// Stops the running coroutine, if any, and forgets it.
		/// </summary>
		void PreventTask()
		{
			if (task != null)
			{
				task.Stop();
			}
			task = null;
		}

		/// <summary>
		/// Subscribes the tap handler each time it is called. StartInteraction calls
		/// DisposeInteraction, which unsubscribes through DisableMenu, before calling this, so
		/// repeated starts do not stack handlers.
		/// </summary>
		void EnableMenu()
		{
			if ((ApplicationSettings.IsGameModeQuest == true) || (ApplicationSettings.IsGameModePvP == true))
			{
				EnemyUI ui = EnemyUI.Instance as EnemyUI;
				if (ui == null) { return; }

				ui.EnableMenu();
				ui.MenuHitArea.Tapped += OnTapMenuButtonHandler;
			}
		}

		void DisableMenu()
		{
			EnemyUI ui = EnemyUI.Instance as EnemyUI;
			if (ui == null) { return; }

			ui.DisableMenu();
			ui.MenuHitArea.Tapped -= OnTapMenuButtonHandler;
		}

		Routine2 QuestTask(bool isFirstTurn)
		{
			allowNextTurn = false;
			DamageDisplay.OnLastDmgDispDestroied += OnLastDmgDispDestroied;

			// The boss line plays only when BattleID is 1. The NPC chat check and the choice
			// between ending and starting input are deferred with Lazy until staging has finished.
			return Routine2.Serial(
				(_gameMaster.Battle.BattleID != 1 ? Routine2.Empty() : Routine2.Lazy(BossSerif)),
				StagingTask(isFirstTurn),

				Routine2.Lazy(() =>
				{
					NPCChatProxy.Instance.CheckCondition(_gameMaster);

					if (isBattleEndAfterDraw)
					{
						_gameMaster.TurnCount += 1;
						return Routine2.Then(1f,
							Routine2.Func(NextState)
						);
					}
					else
					{
						// 自分のライフを増やすカードが表オ裏かのどちらかの状態で引いたとき
						// 実際にライフを増やす前にカーソルが生成されると、変な場所にカーソルが見えてしまう
						// そのため、ライフを増やす処理を行った後にカーソル生成をする
						BackstagePresentation.PlayerBS.CreateCursor();
						StartInteraction();
						return ChatPresentation.Instance.ShowNPCChat(_gameMaster);
					}
				})
			);
		}

		/// <summary>
		/// After staging, runs three branches in parallel: the server turn routine, a wait for
		/// permission followed by the cursor and input, and the NPC chat. The first callback allows
		/// input, Timeout supplies a move, and the other two callbacks allow the next state.
		/// </summary>
		Routine2 PvPTask(bool isFirstTurn)
		{
			canInteractionOnPvP = false;
			allowNextTurn = false;
			// A new command object each turn keeps a move recorded in an earlier turn from
			// carrying over.
			placeCommand = new PlaceCommand();

			return Routine2.Serial(
				StagingTask(isFirstTurn),

				Routine2.Lazy(() =>
				{
					NPCChatProxy.Instance.CheckCondition(_gameMaster);

					if (isBattleEndAfterDraw)
					{
						_gameMaster.TurnCount += 1;
						return Routine2.Then(1f,
							Routine2.Func(NextState)
						);
					}
					else
					{
						return Routine2.Parallel(
							PvP.Instance.Game_TurnOwner(placeCommand, () =>
							{
								canInteractionOnPvP = true;
							}, Timeout, () =>
							{
								allowNextTurn = true;
							}, () =>
							{
								allowNextTurn = true;
							}),

							Routine2.Serial(
								WaitStartPvPInteraction(),
								Routine2.Func(BackstagePresentation.PlayerBS.CreateCursor),
								Routine2.Func(() =>
								{
									StartInteraction();
								})
							),

							Routine2.Lazy(() =>
							{
								return ChatPresentation.Instance.ShowNPCChat(_gameMaster);
							})
						);
					}
				})
			);
		}

		IEnumerator StagingTask(bool isFirstTurn)
		{
			if (isFirstTurn == true)
			{
				return Routine2.Serial(
					TurnWarmUpTask(),
					Routine2.Parallel(
						DrawTask(),
						ShowTurnStart()
					)
				);
			}
			else
			{
				// On later turns, the banner slides in, the warm-up runs, and then the draw runs
				// alongside the banner sliding out after 0.8 seconds.
				TurnStartDisplay display = TurnStartDisplay.Create(PlayerType.PLAYER, _gameMaster.PlayersRegion);
				return Routine2.Serial(
					display.ShowIn(true),
					TurnWarmUpTask(),
					Routine2.Parallel(
						DrawTask(),
						Routine2.Then(0.8f,
							display.ShowOut(true)
						)
					)
				);
			}
		}
		IEnumerator DrawTask()
		{
			// Combo highlights are set up only when the battle goes on after the draw. In
			// first-play mode only the third backstage entry (index 2) is used and its cells are
			// coloured.
			return Routine2.Serial(
				Draw(),
				Routine2.Func(() =>
				{
					isBattleEndAfterDraw = _gameMaster.UpdateBattleResult();
					if (isBattleEndAfterDraw == false)
					{
						ICard comboedCard =
							(ApplicationSettings.IsGameModeFirstPlay == true) ?
							_gameMaster.PlayersDeck.BackStage.AllEntries[2] : null;
						// 1コンボ専用の更新処理
						ComboablePresentation.Initialize(_gameMaster, (comboedCard == null) ? _gameMaster.PlayersDeck.BackStage.Entries : new List<ICard> { comboedCard });
						if (comboedCard != null)
						{
							ComboablePresentation.UpdateCellColor(comboedCard);
						}
					}
				})
			);
		}
		IEnumerator TurnWarmUpTask()
		{
			// The warm-up runs in first-play mode or from turn 3 on. For example, TurnCount 2 in a
			// normal battle gets an empty routine.
			return (ApplicationSettings.IsGameModeFirstPlay || (_gameMaster.TurnCount > 2)) ?
				Routine2.Lazy(() =>
				{
					return BattleWarmup.WarmupPlayersTurn(_gameMaster, false);
				}) : Routine2.Empty();
		}
		IEnumerator Draw()
		{
			return Routine2.Lazy(() => _gameMaster.Draw(_gameMaster.PlayersRegion, BattleContext.NORMAL));
		}
		IEnumerator WaitStartPvPInteraction()
		{
			// The waiting indicator stays up until the server callback sets canInteractionOnPvP,
			// which is checked once per frame.
			PlayerUI.Instance.ShowWaitingOpponent();
			while (canInteractionOnPvP == false)
			{
				yield return null;
			}

			PlayerUI.Instance.HideWaitingOpponent();
		}

		IEnumerator ShowTurnStart()
		{
			return TurnStartDisplay.Create(PlayerType.PLAYER, _gameMaster.PlayersRegion).Show(true);
		}

		// // // // // // // // // // // // // // // // 
		// イベント

		void OnTapMenuButtonHandler(object sender, EventArgs e)
		{
			SendMessage(new TouchScriptMessage(BattleUIEvent.TapMenuButton, this, sender, e));
		}

		void OnDownMenu()
		{
			// A tap is ignored while the menu button has mouse input disabled. When the menu
			// closes, input resumes in quest mode, or in PvP once the turn allows it.
			if (!EnemyUI.Instance.MenuBtn.mouseEnabled) { return; }

			StopAllInteraction();
			_menuCntrl.Show(this.OnBattleGiveUp, () =>
			{
				if ((ApplicationSettings.IsGameModeQuest == true) || ((ApplicationSettings.IsGameModePvP == true) && (canInteractionOnPvP == true)))
				{
					StartInteraction();
				}
			});
		}

		void OnBattleGiveUp()
		{
			// Giving up changes the state only in quest mode.
			if (ApplicationSettings.IsGameModeQuest == true)
			{
				ChangeState(State.GIVEUP);
			}
		}

		void ShowPassDialog()
		{
			EnableInteraction = false;
			// Whatever result the dialog returns, the pass is played and then NextState runs.
			MainBattleBridge.CreatePassDialog(string.Empty, "あなたはパスです", (IAlert sender, int result) =>
			{
				UnityUtils.StartCoroutine(
					Routine2.Serial(
						_gameMaster.Pass(BattleContext.NORMAL),
						Routine2.Func(NextState)
					)
				);
			});
		}

		void NextState()
		{
			// Clears the piece selection before choosing END when the result is decided, or
			// OPPONENT_TURN otherwise.
			PieceInteractionProxy.Instance.DeselectPieceAll();

			if (_gameMaster.UpdateBattleResult() == true)
			{
				ChangeState(State.END);
			}
			else
			{
				ChangeState(State.OPPONENT_TURN);
			}
		}

		/// <summary>
		/// 持ち時間が過ぎた時の行動を提供する。
		/// </summary>
		IPlaceCommand Timeout()
		{
			StopInteraction();
			BackstagePresentation.RemoveCursor();

			// If the player already placed a move, that recorded command is returned unchanged.
			if (placeCommand.HasCommand == true) 
			{
				return placeCommand; 
			}

			if (_sendTurnSemaphore == true)
			{
				Debug.LogWarning("sendturn already has been called.");
				return placeCommand;
			}

			// ランダムに決定する
			List<ICell> cells = _gameMaster.Board.PuttableCells(_gameMaster.PlayersRegion);
			// Random.value times the cell count, floored, gives the index. For example, 4 cells
			// and 0.62 give 2.48, so index 2.
			float random = UnityEngine.Random.value * cells.Count;
			ILocation loc = cells[UnityEngine.Mathf.FloorToInt(random)].Location;

			// 1番強いカードに決定する
			List<ICard> playerCards = _gameMaster.PlayersDeck.BackStage.Entries;
			// Picks the highest ATK. On a tie, FirstOrDefault takes the earliest card in list
			// order.
			int strongest = playerCards.Max((card) => card.ATK);
			string uqid = playerCards.FirstOrDefault((card) => card.ATK == strongest).UqId;
			BackstagePresentation.PlayerBS.SelectGameFigure(uqid);

			if (_gameMaster.ConfusionRegistry.IsConfusing(uqid) == true)
			{
				// The first confused attempt starts the roulette and submits after 1.5 seconds. If
				// the roulette is already spinning, it submits with no delay.
				var isFirstConfusedTrial = (ConfusePresentation.IsDoingRoulette == false);
				if (isFirstConfusedTrial == true)
				{
					ConfusePresentation.Update(uqid);
				}

				ConfusedSubmit((isFirstConfusedTrial == true) ? 1.5f : 0f, loc);
			}
			else
			{
				if (ConfusePresentation.IsDoingRoulette == true)
				{
					ConfusePresentation.Update(uqid);
				}
				SendTurn(loc.Col, loc.Row, uqid);
			}

			// The move is recorded in the command so the PvP routine receives it as the timeout
			// result.
			placeCommand.Place(loc.Col, loc.Row, uqid);

			return placeCommand;
		}

		/// <summary>
		/// ステート状態になっていなくても切断できるようにしたので継承
		/// </summary>
		internal override void Disconnect(string message = null)
		{
			// Also stops the turn coroutine and all input, so nothing continues after the
			// disconnect.
			base.Disconnect(message);
			PreventTask();
			StopAllInteraction();
		}

		public override void TearDown()
		{
			TouchEventMediator.Instance.RemoveColleague(this);
			EnabledBackHardKey(false);

			DamageDisplay.OnLastDmgDispDestroied -= OnLastDmgDispDestroied;
			CloseBattleMenu();
			BackstagePresentation.RemoveCursor();
			DisposeInteraction();

			if (ApplicationSettings.IsGameModePvP == true)
			{
				// If the play server is gone, the disconnect handler removal is skipped.
				if (PvP.Instance.PlayServer == null) { return; }
				PvP.Instance.PlayServer.DisconnectPlayerHandler -= OnDisconnectPlayer;
			}
		}

		public override void Update()
		{
			if (interaction == null) { return; }
			interaction.Update();
		}

		public bool EnableInteraction 
		{ 
			// Reads false and ignores writes while no interaction object exists.
			get { return (interaction != null) ? interaction.DetectInteraction : false; }
			private set { if (interaction != null) { interaction.DetectInteraction = value; } }
		}
		
		void StartInteraction()
		{
			// Any previous interaction is destroyed before a new one is made, then all pieces
			// become selectable.
			DisposeInteraction();

			EnableMenu();
			interaction = new PlayersTurnInteraction(this);

			PieceInteractionProxy.Instance.SetEnabledAllPiece(new PieceMessage(_gameMaster, true));
			PieceInteraction.CanSelectPiece = true;
		}
		void StopAllInteraction()
		{
			// StopInteraction only pauses detection and selection. This method also hides card
			// details and disables the pieces, while DisposeInteraction destroys the interaction
			// object.
			StopInteraction();

			CharaDetailPresentation.Hide();
			PieceInteractionProxy.Instance.SetEnabledAllPiece(new PieceMessage(_gameMaster, false));
		}
		void StopInteraction()
		{
			DisableMenu();
			EnableInteraction = false;
			PieceInteraction.CanSelectPiece = false;
		}
		void DisposeInteraction()
		{
			DisableMenu();

			if (interaction != null)
			{
				interaction.Destroy();
			}

			interaction = null;
		}

		bool _sendTurnSemaphore = false;

		/// <summary>
		/// Returns false for a repeated call, a move that differs from the scenario, or an
		/// exception. It returns true once the placement presentation has started.
		/// </summary>
		internal bool SendTurn(int col, int row, string uqid)
		{
			if (_sendTurnSemaphore == true)
			{
				Debug.LogWarning("call SendTurn twice.");
				return false;
			}

			try
			{
				_gameMaster.BattleKPI.SetElapsedTime(uqid, (Time.realtimeSinceStartup - thinkStartTime), _gameMaster.TurnCount);

				#region シナリオ用ロジック

				// Tutorial battles before turn 6 and first play before turn 13 follow scripted
				// moves. A scripted cell with Col and Row of 0 or more must match, and so must a
				// non-null UqId. Errors from the lookup are logged and the move is allowed.
				if ((
					(ApplicationSettings.IsGameModeHowToBattle == true) && (_gameMaster.TurnCount < 6)
					) ||
					(
						(ApplicationSettings.IsGameModeFirstPlay == true) && (_gameMaster.TurnCount < 13) // 初戦時：ターン13のイベントバトルまでの演出制御
					))
				{
					try
					{
						IPlaceCommand pc = BattleScenario.GetScenario(_gameMaster);
						if (pc.Col > -1 && pc.Row > -1)
						{
							if (pc.Col != col || pc.Row != row)
							{
								return false;
							}

							if( (pc.UqId != null) && (pc.UqId != uqid) )
							{
								return false;
							}
						}
					}
					catch (Exception ex)
					{
						Debug.LogError( ex );
					}
				}
				#endregion

				// The guard is set only after the scenario checks pass, so a rejected move can be
				// retried.
				_sendTurnSemaphore = true;
				StopInteraction();
				CloseBattleMenu();

				MutableDeckModel deck = _gameMaster.PlayersDeck;
				if(placeCommand != null)
				{
					placeCommand.Place(col, row, uqid);
				}
				// StartPresentation runs the returned enumerator later. Quest mode records
				// OPPONENT_TURN as the resume state, and other modes record PLAYERS_TURN.
				IEnumerator turn = _gameMaster.PutPiece(_gameMaster.PlayersRegion, deck.BackStage.GetCardByUqId(uqid), col, row, BattleContext.NORMAL);
				if (ApplicationSettings.IsGameModeQuest == true)
				{
					_snapshoot.RecordSnapshoot( State.OPPONENT_TURN, _gameMaster, RecoveryState.NORMAL_RECOVERING);
				}
				else
				{
					_snapshoot.RecordSnapshoot(State.PLAYERS_TURN, _gameMaster, RecoveryState.NORMAL_RECOVERING);
				}

				StartPresentation(
					Routine2.Serial(
						turn,
						((_gameMaster.CheckEndOfGame() == true) ? Routine2.Empty() : Routine2.Lazy(() =>
						{
							return BattleVoice.SayBossVoice(GetBossCard(), _gameMaster.OpponentsDeck);
						})) 
					),
					uqid
				);

				return true;
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
				return false;
			}
		}

		internal void ConfusedSubmit(float delay = 0f, ILocation location = null)
		{
			// Submits the currently selected card. Without a location, DecideLoction chooses one
			// from the current region's puttable cells.
			string uqid = BackstagePresentation.PlayerBS.SelectedFiguresInternalID;

			StopInteraction();
			AudioManager.PlayAudioEvent("sfx_sys002");

			if (location == null)
			{
				location = ConfusionRegistry.DecideLoction(_gameMaster.Battle.BattleNO, "1234", true, _gameMaster.TurnCount, _gameMaster.Board.PuttableCells(_gameMaster.CurrentRegion)).Location;
			}

			if (placeCommand != null)
			{
				placeCommand.Place(location.Col, location.Row, uqid);
			}

			// Waits the delay, settles the roulette on the location, pauses 0.3 seconds, then
			// sends the turn.
			UnityUtils.StartCoroutine(
				Routine2.Serial(
					Routine2.Wait(delay),
					ConfusePresentation.FixRoulette(location, 10f, 2f),
					Routine2.Wait(0.3f),
					Routine2.Func(() => { SendTurn(location.Col, location.Row, uqid); })
				)
			);
		}

		void StartPresentation(IEnumerator presentation, string cardUqId)
		{
			// Clears the combo highlights and submits the card. After the presentation, it waits
			// for allowNextTurn in the way the mode requires before NextState.
			ComboablePresentation.Dispose();
			DisableMenu();
			BackstagePresentation.PlayerBS.Submit(cardUqId);
			task = Routine2.Serial(
				presentation,
				Routine2.Lazy(() =>
				{
					return (ApplicationSettings.IsGameModePvP == true) ? WaitAllowNextState_PvP() : WaitAllowNextState();
				}),
				Routine2.Func(NextState)
			);

			UnityUtils.StartCoroutine(task);
		}

		/// <summary>
		/// The PvP variant shows the waiting-for-opponent indicator while it waits.
		/// </summary>
		IEnumerator WaitAllowNextState_PvP()
		{
			PlayerUI.Instance.ShowWaitingOpponent();
			while (allowNextTurn == false)
			{
				yield return null;
			}

			PlayerUI.Instance.HideWaitingOpponent();
		}

		IEnumerator WaitAllowNextState()
		{
			while (allowNextTurn == false)
			{
				yield return null;
			}
		}

		private void OnLastDmgDispDestroied(PlayerType type)
		{
			// Sets the flag for either player type.
			allowNextTurn = true;
		}

		protected override void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
		{
			// Ignored while an alert is open. Without a board controller it opens the menu;
			// otherwise it closes the menu and restarts input.
			if (Alert.IsActive == true)
			{
				return;
			}

			if( _boardCntrl == null )
			{
				OnDownMenu();
				return;
			}

			_menuCntrl.Close();
			StartInteraction();
		}

		#region IColleague
		
		public bool Receivable { get { return true; } }
		public void SendMessage(ITouchMessage message = null)
		{
			TouchEventMediator.Instance.Listen(message);
		}
		public void Receive(ITouchMessage message)
		{
			// Menu taps arrive here from OnTapMenuButtonHandler through the mediator. A Destroy
			// event unregisters this colleague.
			if (message.TouchEvent == BattleUIEvent.TapMenuButton)
			{
				OnDownMenu();
			}
			else if (message.TouchEvent == BattleUIEvent.Destroy)
			{
				DestroyColleague();
			}
		}
		public void DestroyColleague()
		{
			TouchEventMediator.Instance.RemoveColleague(this);
		}

		#endregion
	}
}
