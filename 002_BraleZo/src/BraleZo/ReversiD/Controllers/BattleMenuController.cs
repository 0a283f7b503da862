/*
 * Controls the in-battle menu: it builds the menu for PvP or quest, shows it with camera shading
 * and applies its effect, sound and stamp toggles. Taps are not handled directly. The menu's mouse
 * handlers wrap each event in a message sent through TouchEventMediator, and Receive sends such a
 * message on to OnMouseDown or OnMouseUp by event type. Show stores the give-up and close
 * callbacks and starts listening, HideView undoes this, and Destroy also drops the callbacks and
 * the menu.
 */
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Models;
using System.Collections;
using BraleZo.ReversiD.Battles.Views;
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Bridge;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Caches;
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Presentations;
using System.Text.RegularExpressions;

namespace BraleZo.ReversiD.Controllers
{
	public class BattleMenuController : IColleague
	{
		BattleMenu _menu;
		System.Action _onGiveup;
		System.Action _onClose;
		IEnumerator task;

		public BattleMenuController(BattleInitialInfo battleEnv, bool isPvP, PvPType pvpType)
		{
			_menu = BattleMenu.Create(isPvP, pvpType);

			if (isPvP)
			{
				// The stamp argument is the inverse of the saved stamp setting. The title comes
				// from the PvP type: fixed labels for CLASS_MATCH, BW, QUICK and VS_FRIEND (the
				// last two share one), the stage name for COLOSSEUM and CUP, and empty text
				// otherwise.
				_menu.BuildAsPvP(
                    PvP.Instance.OpponentName,
					MainBattleBridge.GetSettingBattleEffect(),
					DeviceSetting.EnabledBGM,
					DeviceSetting.EnabledSE,
					(MainBattleBridge.GetSettingStamp() == false),
					pvpType == PvPType.CLASS_MATCH ? "クラスマッチ" :
					pvpType == PvPType.BW ? "白黒マッチ" :
					pvpType == PvPType.QUICK ? "練習バトル" :
					pvpType == PvPType.VS_FRIEND ? "練習バトル" :
					pvpType == PvPType.COLOSSEUM ? battleEnv.StageName :
					pvpType == PvPType.CUP ? battleEnv.StageName :
					string.Empty
                );
			}
			else
			{
				// The stage ID loses every run of digits followed by a hyphen, a bare hyphen
				// included, so "12-3" becomes "3" and "1-2-5" becomes "5".
				_menu.BuildAsQuest(
					DeviceSetting.EnabledBGM,
					DeviceSetting.EnabledSE,
					MainBattleBridge.GetSettingBattleEffect(),
					battleEnv.AreaName,
					battleEnv.StageName,
					battleEnv.AreaEnv,
					battleEnv.AreaID,
					Regex.Replace(battleEnv.StageID, "\\d*\\-", string.Empty)
                );

			}

			// Mediator registration starts here and lasts until Destroy or DestroyColleague.
			TouchEventMediator.Instance.AddColleague(this);
		}

		/// <summary>
		/// バトルの準備
		/// </summary>
		/// <param name="battleEnv">Battle env.</param>
		public static BattleMenuController Create(BattleInitialInfo battleEnv)
		{
			return new BattleMenuController(battleEnv, ApplicationSettings.IsGameModePvP, PvP.Instance.PvPType);
		}

		public void Initialize(int battleId, int battleTotal)
		{
			_menu.Initialize(battleId, battleTotal);
		}

		public void Initialize()
		{
			_menu.Initialize();
		}

		/// <summary>
		/// メニュー画面の表示
		/// </summary>
		/// <param name="onGiveup">落ちた場合に呼ばれるコールバック</param>
		/// <param name="onClose">もどるボタンを押した場合に呼ばれるコールバック</param>
		public void Show(System.Action onGiveup, System.Action onClose)
		{
			// The callbacks are stored before listening starts, so they are set before any menu
			// tap can arrive.
			_onGiveup = onGiveup;
			_onClose = onClose;

			UniSWFUtils.StartInteraction();
			ListenEvent();
			StartAnim();
		}

		void OnMouseDownHandler(CEvent e)
		{
			// The tap goes out through the mediator instead of being handled here; Receive routes
			// TapSwitchOnMenuPallet to OnMouseDown.
			this.SendMessage(new UniSWFTouchMessage(BattleUIEvent.TapSwitchOnMenuPallet, this, e));
		}

		void OnMouseDown(ITouchMessage message)
		{
			var view = (message as UniSWFTouchMessage).Event.target as DisplayObject;

			if (view == null)
			{
				return;
			}

			// The target's name selects the setting, and each toggle is applied at once and saved.
			// Any other name returns early, so no click sound plays.
			switch (view.name)
			{
				case "effect":
				{
					var isOn = (view as ToggleBtn).Value;

					BattleAnimationScheduler.WithRichEffect = isOn;
					MainBattleBridge.SaveSettingBattleEffect(isOn);
				}
				break;
				case "bgm":
				{
					var isOn = (view as ToggleBtn).Value;
					AudioUtils.MuteBGM(!isOn);
					MainBattleBridge.SaveSettingBGM(isOn);
				}
				break;
				case "se":
				{
					var isOn = (view as ToggleBtn).Value;
					AudioUtils.MuteSE(!isOn);
					MainBattleBridge.SaveSettingSE(isOn);
				}
				break;
				case "stamp":
				{
					var isOn = (view as ToggleBtnColleague).Value;
					MainBattleBridge.SaveSettingStamp(isOn);
				}
				break;
				default:
				{
					// 何も行われない
					return;
				}
			}

			AudioManager.PlayAudioEvent("sfx_sys002");
		}

		void OnMouseUpHandler(CEvent e)
		{
			this.SendMessage(new UniSWFTouchMessage(BattleUIEvent.TapMenuPallet, this, e));
		}

		void OnMouseUp(ITouchMessage message)
		{
			var view = (message as UniSWFTouchMessage).Event.target as DisplayObject;

			if (view == null)
			{
				return;
			}

			switch (view.name)
			{
				case "giveup":
				{
					// Give-up works only in quest mode; in other modes the tap returns before the
					// click sound.
					if (ApplicationSettings.IsGameModeQuest)
					{
						this.GiveUp();
					}
					else
					{
						return;
					}
				}
				break;
				case "close":
				{
					Close();
				}
				break;
				default:
				{
					// 何も行われない
					return;
				}
			}

			AudioManager.PlayAudioEvent("sfx_sys002");
		}

		void GiveUp()
		{
			HideView();

			if (_onGiveup != null)
			{
				_onGiveup();
			}
		}

		/// <summary>
		/// Undoes Show and StartAnim: it sends CloseMenuPallet, re-enables the particle camera,
		/// clears the shade, closes the menu and stops the animation, listeners and interaction. It
		/// leaves the callbacks alone, so GiveUp and Close run them afterwards.
		/// </summary>
		void HideView()
		{
			SendMessage(new TouchMessage(BattleUIEvent.CloseMenuPallet));

			// メニュー画面用カメラの設定（非表示）
			UnityUtils.StartCoroutine(
				Routine2.Parallel(
					OverlayParticlesCamera.Enabled(true),
					Overlay2DCamera.ShadeStage(0)
				)
			);

			// メニュー画面を消去する
			if (_menu != null)
			{
				_menu.Close();
			}

			StopAnim();
			UnListenEvent();
			UniSWFUtils.StopInteraction();
		}

		void ListenEvent()
		{
			if (_menu != null)
			{
				_menu.addEventListener(MouseEvent.MOUSE_UP, OnMouseUpHandler);
				_menu.addEventListener(MouseEvent.MOUSE_DOWN, OnMouseDownHandler);
			}
		}

		void UnListenEvent()
		{
			if (_menu != null)
			{
				_menu.removeEventListener(MouseEvent.MOUSE_UP, OnMouseUpHandler);
				_menu.removeEventListener(MouseEvent.MOUSE_DOWN, OnMouseDownHandler);
			}
		}

		void StopAnim()
		{
			// Stopping and then clearing task lets StartAnim and HideView call this whether or not
			// an animation is running.
			if (this.task != null)
				UnityUtils.StopCoroutine(this.task);

			this.task = null;
		}

		void StartAnim()
		{
			// 前回のアニメが残った状態で再度アニメを開始すると、
			// `busy` が `true` のままになってしまう
			StopAnim();

			if (_menu == null)
			{
				return;
			}

			// Stored in task so StopAnim can stop it; the menu shows while the particle camera is
			// turned off and the stage is shaded to 0.8.
			task = Routine2.Parallel(
				Routine2.Func (_menu.Show),
				// メニュー画面用カメラの設定（表示）
				OverlayParticlesCamera.Enabled(false),
				Overlay2DCamera.ShadeStage(0.8f),
				Routine2.Func (() =>
				{
					AudioManager.PlayAudioEvent("sfx_sys002");
				})
			);

			UnityUtils.StartCoroutine(this.task);
		}

		/// <summary>
		/// イベント登録の解除
		/// </summary>
		public void Destroy()
		{
			// メニュー画面の登録の解除
			TouchEventMediator.Instance.RemoveColleague(this);
			UnListenEvent();

			StopAnim();

			_onClose = null;
			_onGiveup = null;

			if (_menu != null)
			{
				_menu.Destroy();
			}
			// Once _menu is null, the listener and animation methods skip their work, and since
			// the callbacks are cleared, none will fire.
			_menu = null;
		}

		/// <summary>
		/// 戻るボタンから表示を消す
		/// </summary>
		public void Close(bool callMethod = true)
		{
			this.HideView();

			if (_onClose != null)
			{
				// Close(false) hides the menu without running the close callback.
				if (callMethod)
				{
					_onClose();
				}
			}
		}

		/// <summary>
		/// 自分の受け持つ部分に、届いた触り方かどうか
		/// </summary>
		public bool Receivable
		{
			get
			{
				// Accepts every message it is offered; Receive does the filtering by event.
				return true;
			}
		}

		/// <summary>
		/// 触り方のイベントを送信
		/// </summary>
		/// <param name="message">Message.</param>
		public void SendMessage(ITouchMessage message = null)
		{
			TouchEventMediator.Instance.Listen(message);
		}
		/// <summary>
		/// 触り方のイベントの受け取り口
		/// </summary>
		/// <param name="message">Message.</param>
		public void Receive(ITouchMessage message)
		{
			// Only these three events are handled; others are ignored.
			if (message.TouchEvent == BattleUIEvent.TapSwitchOnMenuPallet)
			{
				this.OnMouseDown(message);
			}
			else if (message.TouchEvent == BattleUIEvent.TapMenuPallet)
			{
				this.OnMouseUp(message);
			}
			else if (message.TouchEvent == BattleUIEvent.Destroy)
			{
				this.DestroyColleague();
			}
		}

		/// <summary>
		/// 触り方のイベントを持っているオブジェクトを削除する
		/// </summary>
		public void DestroyColleague()
		{
			// Unlike Destroy, this only detaches from the mediator and from the menu's mouse
			// events, and leaves the menu, animation and callbacks in place.
			TouchEventMediator.Instance.RemoveColleague(this);
			UnListenEvent();
		}
	}
}
