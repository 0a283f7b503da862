/*
 * Runs the battle chat through a lazily created singleton. Initialize always sets up the NPC chat
 * proxy; when opponent stamps are allowed it also builds the enemy speech balloon, and in PvP it
 * adds the stamp palette, its open button, the tap hit area, the player balloon and a receive
 * loop. A tap on the hit area is handed to TouchEventMediator, and Receive handles the mediator's
 * palette, menu, toggle and destroy events. Picking a stamp plays the player's balloon, records
 * the stamp and sends its id to the play server, while ChatReceiver waits for opponent ids and
 * shows them through ShowEnemyChat. Initialize must run first, because the stamp proxy, records
 * and hit area are only set there.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TouchScript.Gestures;

using pumpkin.display;
using SimpleJSON;

using BraleZo.ReversiD.Models;

using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Chat.NPC;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Views.Stamp;

namespace BraleZo.ReversiD.Chat
{
	public class ChatPresentation : IColleague
	{
		protected static bool enabled = true;
		private static ChatPresentation _instance;
		/// <summary>
		/// Created on first access; Destroy sets _instance back to null, so the next access builds
		/// a new object whose fields stay unset until Initialize runs again.
		/// </summary>
		public static ChatPresentation Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ChatPresentation();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Set false in Initialize and CloseUI, and true in OnOpenUI.
		/// </summary>
		public static bool IsChatOpened { get; private set; }
		/// <summary>
		/// Tap gesture taken from the scene object named chatHitArea during PvP setup;
		/// EnabledChatButton, SetStampEnable and DestroyColleague all use it.
		/// </summary>
		public static TapGesture ChatHitArea { get; private set; }


		private MovieClip openChatButton;

		private BattleKPI _battleKPI;
		private BattleRecords _battleRecords;

		private int currentTab;
		private BraleZo.ReversiD.Services.PvPPlayConnection playServer;

		public void Initialize(GameMaster gameMaster)
		{
			// The NPC proxy is initialized before the early return below, so it is set up even
			// when opponent stamps are disabled.
			NPCChatProxy.Initialize(IsNPCStampEnable(gameMaster), gameMaster);
			IsChatOpened = false;

			// Without opponent stamps, _stampProxy stays unset, and ShowEnemyChat then shows
			// nothing.
			if (!IsOpponentStampEnable(gameMaster)) return;

			_battleKPI = gameMaster.BattleKPI;
			_battleRecords = gameMaster.BattleRecords;
			_stampProxy = gameMaster.BattleEnv.StampProxy;


			// The enemy balloon is centered horizontally and placed at the enemy UI's height.
			ChatView enemyChatView = ChatView.CreateEnemyChatView();
			enemyChatView.x = Screen.width / 2;
			enemyChatView.y = EnemyUI.Instance.y;

			EnemyChatAction.Initialize(
				enemyChatView,
				(EnemyUI)EnemyUI.Instance,
				LinkageSWF.CreateMovieClip(
					LinkageSWF.BATTLE_ENEMY_UI,
					"enemyGuide"
				)
			);


			// Player-side stamps, sending and receiving exist only in PvP; other modes stop after
			// the enemy balloon.
			if (ApplicationSettings.IsGameModePvP)
			{
				InitilizeForPvP (gameMaster);
			}
		}



		/// <summary>
		/// False in first-play mode; otherwise true in PvP, or when this battle's environment lists
		/// at least one enemy stamp. Any exception during the lookup is logged and counts as false.
		/// </summary>
		bool IsOpponentStampEnable(GameMaster gameMaster)
		{
			try
			{
				return
					!ApplicationSettings.IsGameModeFirstPlay &&
					(
						ApplicationSettings.IsGameModePvP ||
						gameMaster.BattleEnv.GetEnv(gameMaster.Battle.BattleID).EnemyStampList.Count > 0
					);
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogErrorFormat("failed Opponent Stamp Enable with \n{0}", e);
				return false;
			}
		}

		/// <summary>
		/// An NPC opponent outside first play enables NPC stamps without reading the environment,
		/// and a non-empty enemy stamp list enables them even in first play; exceptions are logged
		/// and count as false.
		/// </summary>
		bool IsNPCStampEnable(GameMaster gameMaster)
		{
			try
			{
				return
					(
						PvP.Instance.IsOpponentNPC
						&& !ApplicationSettings.IsGameModeFirstPlay
					)
					|| gameMaster.BattleEnv.GetEnv(gameMaster.Battle.BattleID).EnemyStampList.Count > 0;
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogErrorFormat("failed NPC Stamp Enable with \n{0}", e);
				return false;
			}
		}

		/// <summary>
		/// Relies on _stampProxy, which Initialize sets just before calling this. Registering with
		/// the mediator comes first so palette events reach Receive.
		/// </summary>
		private void InitilizeForPvP(GameMaster gameMaster)
		{
			TouchEventMediator.Instance.AddColleague(this);
			
			_stampSetView = new BattleStampSetView(
				selectedCallback: delegate(int[] indexs, IStamp stamp)
				{
					if (stamp == null) return;
					// チャットを表示
					IStamp chattedStamp = _stampProxy.GetStamp(stamp.Id);
					if (chattedStamp == null) return;
					UnityUtils.StartCoroutine(
						Routine2.Parallel(
							Chat((StampJsonVO)chattedStamp),
							CloseUI()
						)
					);
				},
				closeCallBack: delegate(UIButton btn)
				{
					UnityUtils.StartCoroutine(this.CloseUI());
				}
			);

			_stampSetView.Update(_stampProxy.OwnerStampList, _stampProxy.PageNum, _stampProxy.MaxStampNum);

			openChatButton = LinkageSWF.CreateMovieClip(
				LinkageSWF.BATTLE_CHAT_UI,
				"ShowStampMenuButton"
			);


			DisplayObjectContainer parent = PlayerUI.Instance;

			// EnemyUIで座標を定義しているがStageにaddされないと座標一致しないため、コードを転記して独自で座標を定義するようにします。
			Vector2 localGlobalPosition = new Vector2(Screen.width - 20, Screen.height - 367 * UniSWFUtils.fluidScale);
			// The screen point is turned into PlayerUI's local space because the button becomes
			// PlayerUI's child.
			localGlobalPosition = parent.globalToLocal(localGlobalPosition);
			openChatButton.x = localGlobalPosition.x;
			openChatButton.y = localGlobalPosition.y;
			parent.addChildAt(openChatButton, 1);


			// Without this scene object the PvP setup stops with an exception, so the player
			// balloon and the receive loop are never created.
			var menuHitAreaObj = GameObject.Find("chatHitArea");
			if (menuHitAreaObj == null) throw new Exception("menu hit area's not found");
			ChatHitArea = menuHitAreaObj.GetComponent<TapGesture>();
			// Removed again in DestroyColleague.
			ChatHitArea.Tapped += TapHandler;


			ChatView playersChatView = ChatView.CreatePlayersChatView();
			playersChatView.x = Screen.width / 2;
			playersChatView.y = PlayerUI.Instance.y;

			PlayerChatAction.Initialize(
				playersChatView,
				(PlayerUI)PlayerUI.Instance,
				LinkageSWF.CreateMovieClip(
					LinkageSWF.BATTLE_PLAYER_UI,
					"playerGuide"
				)
			);


			playServer = PvP.Instance.PlayServer;
			// Without a play server no receive loop runs, and SendChat then only records the
			// player history.
			if (playServer != null)
			{
				receiving = ChatReceiver();
				UnityUtils.StartCoroutine(receiving);
			}

			// Starts true so the first tap can open the palette; TapMenuButton clears it and
			// FinishOpeningChatPallet or CloseMenuPallet set it again.
			Receivable = true;
		}


		/// <summary>
		/// Does nothing before the singleton exists; otherwise disables the hit area.
		/// </summary>
		public static void DisabledAll()
		{
			if (_instance == null) return;
			enabled = false;
			EnabledChatButton = false;
		}

		/// <summary>
		/// Re-enables the hit area only when MainBattleBridge reports the stamp setting as on.
		/// </summary>
		public static void EnabledAll()
		{
			if (_instance == null) return;
			enabled = true;
			if (MainBattleBridge.GetSettingStamp()) EnabledChatButton = true;
		}


		/// <summary>
		/// When the NPC proxy finds an action for the current state, waits that action's
		/// WaitingTime and then shows its chat type as an enemy stamp; otherwise returns an empty
		/// routine.
		/// </summary>
		public IEnumerator ShowNPCChat(GameMaster gameMaster)
		{
			NPCChatHistoryDataObject action = NPCChatProxy.Instance.FindAction(gameMaster);

			if (action != null)
			{
				return Routine2.Serial(
					Routine2.Wait(action.NPCAction.WaitingTime),
					ShowEnemyChat(action.ChatActionType.ToString())
				);
			}
			else
			{
				return Routine2.Empty();
			}
		}

		private void SendChat(string chatId)
		{
			// The player history is updated before the server check, so it is recorded even
			// without a play server.
			NPCChatProxy.Instance.SetPlayerChatHistory(chatId);

			if (playServer == null) return;

			JSONClass data = new JSONClass();

			data["chatId"] = chatId;

			// Sends a CHAT command whose body is {"chatId": id}; success logs "send" and failures
			// go to Debug.LogError.
			playServer.Game(
				CommandType.CHAT,
				data,
				delegate
				{
					UnityEngine.Debug.Log("send");
				},
				UnityEngine.Debug.LogError
			);
		}


		private void TapHandler(object sender, EventArgs e)
		{
			// The palette is not opened here; Receive opens it for this event only while
			// Receivable is true.
			SendMessage(new TouchScriptMessage(BattleUIEvent.OpeningChatPallet, this, sender, e));
		}

		/// <summary>
		/// Hides the open button, disables the hit area and closes character details while the
		/// palette is up, and registers the back key so it closes the palette. A running open or
		/// close routine is stopped first so the two never run at once.
		/// </summary>
		private void OnOpenUI(ITouchMessage message)
		{
			if (_stampSetView == null) return;
			openChatButton.visible = false;
			IsChatOpened = true;
			EnabledChatButton = false;

			CharaDetailPresentation.Hide();

			EnabledBackHardKey(true);

			if (openCloseAnim != null) openCloseAnim.Stop();

			openCloseAnim =
				OpenUI();

			UnityUtils.StartCoroutine(openCloseAnim);
		}


		private void OnCloseUI(ITouchMessage message)
		{
			if (_stampSetView == null) return;
			// A close event whose touch lands on the palette itself is ignored, so taps inside the
			// palette keep it open.
			if (_stampSetView.hitTestMousePoint(false)) return;
			_CloseUI();
		}


		private void _CloseUI()
		{
			if (_stampSetView == null) return;

			if (openCloseAnim != null) openCloseAnim.Stop();

			openCloseAnim =
				CloseUI();

			UnityUtils.StartCoroutine(openCloseAnim);
		}


		/// <summary>
		/// Plays the sound, shows the palette, turns off the particle overlay camera and shades the
		/// stage to 0.1, all in parallel.
		/// </summary>
		private Routine2 OpenUI()
		{
			return
				Routine2.Parallel(
					Routine2.Func(() => { AudioManager.PlayAudioEvent("sfx_sys006"); }),
					ShowStampSetView(),
					OverlayParticlesCamera.Enabled(false),
					Overlay2DCamera.ShadeStage(0.1f)
				);
		}


		/// <summary>
		/// The flag, back key and button state change when CloseUI is called, not when its routine
		/// runs. The routine then hides the palette, waits one second and re-enables the hit area.
		/// </summary>
		public Routine2 CloseUI()
		{
			AudioManager.PlayAudioEvent("sfx_sys006");
			IsChatOpened = false;
			EnabledBackHardKey(false);

			if (openChatButton != null)
			{
				SetStampEnable(MainBattleBridge.GetSettingStamp());
			}

			return
				Routine2.Serial(
					HideStampView(),
					
					Routine2.Wait(1f),
					
					Routine.Func(() => { EnabledChatButton = true; })
				);
		}


		/// <summary>
		/// Undoes OpenUI's camera changes; with no palette it still restores the cameras.
		/// </summary>
		public IEnumerator HideStampView ()
		{
			return
				Routine2.Parallel(
					OverlayParticlesCamera.Enabled(true),
					Overlay2DCamera.ShadeStage(0f),
					_stampSetView != null ? _stampSetView.Hide() : Routine2.Empty()
				);
		}
		

		private static bool EnabledChatButton
		{
			set
			{
				ChatHitArea.enabled =
					value;
			}
		}


		/// <summary>
		/// The KPI count and player record are updated when Chat is called, before the returned
		/// routine runs.
		/// </summary>
		private IEnumerator Chat(StampJsonVO stamp)
		{
			if (_battleKPI != null)	_battleKPI.AddStampCount();
			if(_battleRecords != null) _battleRecords.SetPlayerChat(stamp.Id);

			return
				Routine2.Parallel(
					// スピーチバルーンを表示する
					PlayerChatAction.DoExec(stamp.Id, stamp.Action),
					
					Routine2.Func(() => { SendChat (stamp.Id); })
				);
		}


		private IEnumerator receiving;
		/// <summary>
		/// Set by Destroy and checked by ChatReceiver on every frame.
		/// </summary>
		private bool destroyed;

		/// <summary>
		/// Registers a CHAT listener, then polls once per frame until the handler stores an id.
		/// Each run handles one message and then starts a new ChatReceiver, which registers a new
		/// listener. The destroyed flag is checked again after the wait, so an id that arrives
		/// after Destroy is not shown.
		/// </summary>
		private IEnumerator ChatReceiver()
		{
			string receivedChat = null;

			playServer.ListenOneShoot(
				CommandType.CHAT,
				mes => { receivedChat = (string)mes["chatId"]; },
				int.MaxValue
			);

			while (receivedChat == null)
			{
				if (destroyed) yield break;
				yield return null;
			}
			if (destroyed) yield break;
			
			UnityUtils.StartCoroutine(ShowEnemyChat(receivedChat));

			receiving = ChatReceiver();
			UnityUtils.StartCoroutine(receiving);
		}


		/// <summary>
		/// Always true outside PvP; in PvP it follows the stamp setting.
		/// </summary>
		private bool IsEnemyStampVisible
		{
			get
			{
				return
					!ApplicationSettings.IsGameModePvP ||
					MainBattleBridge.GetSettingStamp();
			}
		}

		public IEnumerator ShowEnemyChat(string chatId)
		{
			// Returns an empty routine when enemy stamps are hidden, the id is null, or Initialize
			// returned before setting the proxy.
			if (!IsEnemyStampVisible || chatId == null || _stampProxy == null) return Routine2.Empty();

			IStamp stamp = _stampProxy.GetStamp(chatId);

			if (stamp == null) return Routine2.Empty();

			// The opponent chat is recorded when this is called; the sound and the enemy balloon
			// run later as a serial routine.
			if(_battleRecords != null) _battleRecords.SetOpponentChat(stamp.Id);

			return
				Routine2.Serial(
					Routine2.Func(() => { AudioManager.PlayAudioEvent("sfx_sys048"); }),
					Routine2.Then(
						0.3f,
						EnemyChatAction.DoExec(stamp.Id, ((StampJsonVO)stamp).Action)
					)
				);
		}


		/// <summary>
		/// After this, the old object's ShowEnemyChat returns empty because the proxy is null, and
		/// its receive loop ends at its next check. Mediator and hit-area cleanup happen in
		/// DestroyColleague.
		/// </summary>
		public void Destroy()
		{
			_instance = null;


			_stampProxy = null;
			destroyed = true;

			if (_stampSetView != null)
			{
				_stampSetView.Destroy();
				_stampSetView = null;
			}
		}

		private void EnabledBackHardKey(bool enabled)
		{
			// Does nothing when there is no HardKeyInputService instance.
			if (HardKeyInputService.Instance == null)
			{
				return;
			}
			if (enabled)
			{
				HardKeyInputService.Instance.RegisterBackEvent(OnBackHardKeyEvent);
			}
			else
			{
				HardKeyInputService.Instance.UnregisterBackEvent(OnBackHardKeyEvent);
			}
		}

		/// <summary>
		/// Raises the back hard key event event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Arguments.</param>
		private void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
		{
			// While an alert is active the back key leaves the palette open.
			if (Alert.IsActive)
			{
				return;
			}
			UnityUtils.StartCoroutine(CloseUI());
		}


		//スタンプメニュー(PvP)
		public bool SetStampOpenButtonVisible
		{
			set { openChatButton.visible = value; }
			get { return openChatButton.visible; }
		}
		/// <summary>
		/// Needs the PvP setup, because both the open button and the hit area are created there.
		/// </summary>
		public void SetStampEnable(bool value)
		{
			SetStampOpenButtonVisible = value;
			ChatHitArea.enabled = value;
		}
		private StampProxy _stampProxy;
		private BattleStampSetView _stampSetView;

		private IEnumerator ShowStampSetView() 
		{
			// The palette is added to the 2D overlay's stage layer each time before its Show
			// routine is returned.
			Overlay2DCamera.AddToDisplayList(_stampSetView, true, Layer.STAGE);
			return _stampSetView.Show();
		}



		public bool Receivable { get; private set; }
		/// <summary>
		/// Holds the current open or close routine so the next one can stop it first.
		/// </summary>
		private Routine2 openCloseAnim;

		public void SendMessage(ITouchMessage message)
		{
			TouchEventMediator.Instance.Listen(message);
		}
		
		/// <summary>
		/// Opening happens only while Receivable is true. The menu button closes an open palette
		/// and blocks opening until the menu palette closes. The stamp toggle applies the ToggleBtn
		/// value carried as the message's colleague.
		/// </summary>
		public void Receive(ITouchMessage message)
		{
			if (message.TouchEvent == BattleUIEvent.OpeningChatPallet && Receivable)
			{
				OnOpenUI(message);
			}
			else if (message.TouchEvent == BattleUIEvent.FinishOpeningChatPallet)
			{
				Receivable = true;
			}
			else if (message.TouchEvent == BattleUIEvent.ClosingChatPallet)
			{
				OnCloseUI(message);
			}
			else if (message.TouchEvent == BattleUIEvent.CloseMenuPallet)
			{
				Receivable = true;
			}
			else if (message.TouchEvent == BattleUIEvent.TapMenuButton)
			{
				if (IsChatOpened)
				{
					OnCloseUI(message);
				}
				Receivable = false;
			}
			else if (message.TouchEvent == BattleUIEvent.TapStampToggleButton)
			{
				ToggleBtn tbtn = (ToggleBtn)message.Colleague;
				SetStampEnable(tbtn.Value);
			}
			else if (message.TouchEvent == BattleUIEvent.Destroy)
			{
				DestroyColleague();
			}
		}
		
		/// <summary>
		/// Leaves the mediator, disables the hit area, destroys the palette and unsubscribes the
		/// tap handler.
		/// </summary>
		public void DestroyColleague()
		{
			TouchEventMediator.Instance.RemoveColleague(this);
			EnabledChatButton = false;

			if (_stampSetView != null)
			{
				_stampSetView.Destroy();
				_stampSetView = null;
			}

			ChatHitArea.Tapped -= TapHandler;
		}
	}
}
