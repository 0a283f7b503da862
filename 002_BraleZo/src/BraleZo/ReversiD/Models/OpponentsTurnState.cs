/*
 * Drives the opponent's turn in a battle. Start first checks for a forced pass, then runs a
 * coroutine chain of staging, drawing and move selection: quest mode asks GameAI for the move, and
 * PvP starts a server coroutine that fills a reservation command. Update polls the shared
 * placeCommand each frame, substitutes an AI move on timeout, and hands the first complete command
 * to PutOpponentPiece, which records a recovery snapshot and plays the placement. Both the
 * presentation and the pass dialog end in NextState, which switches to the player's turn or to
 * END. Menu taps travel through TouchEventMediator and come back to Receive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Chat;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Presentations.Pieces;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.AI;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Models
{
	/// <summary>
	/// 対戦相手のターンの状態
	/// </summary>
	public class OpponentsTurnState : BattleState, IColleague
	{
		/// <summary>
		/// 相手の打つ場所の情報
		/// </summary>
		private IPlaceCommand placeCommand;

		/// <summary>
		/// コマンドを取得したか
		/// </summary>
		private bool receivedCmd;

		/// <summary>
		/// 最後まで実行する一続きの処理
		/// </summary>
		private Routine2 task;

		/// <summary>
		/// コンボの処理用クラス
		/// </summary>
		private ComboableWorker comboableWorker;

		private Thread comboableWorkerThread;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="main">バトル管理クラスのメインインスタンス</param>
		public OpponentsTurnState(BattleMain main, BattleSnapShoot recoveryInfo = null) : base(main, recoveryInfo)
		{
			// Only PvP hooks the server's disconnect event, and TearDown removes the same handler
			// under the same mode check.
			if (ApplicationSettings.IsGameModePvP == true) {
				PvP.Instance.PlayServer.DisconnectPlayerHandler += OnDisconnectPlayer;
				ChatPresentation.Instance.SetStampEnable(MainBattleBridge.GetSettingStamp());
			}
		}

		/// <summary>
		/// 開始
		/// </summary>
		public override void Start()
		{
			// The menu tap handler is removed before StartInteraction adds it again in PvP, so the
			// Tapped event does not collect duplicate subscriptions.
			DisableMenu();
			StartInteraction();

			EnabledBackHardKey(true);

			TouchEventMediator.Instance.AddColleague(this);

			// An empty deck and a board with no legal cell both end in the pass dialog, whose
			// callback advances the state, so no move task is started.
			if (this._gameMaster.OpponentsDeck.IsEmpty) {
				StopAllInteraction();
				ShowPassDialog();
				return;
			}

			if (!this._gameMaster.HasOpponentPuttableCell) {
				StopAllInteraction();
				ShowPassDialog();
				return;
			}

			bool isPvP = ApplicationSettings.IsGameModePvP;
			// The chain is kept in the task field so Disconnect can stop whichever chain is
			// running.
			Action act = () => {
				// タスクの登録
				task = isPvP ? PvPTask() : QuestTask();

				// タスクの実行開始
				UnityUtils.StartCoroutine(task);
			};
			act();
		}

		/// <summary>
		/// 対戦用に演出タスクを作成して返します。
		/// </summary>
		private Routine2 PvPTask()
		{
			// The steps run one after another. The last step only starts the server coroutine and
			// returns, so the move arrives later through placeCommand and Update picks it up.
			return Routine2.Serial(
				Routine2.Func(
					() => {
						NPCChatProxy.Instance.CheckCondition(this._gameMaster);
					}
				),
				ShowTurnStart(),
				WarmupTurn(),
				DrawTask(),
				ChatPresentation.Instance.ShowNPCChat(this._gameMaster),
				Routine2.Parallel(
					Routine2.Func(
						() => {
							// A fresh command is created before the coroutine receives it, so
							// Update sees a non-null command with no move yet and waits until
							// HasCommand or IsTimeout.
							placeCommand = new PlaceRsvCommand();
							UnityUtils.StartCoroutine(PvP.Instance.Game_Opponent(placeCommand));
						}
					)
				)
			);
		}

		/// <summary>
		/// クエストに演出タスクを作成して返します。
		/// </summary>
		private Routine2 QuestTask()
		{
			// A TurnCount of 1 switches StagingTask to its first-turn ordering.
			bool isFirstTurn = _gameMaster.TurnCount == 1;

			return Routine2.Serial(
				_gameMaster.Battle.BattleID == 1 ? Routine2.Lazy(BossSerif) : Routine2.Empty(),
				StagingTask(isFirstTurn),
				Routine2.Func(
					() => {
						NPCChatProxy.Instance.CheckCondition(this._gameMaster);
						// The callback stores the chosen move, and Update plays it once HasCommand
						// is true.
						GameAI.PutPiece(
							this._gameMaster,
							(IPlaceCommand cmd) => {
								placeCommand = cmd;
							}
						);
					}
				),
				Routine2.Lazy(
					() => {
						return ChatPresentation.Instance.ShowNPCChat(this._gameMaster);
					}
				)
			);
		}

		/// <summary>
		/// ターン開始時の演出
		/// </summary>
		/// <param name="isFirstTurn">初回かどうか</param>
		private IEnumerator StagingTask(bool isFirstTurn)
		{
			// On the first turn the TURN banner comes after warmup and draw. On later turns the
			// banner slides in first and its exit overlaps the draw.
			if (isFirstTurn) {
				return Routine2.Serial(WarmupTurn(), DrawTask(), ShowTurnStart());
			}

			TurnStartDisplay ready = TurnStartDisplay.Create(PlayerType.OPPONENT, _gameMaster.OpponentsRegion);
			return Routine2.Serial(
				ready.ShowIn(),
				WarmupTurn(),
				Routine2.Parallel(
					ready.ShowOut(),
					DrawTask()
				));
		}

		/// <summary>
		/// TURNの文字の演出
		/// </summary>
		private IEnumerator ShowTurnStart()
		{
			return Routine2.Lazy(() => {
				return TurnStartDisplay.Create(PlayerType.OPPONENT, _gameMaster.OpponentsRegion).Show();
			});
		}

		/// <summary>
		/// 相手の表に手札を出す演出と裏へ移動する演出の一連のタスクを返す
		/// </summary>
		private IEnumerator DrawTask()
		{
			return Routine2.Serial(
				Routine2.Lazy(
					() => {
						// Deferred so the draw happens when the chain reaches this step, not when
						// the task is built.
						return _gameMaster.Draw(_gameMaster.OpponentsRegion);
					}
				),
				ApplicationSettings.IsGameModePvP ? RegisterOpponentsBSPiece() : Routine2.Empty()
			);
		}

		/// <summary>
		/// 相手の裏面の駒を登録する
		/// </summary>
		private IEnumerator RegisterOpponentsBSPiece()
		{
			return Routine2.Serial(
				Routine2.Func(StartComboable),
				WaitComboableWorker()
			);
		}

		public void StartComboable()
		{
			// Only PvP reaches here, through DrawTask after the draw, so the backstage list
			// already holds the newly drawn cards.
			List<ICard> cards = _gameMaster.OpponentsDeck.BackStage.Entries;
			if (cards == null) {
				throw new Exception("Comboable analysis start failed since cards were null.");
			}

			// The worker gets a clone of the game master and runs on a thread-pool thread, while
			// WaitComboableWorker polls IsComp from the coroutine.
			comboableWorker = new ComboableWorker(_gameMaster.Clone(), cards);
			ThreadPool.QueueUserWorkItem(
				(object obj) => {
					comboableWorker.DoWork();
				}
			);
		}

		public IEnumerator WaitComboableWorker()
		{
			// With no worker, or one already complete, the wait ends at once and both fields are
			// left as they are. Otherwise it yields one frame per check and clears both fields
			// after completion.
			if (comboableWorker == null) {
				yield break;
			}
			if (comboableWorker.IsComp) {
				yield break;
			}
			while (!comboableWorker.IsComp) {
				yield return null;
			}
			comboableWorker = null;
			comboableWorkerThread = null;
		}

		/// <summary>
		/// 一つ前のターンに置いたカードを使って少し待つ間に流れる演出を作成して返す
		/// </summary>
		/// <returns>少し待つ演出</returns>
		private IEnumerator WarmupTurn()
		{
			MutableDeckModel deck = _gameMaster.OpponentsDeck;
			// In first-play mode a new empty list is used. Otherwise the backstage Entries list
			// itself is used, so the advanced card below is appended to that same list.
			List<ICard> cards = !ApplicationSettings.IsGameModeFirstPlay ? _gameMaster.OpponentsDeck.BackStage.Entries : new List<ICard>();
			// From turn 3 on, the first remaining card is preloaded too. For example, on turn 3
			// with rest cards left, RestCards[0] is appended, and on turns 1 and 2 nothing is
			// added.
			ICard advancedCard = _gameMaster.TurnCount > 2 && deck.HasRestCard ? deck.RestCards[0] : null;
			if (advancedCard != null) {
				cards.Add(advancedCard);
			}

			return Routine2.Lazy(
				() => {
					return Routine2.Serial(
						BattleWarmup.PreInstantiate(_gameMaster.Battle.BattleID, cards, _gameMaster.OpponentsRegion),
						ApplicationSettings.IsGameModeFirstPlay ? BattleWarmup.WarmUp_BasicPaticles() : Routine2.Empty()
					);
				}
			);
		}

		/// <summary>
		/// 切断する
		/// </summary>
		protected override void Disconnect(string message = null)
		{
			base.Disconnect(message);

			// Stopping the task halts the staging chain or the presentation, so it cannot reach
			// NextState after the disconnect.
			if (task != null) {
				task.Stop();
			}

			StopAllInteraction();
		}

		/// <summary>
		/// 更新
		/// </summary>
		public override void Update()
		{
			// 対戦者のターンコマンド受信済みか
			if (receivedCmd) return;

			// The command stays null until PvPTask or the AI callback sets it. The receivedCmd
			// check above limits PutOpponentPiece to one call per turn.
			if (this.placeCommand == null) return;

			if (this.placeCommand.IsTimeout) {
				// Resetting the flag means one timeout triggers at most one AI substitution, and a
				// move that is already present is kept.
				placeCommand.IsTimeout = false;
				if (!this.placeCommand.HasCommand) {
					UnityEngine.Debug.LogWarning("相手busyなのでAIが代打ち");
					GameAI.PutPiece(
						this._gameMaster,
						(IPlaceCommand cmd) => {
							placeCommand = cmd;
						}
					);
				}
			}

			// Checked again after a possible substitution, so a command that the AI callback set
			// before this line is played in the same frame.
			if (!this.placeCommand.HasCommand) return;
			receivedCmd = true;

			PutOpponentPiece();
		}

		/// <summary>
		/// メニューをタップできるようにする
		/// </summary>
		private void EnableMenu()
		{
			EnemyUI ui = EnemyUI.Instance as EnemyUI;
			if (ui == null) {
				return;
			}

			ui.EnableMenu();
			// メニューボタンのクリックイベントリスナーを登録
			ui.MenuHitArea.Tapped += OnTapMenuButtonHandler;
		}

		/// <summary>
		/// メニューをタップできないようにする
		/// </summary>
		private void DisableMenu()
		{
			// Outside PvP the menu is never enabled, so there is nothing to disable.
			if (ApplicationSettings.IsGameModePvP == false) {
				return;
			}

			EnemyUI ui = EnemyUI.Instance as EnemyUI;
			if (ui == null) {
				return;
			}

			ui.DisableMenu();
			// メニューボタンのクリックイベントリスナーを解除
			ui.MenuHitArea.Tapped -= OnTapMenuButtonHandler;
		}

		/// <summary>
		/// 相手のプレーヤーの駒を置く
		/// </summary>
		private void PutOpponentPiece()
		{
			// メニューボタンを無効化
			DisableMenu();

			CloseBattleMenu();

			// 相手がパス
			if (placeCommand is PieceMovePass) {
				// The dialog's callback applies the pass and runs NextState, so no snapshot or
				// presentation is made here.
				ShowPassDialog();
				return;
			}

			MutableDeckModel opp = _gameMaster.OpponentsDeck;
			// The card is found by the command's unique ID in the opponent's backstage, and the
			// same ID selects the backstage slot.
			ICard movingCard = opp.BackStage.GetCardByUqId(placeCommand.UqId);

			BackstagePresentation.EnemyBS.SelectedIndex = placeCommand.UqId;

			// Any exception while building the placement, removing the piece or recording the
			// snapshot is logged and leads to Disconnect, which stops the task and interaction.
			try {
				// 演出データ
				IEnumerator presentation = _gameMaster.PutPiece(
					this._gameMaster.OpponentsRegion,
					movingCard,
					placeCommand.Col,
					placeCommand.Row
				);

				BackstagePresentation.EnemyBS.BattleUI.RemoveBackStagePiece(movingCard.UqId);

				// Quest mode records the snapshot as the player's turn and other modes as the
				// opponent's turn. Both record it after PutPiece was called.
				if (ApplicationSettings.IsGameModeQuest) {
					_snapshoot.RecordSnapshoot(State.PLAYERS_TURN, _gameMaster, RecoveryState.NORMAL_RECOVERING, true, true);
				} else {
					_snapshoot.RecordSnapshoot(State.OPPONENT_TURN, _gameMaster, RecoveryState.NORMAL_RECOVERING, true, true);
				}

				// 演出開始
				StartPresentation(presentation);

			} catch (System.Exception e) {
				UnityEngine.Debug.LogError(e);
				Disconnect();
			}
		}

		/// <summary>
		/// 演出開始
		/// </summary>
		private void StartPresentation(IEnumerator presentation)
		{
			// Replacing task lets Disconnect stop this presentation, and NextState runs only after
			// the presentation has finished.
			task = Routine2.Serial(
				presentation,
				Routine2.Func(
					()=> {
						CloseBattleMenu();
						StopInteraction();
						NextState();
					}
				)
			);
			UnityUtils.StartCoroutine(task);
		}

		/// <summary>
		/// メニューボタンをタップした場合のイベントハンドラ
		/// </summary>
		private void OnTapMenuButtonHandler(object sender, System.EventArgs e)
		{
			// The tap is sent through the mediator, which delivers it to Receive and from there to
			// OnDownMenu.
			SendMessage(new TouchScriptMessage(Battles.Event.BattleUIEvent.TapMenuButton, this, sender, e));
		}
		
		/// <summary>
		/// メニューボタンのクリックした後
		/// </summary>
		private void OnDownMenu()
		{
			if (((EnemyUI)EnemyUI.Instance).MenuBtn.mouseEnabled == false) return;// メニューのタイルを高速タップするとメニューが複数起動してしまう不具合対策
			
			StopAllInteraction();
			// GiveUp has an effect only in quest mode, and BackToBattleView re-enables interaction
			// when the menu is dismissed.
			_menuCntrl.Show(this.GiveUp, BackToBattleView);
		}
		
		
		/// <summary>
		/// 対戦画面に戻る
		/// </summary>
		private void BackToBattleView()
		{
			StartInteraction();
		}
		
		
		/// <summary>
		/// 操作開始
		/// </summary>
		private void StartInteraction()
		{
			if(ApplicationSettings.IsGameModePvP == true) {
				EnableMenu();
				ChatPresentation.EnabledAll();
			}

			// Piece interaction is enabled in every mode, while menu and chat are enabled only in
			// PvP.
			PieceInteractionProxy.Instance.SetEnabledAllPiece( new PieceMessage( _gameMaster, true ) );
		}
		
		/// <summary>
		/// 操作を完全に停止
		/// </summary>
		private void StopAllInteraction()
		{
			StopInteraction();
			
			// キャラクターの詳細を非表示
			CharaDetailPresentation.Hide();
			PieceInteractionProxy.Instance.SetEnabledAllPiece(new PieceMessage(_gameMaster, false));
		}

		/// <summary>
		/// 操作停止
		/// 
		/// ボタンタップはできないまま。
		/// </summary>
		private void StopInteraction()
		{
			DisableMenu();
		}
		
		
		/// <summary>
		/// パス
		/// 
		/// 相手の表の手札が無い場合はパスダイアログが
		/// 自動で消えるようになってる。
		/// 操作はシステム的に無効化されてるので何もしない
		/// </summary>
		private void ShowPassDialog()
		{
			string body = "相手はパスです";
			// The diagnostic code is appended on turn 1 when the opponent has the initiative and
			// an error is recorded, or on turn 2 when the player has the initiative, whether or
			// not an error is recorded.
			if ((Utils.DiagnosticUtils.HasError() && _gameMaster.HasPlayerInitiative == false && _gameMaster.TurnCount == 1) ||
				(_gameMaster.HasPlayerInitiative == true && _gameMaster.TurnCount == 2)) {
				body += "\ncode: " + Utils.DiagnosticUtils.DiagnosticCodeNumber();
			}

			// Whatever the dialog result, the pass is applied first and NextState runs after it.
			MainBattleBridge.CreatePassDialog(string.Empty, body, (IAlert sender, int result) => {
				UnityUtils.StartCoroutine(Routine2.Serial(
					_gameMaster.Pass(false), 
					Routine2.Func(NextState)
				));
			});
		}
		
		/// <summary>
		/// 終了処理
		/// </summary>
		public override void TearDown()
		{
			TouchEventMediator.Instance.RemoveColleague(this);
			EnabledBackHardKey(false);

			CloseBattleMenu();

			if (ApplicationSettings.IsGameModePvP == true) {
				// If the play server is already gone, the handler is not removed.
				if(PvP.Instance.PlayServer == null) return;
				PvP.Instance.PlayServer.DisconnectPlayerHandler -= OnDisconnectPlayer;
			}
		}

		/// <summary>
		/// 次の状態
		/// </summary>
		private void NextState()
		{
			// A false result from UpdateBattleResult means the battle goes on, so play returns to
			// the player, and a true result ends it.
			if (_gameMaster.UpdateBattleResult() == false) {
				ChangeState(State.PLAYERS_TURN);
				return;
			}

			ChangeState(State.END);
		}

		/// <summary>
		/// Androidのバックキーイベントに登録される
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		protected override void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
		{
			// The back key is ignored while an alert is shown. With no board controller it opens
			// the menu, and otherwise it closes the menu and restores interaction.
			if(Alert.IsActive == true) return;
			if(_boardCntrl == null){
				OnDownMenu();
			} else {
				CloseBattleMenu();
				BackToBattleView();
			}
		}

		#region Colleague members

		/// <summary>
		/// メッセージを受け取れるか
		/// </summary>
		public bool Receivable { get { return true; } }

		/// <summary>
		/// メッセージを発信する
		/// </summary>
		/// <param name="message">メッセージ内容</param>
		public void SendMessage(ITouchMessage message = null)
		{
			// Messages go through the mediator, which reaches this instance once Start has
			// registered it.
			TouchEventMediator.Instance.Listen(message);
		}

		/// <summary>
		/// メッセージを受け取ったときの処理
		/// </summary>
		/// <param name="message">メッセージ内容</param>
		public void Receive(ITouchMessage message)
		{
			// Only the menu tap and destroy events are handled, and any other event is ignored.
			if (message.TouchEvent == Battles.Event.BattleUIEvent.TapMenuButton) {
				this.OnDownMenu();
			} else if (message.TouchEvent == Battles.Event.BattleUIEvent.Destroy) {
				this.DestroyColleague();
			}
		}

		/// <summary>
		/// 同僚オブジェクトを破棄する
		/// </summary>
		public void DestroyColleague()
		{
			// Unregisters this instance and removes the menu tap listener, without disabling the
			// menu itself.
			TouchEventMediator.Instance.RemoveColleague(this);

			EnemyUI ui = EnemyUI.Instance as EnemyUI;
			if (ui == null) {
				return;
			}

			// メニューボタンのクリックイベントリスナーを解除
			ui.MenuHitArea.Tapped -= OnTapMenuButtonHandler;
		}

		#endregion Colleague members

		private void GiveUp()
		{
			// Outside quest mode, choosing give up does nothing.
			if (ApplicationSettings.IsGameModeQuest) {
				ChangeState(State.GIVEUP);
			}
		}
	}
}
