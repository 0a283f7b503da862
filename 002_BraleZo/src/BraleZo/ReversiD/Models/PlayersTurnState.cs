/*
 * Runs the local player's turn in a battle. Start either reopens input, shows a pass dialog, or
 * launches a staging coroutine that warms up, draws and then opens touch input; in PvP, input
 * opens only once the server signals that this player may act. PlayersTurnInteraction polls
 * touches each frame, raycasts the tapped board cell and passes its column and row to SendTurn.
 * SendTurn checks scripted placements, places the piece, records a snapshot and plays the
 * presentation, after which NextState moves to END or OPPONENT_TURN. The _sendTurnSemaphore flag
 * is reset in Start, so SendTurn and the PvP Timeout path can commit a move at most once per turn,
 * and menu taps travel through TouchEventMediator back into Receive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Banners;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Chat;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Environments.Events;
using BraleZo.ReversiD.Extensions;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Presentations.Pieces;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using SimpleJSON;
using UniLinq;
using PlayerBS = BraleZo.ReversiD.Presentations.BackstagePresentation.PlayerBS;
using Screen = UnityEngine.Screen;
using Time = UnityEngine.Time;

namespace BraleZo.ReversiD.Models
{
	public class PlayersTurnState : BattleState, IColleague
	{
		/// <summary>
		/// Only PvPTask assigns this, so outside PvP it stays null and SendTurn skips recording the
		/// move on it.
		/// </summary>
		IPlaceCommand placeCommand;
		/// <summary>
		/// The callback given to Game_TurnOwner sets this true. WaitStartPvPInteraction spins until
		/// then, and in PvP the menu's close callback restores input only when it is true.
		/// </summary>
		bool canInteractionOnPvP;
		Routine2 task;
		/// <summary>
		/// Reset in Start. SendTurn reports the real time since then to BattleKPI as the thinking
		/// time.
		/// </summary>
		float thinkStartTime;
		PlayersTurnInteraction interaction;
		UnityEngine.Vector2 placedCellLoc;
		/// <summary>
		/// Set by a committed SendTurn and cleared only in Start, so a second SendTurn or a later
		/// Timeout in the same turn is refused.
		/// </summary>
		bool _sendTurnSemaphore;

		/// <summary>
		/// In PvP the disconnect handler is subscribed here and unsubscribed in TearDown.
		/// </summary>
		public PlayersTurnState(BattleMain main, BattleSnapShoot snapshoot = null) : base(main, snapshoot)
		{
			if (ApplicationSettings.IsGameModePvP)
			{
				PvP.Instance.PlayServer.DisconnectPlayerHandler += OnDisconnectPlayer;
			}
		}

		public override void Start()
		{
			TouchEventMediator.Instance.AddColleague(this);

			var isPvP = ApplicationSettings.IsGameModePvP;
			// Input and the menu are shut off before choosing a branch, so none of the paths below
			// starts with stale input enabled.
			StopInteraction();
			EnabledBackHardKey(true);
			_sendTurnSemaphore = false;
			this.thinkStartTime = Time.realtimeSinceStartup;
			if (isPvP)
			{
				ChatPresentation.Instance.SetStampEnable(MainBattleBridge.GetSettingStamp());
				ChatPresentation.EnabledAll();
			}

			// Outside PvP, once this turn's draw has happened, staging is skipped and input
			// reopens directly.
			if (!isPvP && _gameMaster.IsAlreadyDrawnThisTurn)
			{
				StartInteraction();
			}
			else if (_gameMaster.PlayersDeck.IsEmpty)
			{
				StopAllInteraction();
				ShowPassDialog();
			}
			else if (!_gameMaster.HasPlayerPuttableCell)
			{
				StopAllInteraction();
				ShowPassDialog();
			}
			else
			{
				// The player's first turn is turn 1 with initiative and turn 2 without. For
				// example, without initiative TurnCount 2 gives true, and StagingTask then uses
				// the combined turn-start display instead of a separate show-in.
				var isFirstTurn = (_gameMaster.HasPlayerInitiative && _gameMaster.TurnCount == 1) ||
				                  (!_gameMaster.HasPlayerInitiative && _gameMaster.TurnCount == 2);
				task = isPvP ? PvPTask(isFirstTurn) : QuestTask(isFirstTurn);
				UnityUtils.StartCoroutine(task);
			}
		}

		void EnableMenu()
		{
			if (ApplicationSettings.IsGameModeQuest || ApplicationSettings.IsGameModePvP)
			{
				var ui = EnemyUI.Instance as EnemyUI;
				if (ui == null) return;
				ui.EnableMenu();
				ui.MenuHitArea.Tapped += OnTapMenuButtonHandler;
			}
		}

		void DisableMenu()
		{
			var ui = EnemyUI.Instance as EnemyUI;
			if (ui == null) return;
			ui.DisableMenu();
			ui.MenuHitArea.Tapped -= OnTapMenuButtonHandler;
		}

		/// <summary>
		/// Runs in order: a boss line only when BattleID is 1, staging, cursor creation and the NPC
		/// chat condition check. Input opens before the NPC chat is shown.
		/// </summary>
		Routine2 QuestTask(bool isFirstTurn)
		{
			return Routine2.Serial(
				_gameMaster.Battle.BattleID != 1 ? Routine2.Empty() : Routine2.Lazy(BossSerif),
				StagingTask(isFirstTurn),
				Routine2.Func(PlayerBS.CreateCursor),
				Routine2.Func(() => NPCChatProxy.Instance.CheckCondition(_gameMaster, null)),
				Routine2.Func(StartInteraction),
				Routine2.Lazy(() => ChatPresentation.Instance.ShowNPCChat(_gameMaster))
			);
		}


		/// <summary>
		/// After staging, three routines run in parallel. One is the server turn exchange, which
		/// sets canInteractionOnPvP and receives Timeout. Another waits for that flag before
		/// creating the cursor and opening input. The third shows the NPC chat.
		/// </summary>
		Routine2 PvPTask(bool isFirstTurn)
		{
			// Cleared so that WaitStartPvPInteraction blocks until the server's callback for this
			// turn.
			canInteractionOnPvP = false;
			placeCommand = new PlaceCommand();

			return Routine2.Serial(
				StagingTask(isFirstTurn),
				Routine2.Func(() => NPCChatProxy.Instance.CheckCondition(_gameMaster, null)),
				Routine2.Parallel(
					PvP.Instance.Game_TurnOwner(placeCommand, () => canInteractionOnPvP = true, Timeout),
					Routine2.Serial(
						WaitStartPvPInteraction(),
						Routine2.Func(PlayerBS.CreateCursor),
						Routine2.Func(StartInteraction)
					),
					Routine2.Lazy(() => ChatPresentation.Instance.ShowNPCChat(_gameMaster))
				)
			);
		}

		IEnumerator StagingTask(bool isFirstTurn)
		{
			Routine2 staging;

			// On the first turn the turn-start display plays alongside the draw. Later turns show
			// the transition in before warm-up, and its show-out is passed to Routine2.Then with
			// 0.8f alongside the draw.
			if (isFirstTurn)
			{
				staging = Routine2.Serial(
					TurnWarmUpTask(),
					Routine2.Parallel(DrawTask(), ShowTurnStart())
				);
			}
			else
			{
				var transition = TurnStartDisplay.Create(PlayerType.PLAYER, _gameMaster.PlayersRegion);
				staging = Routine2.Serial(
					transition.ShowIn(true),
					TurnWarmUpTask(),
					Routine2.Parallel(
						DrawTask(),
						Routine2.Then(0.8f, transition.ShowOut(true))
					)
				);
			}

			return staging;
		}

		/// <summary>
		/// After drawing, combo highlighting is initialised with all backstage entries. In
		/// first-play mode only the entry at index 2 of AllEntries is used, and its cell colours
		/// are updated.
		/// </summary>
		IEnumerator DrawTask()
		{
			return Routine2.Serial(
				Draw(),
				Routine2.Func(() =>
				{
					ICard firstInitialPiece;
					if (ApplicationSettings.IsGameModeFirstPlay)
					{
						var card = _gameMaster.PlayersDeck.BackStage.AllEntries[2];
						firstInitialPiece = card;
					}
					else
					{
						firstInitialPiece = null;
					}

					var card2 = firstInitialPiece;
					ComboablePresentation.Initialize(_gameMaster,
						(card2 == null) ? _gameMaster.PlayersDeck.BackStage.Entries : new List<ICard>
						{
							card2
						});
					if (firstInitialPiece != null)
					{
						ComboablePresentation.UpdateCellColor(firstInitialPiece);
					}
				})
			);
		}

		IEnumerator TurnWarmUpTask()
		{
			// Warm-up runs in first-play mode or from turn 3 onward; otherwise turns 1 and 2 skip
			// it.
			return ApplicationSettings.IsGameModeFirstPlay || _gameMaster.TurnCount > 2
				? Routine2.Lazy(() => BattleWarmup.WarmupPlayersTurn(_gameMaster, false))
				: Routine2.Empty();
		}

		IEnumerator Draw()
		{
			return Routine2.Lazy(() => _gameMaster.Draw(_gameMaster.PlayersRegion, false));
		}

		/// <summary>
		/// Shows the waiting-for-opponent indicator and yields once per frame until the server
		/// callback sets canInteractionOnPvP.
		/// </summary>
		IEnumerator WaitStartPvPInteraction()
		{
			var ui = (PlayerUI) PlayerUI.Instance;
			ui.ShowWaitingOpponent();

			while (!canInteractionOnPvP)
			{
				yield return null;
			}

			ui.HideWaitingOpponent();
		}

		IEnumerator ShowTurnStart()
		{
			return TurnStartDisplay.Create(PlayerType.PLAYER, _gameMaster.PlayersRegion).Show(true);
		}

		void OnTapMenuButtonHandler(object sender, EventArgs e)
		{
			SendMessage(new TouchScriptMessage(BattleUIEvent.TapMenuButton, this, sender, e));
		}

		void OnDownMenu()
		{
			if (!((EnemyUI) EnemyUI.Instance).MenuBtn.mouseEnabled)
			{
				//暗転中はメニューは開かない
				return;
			}

			// Input stays stopped while the menu is open. The first callback gives up only in
			// quest mode. The second restores input in quest mode, or in PvP once the server has
			// let this player act.
			StopAllInteraction();
			_menuCntrl.Show(() =>
			{
				if (ApplicationSettings.IsGameModeQuest)
				{
					ChangeState(State.GIVEUP);
				}
			}, () =>
			{
				if (ApplicationSettings.IsGameModeQuest || ApplicationSettings.IsGameModePvP && canInteractionOnPvP)
				{
					StartInteraction();
				}
			});
		}

		void ShowPassDialog()
		{
			EnableInteraction = false;
			var message = "あなたはパスです";
			// The diagnostic code is appended only when DiagnosticUtils reports an error on the
			// player's first turn, the same test as isFirstTurn in Start.
			if (DiagnosticUtils.HasError() && (_gameMaster.HasPlayerInitiative && _gameMaster.TurnCount == 1 ||
			                                   !_gameMaster.HasPlayerInitiative && _gameMaster.TurnCount == 2))
			{
				message += "\ncode: " + DiagnosticUtils.DiagnosticCodeNumber();
			}

			// Confirming runs the pass and then moves on, directly against an NPC opponent or
			// after the server accepts the pass. A failed send is only logged, so the state does
			// not advance.
			MainBattleBridge.CreatePassDialog(string.Empty, message, delegate(IAlert sender, int result)
			{
				UnityUtils.StartCoroutine(Routine2.Serial(
					_gameMaster.Pass(),
					Routine2.Func(() =>
					{
						if (PvP.Instance.IsOpponentNPC)
						{
							NextState();
						}
						else
						{
							SendPass(NextState, UnityEngine.Debug.LogError);
						}
					})
				));
			});
		}

		/// <summary>
		/// Outside PvP nothing is sent and success runs at once.
		/// </summary>
		void SendPass(Action success, Action<string> error)
		{
			if (ApplicationSettings.IsGameModePvP)
			{
				var contents = new JSONClass();
				contents["pass"].AsBool = true;

				PvP.Instance.PlayServer.Game(CommandType.PASS, contents, string.Empty, success, error);
			}
			else
			{
				if (success != null)
					success.Invoke();
			}
		}

		/// <summary>
		/// All pieces are deselected first. The state goes to END when UpdateBattleResult returns
		/// true, otherwise to OPPONENT_TURN.
		/// </summary>
		void NextState()
		{
			PieceInteractionProxy.Instance.DeselectPieceAll();

			if (_gameMaster.UpdateBattleResult())
			{
				ChangeState(State.END);
			}
			else
			{
				ChangeState(State.OPPONENT_TURN);
			}
		}

		/// <summary>
		/// Given to Game_TurnOwner as its fallback. If a move was already committed it returns the
		/// recorded command. Otherwise it picks a random puttable cell and the first backstage card
		/// with the highest ATK; for example, a Random.value of 0.5 with 4 cells gives index 2.
		/// </summary>
		IPlaceCommand Timeout()
		{
			if (_sendTurnSemaphore)
			{
				UnityEngine.Debug.LogWarning("sendturn already has been called.");
				return placeCommand;
			}

			PlayerBS.RemoveCursor();

			//置ける場所からせめて置く場所をランダムに決める.
			var puttableCells = _gameMaster.Board.PuttableCells(_gameMaster.PlayersRegion);
			int pos = (int) (UnityEngine.Random.value * puttableCells.Count);
			ICell cell = puttableCells[pos];
			ILocation location = cell.Location;

			var entries = _gameMaster.PlayersDeck.BackStage.Entries;
			var strongest = entries.Max(card => card.ATK);
			var data = entries.FirstOrDefault(card => card.ATK == strongest);

			//情報を送る.
			PlayerBS.SelectGameFigure(data.UqId);
			SendTurn(location.Col, location.Row);
			placeCommand.Place(location.Col, location.Row, data.UqId);

			return placeCommand;
		}

		/// <summary>
		/// After the base handling, any running staging or presentation coroutine held in task is
		/// stopped, and all input is shut off.
		/// </summary>
		protected override void Disconnect(string message = null)
		{
			base.Disconnect(message);
			if (task != null) task.Stop();
			StopAllInteraction();
		}

		/// <summary>
		/// When PlayServer is null the method returns before unsubscribing the disconnect handler.
		/// </summary>
		public override void TearDown()
		{
			TouchEventMediator.Instance.RemoveColleague(this);

			EnabledBackHardKey(false);
			CloseBattleMenu();
			PlayerBS.RemoveCursor();
			DisposeInteraction();

			if (ApplicationSettings.IsGameModePvP)
			{
				if (PvP.Instance.PlayServer == null) return;

				PvP.Instance.PlayServer.DisconnectPlayerHandler -= OnDisconnectPlayer;
			}
		}

		/// <summary>
		/// The per-frame update is forwarded only while an interaction exists.
		/// </summary>
		public override void Update()
		{
			if (interaction == null) return;
			interaction.Update();
		}

		/// <summary>
		/// Reads false when there is no interaction, and the setter does nothing in that case.
		/// </summary>
		public bool EnableInteraction
		{
			get { return interaction != null && interaction.DetectInteraction; }
			private set
			{
				if (interaction == null) return;
				interaction.DetectInteraction = value;
			}
		}

		/// <summary>
		/// Disposing first also unsubscribes the menu tap handler, so the EnableMenu that follows
		/// never leaves it subscribed twice.
		/// </summary>
		void StartInteraction()
		{
			DisposeInteraction();
			EnableMenu();
			interaction = new PlayersTurnInteraction(this);

			PieceInteractionProxy.Instance.SetEnabledAllPiece((PieceMessage) new PieceMessage(_gameMaster, true));
			PieceInteraction.CanSelectPiece = true;
		}

		/// <summary>
		/// Unlike StopInteraction, this also hides the character detail and disables every piece.
		/// </summary>
		void StopAllInteraction()
		{
			StopInteraction();
			CharaDetailPresentation.Hide();
			PieceInteractionProxy.Instance.SetEnabledAllPiece((PieceMessage) new PieceMessage(_gameMaster, false));
		}

		/// <summary>
		/// Keeps the interaction object but stops it from reading touches.
		/// </summary>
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

		/// <summary>
		/// Clears combo highlights and the menu, submits the backstage, then plays the presentation
		/// followed by NextState. It is kept in task so Disconnect can stop it.
		/// </summary>
		void StartPresentation(IEnumerator presentation)
		{
			ComboablePresentation.Dispose();
			DisableMenu();
			PlayerBS.Submit();
			this.task = Routine2.Serial(
				presentation,
				Routine2.Func(NextState)
			);
			UnityUtils.StartCoroutine(task);
		}

		/// <summary>
		/// Ignored while an alert is active. With no board controller it opens the menu; otherwise
		/// it closes the menu and reopens input.
		/// </summary>
		protected override void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
		{
			if (Alert.IsActive) return;
			if (_boardCntrl == null)
			{
				OnDownMenu();
			}
			else
			{
				_menuCntrl.Close(true);
				StartInteraction();
			}
		}

		/// <summary>
		/// Returns true only when the move is committed. In how-to-battle mode before turn 6, and
		/// in first-play mode before turn 13, a scenario cell with non-negative coordinates must
		/// match the tapped cell and card. A mismatch is rejected without setting the semaphore, so
		/// the player can tap again, and scenario errors are logged while the move goes ahead.
		/// </summary>
		internal bool SendTurn(int col, int row)
		{
			if (_sendTurnSemaphore)
			{
				UnityEngine.Debug.LogWarning("call SendTurn twice.");
				return false;
			}

			try
			{
				var id = PlayerBS.SelectedFiguresInternalID;

				_gameMaster.BattleKPI.SetElapsedTime(id, Time.realtimeSinceStartup - this.thinkStartTime,
					_gameMaster.TurnCount);

				if ((ApplicationSettings.IsGameModeHowToBattle && _gameMaster.TurnCount < 6) ||
				    (ApplicationSettings.IsGameModeFirstPlay && _gameMaster.TurnCount < 13))
				{
					try
					{
						var place = BattleScenario.GetScenario(_gameMaster);
						if (place.Col > -1 && place.Row > -1)
						{
							if (place.Col != col || place.Row != row)
							{
								return false;
							}

							if (place.UqId != null && place.UqId != id)
							{
								return false;
							}
						}
					}
					catch (Exception ex)
					{
						UnityEngine.Debug.LogError(ex);
					}
				}

				// The flag is set before placement, so any later call in this turn, including
				// Timeout, is refused.
				_sendTurnSemaphore = true;
				StopInteraction();
				CloseBattleMenu();

				var deck = _gameMaster.PlayersDeck;

				if (placeCommand != null)
				{
					placeCommand.Place(col, row, id);
				}

				var toPresentation =
					_gameMaster.PutPiece(_gameMaster.PlayersRegion, deck.BackStage.GetCardByUqId(id), col, row, false);

				// Quest snapshots record the opponent's turn as the recovery point; other modes
				// record the player's turn.
				if (ApplicationSettings.IsGameModeQuest)
				{
					this._snapshoot.RecordSnapshoot(State.OPPONENT_TURN, this._gameMaster, BattleState.RecoveryState.NORMAL_RECOVERING,
						true, true);
				}
				else
				{
					this._snapshoot.RecordSnapshoot(State.PLAYERS_TURN, this._gameMaster, BattleState.RecoveryState.NORMAL_RECOVERING,
						true, true);
				}

				// CheckEndOfGame is evaluated now, before the presentation plays, and the boss
				// voice is added only when the game continues.
				this.StartPresentation(Routine2.Serial(
					toPresentation,
					_gameMaster.CheckEndOfGame()
						? Routine2.Empty()
						: Routine2.Lazy(() => BattleVoice.SayBossVoice(GetBossCard(), _gameMaster.OpponentsDeck))
				));

				return true;
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError(e);
			}

			return false;
		}

		#region Colleague implementation

		public bool Receivable
		{
			get { return true; }
		}

		public void SendMessage(ITouchMessage message = null)
		{
			TouchEventMediator.Instance.Listen(message);
		}

		/// <summary>
		/// Only menu taps and destroy messages are handled; any other touch event is ignored.
		/// </summary>
		public void Receive(ITouchMessage message)
		{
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

	/// <summary>
	/// A per-turn touch handler created by StartInteraction. While DetectInteraction is true and
	/// the character detail is hidden, a new first touch raycasts into the scene. On a puttable
	/// board cell, with a figure selected and chat closed, it submits that cell.
	/// </summary>
	class PlayersTurnInteraction
	{
		/// <summary>
		/// 操作の受付 
		/// </summary>
		internal bool DetectInteraction;

		protected PlayersTurnState _ownner;

		protected float _pressThreshold = 0.2f;

		GameBoardCellView cellView;

		internal PlayersTurnInteraction(PlayersTurnState ownner)
		{
			_ownner = ownner;

			// Puttable cells and skill icons are highlighted only when no card is selected yet.
			if (PlayerBS.SelectedCard == null)
			{
				ComboablePresentation.HighlightPuttableCells();
				ComboablePresentation.HighlightBSSkillIcons();
			}

			DetectInteraction = true;
		}

		/// <summary>
		/// Returns the first MonoBehaviour on the object the camera ray hits, or null when nothing
		/// is hit.
		/// </summary>
		protected static UnityEngine.MonoBehaviour CheckHit(UnityEngine.Vector3 target)
		{
			var cameraRay = UnityEngine.Camera.main.ScreenPointToRay(target);
			UnityEngine.RaycastHit hitInfo;

			return !UnityEngine.Physics.Raycast(cameraRay, out hitInfo)
				? null
				: hitInfo.transform.gameObject.GetComponent<UnityEngine.MonoBehaviour>();
		}

		/// <summary>
		/// The interaction is torn down only when SendTurn accepts the move; a rejected scripted
		/// move leaves it active.
		/// </summary>
		internal void Submit(int col, int row)
		{
			if (_ownner.SendTurn(col, row))
			{
				CharaDetailPresentation.Reset();
				Destroy();
			}
		}

		internal void Update()
		{
			if (!DetectInteraction)
			{
				return;
			}

			if (CharaDetail.IsShow)
			{
				return;
			}

			if (UnityEngine.Input.touchCount > 0)
			{
				// Only the Began phase of the first touch counts, so holding a finger down submits
				// at most once.
				if (UnityEngine.Input.GetTouch(0).phase == UnityEngine.TouchPhase.Began)
				{
					Next();
				}
			}
		}

		internal void Destroy()
		{
		}


		void Next()
		{
			cellView = CheckHit(UnityEngine.Input.mousePosition) as GameBoardCellView;

			if (cellView != null && !ChatPresentation.IsChatOpened &&
			    ComboablePresentation.CanPutPiece(cellView) && PlayerBS.HasSelectedFigure)
			{
				Submit(cellView.Col, cellView.Row);
			}
		}
	}
}
