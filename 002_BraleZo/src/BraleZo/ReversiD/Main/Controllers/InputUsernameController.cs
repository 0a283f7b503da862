/*
 * Asks for a player name through alerts, in one of two flows chosen at construction. The plain
 * flow offers a prefilled name prompt. The terms flow also requires agreeing to the terms of use,
 * and it reopens itself with the typed name and checkbox state kept after viewing the terms, an
 * empty name or an unchecked box. Both flows go through the same confirmation and a registration
 * driven by UserManager's UpdateUserDataEvent. The static factories show the controller at once
 * and destroy it after forwarding the result to the caller.
 */
using System;

using UnityEngine;
using pumpkin.text;

using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class InputUsernameController : AppViewController
	{
		/// <summary>
		/// Called once per flow with whether the name was registered and the username UserManager
		/// holds at that moment.
		/// </summary>
		Action<bool, string> mComplete;

		/// <summary>
		/// True selects the name-and-terms alert on Appear; false selects the plain name prompt.
		/// </summary>
		bool mRequiredTerms;


		/*==============================================================*/
		/* Public functions.											*/
		/*==============================================================*/

		/* CLASS CONSTRUCTOR ********************************************/

		InputUsernameController(pumpkin.display.DisplayObjectContainer container, bool requiredTerms, Action<bool, string> callback) : base(container)
		{
			mRequiredTerms = requiredTerms;
			mComplete = callback;
		}

		/* CLASS FUNCTION ***********************************************/

		/**
		 * 名前の変更.
		 * 利用規約に同意は不要
		 */
		public static InputUsernameController Create(pumpkin.display.DisplayObjectContainer container, Action<bool, string> callback)
		{
			InputUsernameController controller = null;
			// The wrapper forwards the result and then destroys the controller, so callers never
			// destroy it themselves; the local is captured so the lambda can reach the instance it
			// belongs to.
			controller = new InputUsernameController(container, false, (changed, newUsername)=>
			{
				if (callback != null)
				{
					callback(changed, newUsername);
				}
				controller.Destroy();
				controller = null;
			});
			// Appear runs immediately, so the first alert is already showing when the factory
			// returns.
			controller.Appear(true);

			return controller;
		}

		/**
		 * 新しいユーザー名を入力.
		 * 利用規約に同意必須
		 */
		public static InputUsernameController CreateWithTerms(pumpkin.display.DisplayObjectContainer container, Action<bool, string> callback)
		{
			InputUsernameController controller = null;
			controller = new InputUsernameController(container, true, (changed, newUsername)=>
			{
				if (callback != null)
				{
					callback(changed, newUsername);
				}
				controller.Destroy();
				controller = null;
			});
			controller.Appear(true);

			return controller;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			// Only the construction flag decides which alert opens first; both flows meet again in
			// Confirm.
			if (mRequiredTerms)
			{
				PresentTermsAlert();
			}
			else
			{
				PresentAlert();
			}
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();

			mComplete = null;
		}

		/*==============================================================*/
		/* Private functions.											*/
		/*==============================================================*/

		/**
		 * 名前入力アラート.
		 * 役割を限定するため, 押したアクションの送信は行わない. 再帰はさせない.
		 */
		void PresentAlert()
		{
			AlertsFactory.CreateInputUsername(CameraHelper.AlertLayer, UserManager.Instance.User.Username, (sender, index)=>
			{
				if (sender.IsSelectPositive)
				{
					string input = (sender as InputUsernameAlert).Username;
				
					//空文字は受け付けない. 再提示
					if (string.IsNullOrEmpty(input))
					{
						// An empty entry reopens the prompt, prefilled again with the stored
						// username.
						PresentAlert();
						return;
					}

					// Declining the confirmation ends the plain flow with false, unlike the terms
					// flow, which reopens its alert.
					Confirm(input, ()=>
					{
						// No を押した場合.
						Complete(false);
					});
				}
				else
				{
					Complete(false);
				}
			});
		}

		/**
		 * 名前入力アラート.
		 * 役割を限定するため, 押したアクションの送信は行わない. 再帰はさせない.
		 */
		void PresentTermsAlert(string username = "", bool checkedTerm = false)
		{
			InputUsernameAndTermsAlert alert = null;
			alert = AlertsFactory.CreateInputUsernameAndTerms(CameraHelper.AlertLayer, (sender, index)=>
			{
				// Name and checkbox are read before branching so every re-presentation below can
				// restore what the user had entered.
				string newUsername = alert.Username;
				bool isChecked = alert.CheckedTerm;
				// Index 10 is the button that opens the terms web view; after the view closes, the
				// alert is rebuilt with the saved name and checkbox.
				if (index == 10)
				{
					//利用規約を見る場合.
					PresentModalWebViewController(CameraHelper.AlertLayer, Content.WEBVIEW_TERMS, null, (param)=>
					{
						PresentTermsAlert(newUsername, isChecked);
					});
				}
				else if (sender.IsSelectPositive)
				{
					//空文字は受け付けない. 再提示.
					if (string.IsNullOrEmpty(newUsername))
					{
						// The name is reset to empty but the checkbox state is kept.
						PresentTermsAlert(string.Empty, isChecked);
						return;
					}

					//プレイヤー名を決定したとき.
					if (alert.CheckedTerm)
					{
						// This test reads the alert's live CheckedTerm; isChecked holds the same
						// value captured above for re-presentation.
						Confirm(newUsername, ()=>
						{
							// No を押した場合.
							PresentTermsAlert(newUsername, isChecked);
						});
					}
					else
					{
						InvalidCheckTerms(newUsername, isChecked);
					}
				}
			});

			// The prefill is applied after creation, so the first presentation uses the default
			// empty name and unchecked box.
			alert.Username = username;
			alert.CheckedTerm = checkedTerm;
			// The hardware back key cannot close this alert, so the terms flow can only be left by
			// registering.
			alert.HardKeyBackable = false;
		}

		/**
		 * 利用規約にチェックを入れていなかった場合.
		 */
		void InvalidCheckTerms(string username, bool isCheckedTerm)
		{
			// Acknowledging the notice returns to the terms alert with the user's name and
			// checkbox state intact.
			Alert.Create(CameraHelper.AlertLayer, null, "利用規約に同意してください", (alert, index)=>
			{
				PresentTermsAlert(username, isCheckedTerm);
			}, "閉じる", "sfx_sys005");
		}

		/**
		 * 変更確認アラート.
		 */
		void Confirm(string newUsername, Action noCallback)
		{
			AlertsFactory.CreateUsernameConfirm(CameraHelper.AlertLayer, newUsername, (sender, index)=>
			{
				if (sender.IsSelectPositive)
				{
					Register(newUsername);
				}
				else
				{
					noCallback();
				}
			});
		}

		/**
		 * プレイヤー名を登録します.
		 */
		void Register(string newUsername)
		{
			// Read before the request is sent, because registering may change what this helper
			// reports; a first-play registration completes without a success alert.
			bool isFirstPlay = FirstPlayHelper.RequiredRegisterUsername;

			EventHandler<UserDataUpdateEventArgs> handler = null;
			handler = (s, args)=>
			{
				UserManager.Instance.UpdateUserDataEvent -= handler;
				MainScene.Instance.Unlock();
				
				if (args.IsSucceedAPI)
				{
					if (isFirstPlay)
					{
						Complete(true);
					}
					else
					{
						//登録成功アラートを出す.
						AlertsFactory.CreateChangeUsernameSuccess(CameraHelper.AlertLayer, (sender, index)=>
						{
							Complete(true);
						});
					}
				}
				else
				{
					//API エラーアラートを出す.
					AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, args.APIError, (alert, index)=>
					{
						Complete(false);
					}, "閉じる");
				}
			};

			MainScene.Instance.Lock(true);
			UserManager.Instance.UpdateUserDataEvent += handler;

			//登録します.
			UserManager.Instance.ChangeUsername(newUsername);
		}


		/// <summary>
		/// Sends UserManager's current username, not the typed one, so callers get the stored value
		/// even when nothing changed.
		/// </summary>
		void Complete(bool changed)
		{
			if (mComplete != null)
			{
				mComplete(changed, UserManager.Instance.User.Username);
			}
		}
	}
}
