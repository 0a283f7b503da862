/*
 * Runs a prompt-and-confirm flow for editing the user's comment. Appear shows an input alert
 * prefilled with the comment UserManager currently holds. Choosing the positive button leads to a
 * confirmation alert, and confirming sends the change to UserManager. The result comes back
 * through UpdateUserDataEvent while the scene stays locked. Every ending, whether a cancel at
 * either alert, the success alert or the error alert, passes through Callback.
 */
using System;

using UnityEngine;

using pumpkin.text;

using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class InputUserCommentController : AppViewController
	{
		/// <summary>
		/// Receives the comment UserManager holds when the flow ends; Destroy clears it, after
		/// which Callback does nothing.
		/// </summary>
		Action<string> mCallback;


		/*==============================================================*/
		/* Public functions.											*/
		/*==============================================================*/

		public InputUserCommentController(pumpkin.display.DisplayObjectContainer container, Action<string> callback) : base(container)
		{
			mCallback = callback;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			PresentInputAlert();
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();

			mCallback = null;
		}

		/*==============================================================*/
		/* Private functions.											*/
		/*==============================================================*/


		/**
		 * 入力アラート.
		 */
		void PresentInputAlert()
		{
			InputCommentAlert alert = null;
			// The variable is filled only after the factory returns, so the prefill further down
			// is applied to the created alert rather than inside the handler.
			alert = AlertsFactory.CreateInputUserComment(CameraHelper.AlertLayer, (sender, index)=>
			{
				if (sender.IsSelectPositive)
				{
					string input = (sender as InputCommentAlert).Comment;

					// The typed text is handed to the confirmation step unchecked, so an empty
					// comment can still reach the confirmation alert.
					PresentConfirmAlert(input);
				}
				else
				{
					Callback();
				}
			});

			alert.Comment = UserManager.Instance.User.UserComment;
		}

		/**
		 * 確認アラート.
		 */
		void PresentConfirmAlert(string newComment)
		{
			AlertsFactory.CreateInputUserCommentConfirm(CameraHelper.AlertLayer, newComment, (alert, index)=>
			{
				if (alert.IsSelectPositive)
				{
					Register(newComment);
				}
				else
				{
					Callback();
				}
			});
		}

		/**
		 * 登録.
		 */
		void Register(string newComment)
		{
			EventHandler<UserDataUpdateEventArgs> handler = null;
			// The handler is declared as null first so the lambda can refer to itself and
			// unsubscribe on its first call, which makes it a one-shot listener for this single
			// request.
			handler = (s, args)=>
			{
				UserManager.Instance.UpdateUserDataEvent -= handler;
				MainScene.Instance.Unlock();
				
				if (args.IsSucceedAPI)
				{
					//登録成功アラートを出す.
					AlertsFactory.CreateChangeUserCommentSuccess(CameraHelper.AlertLayer, (alert, index)=>
					{
						Callback();
					});
				}
				else
				{
					//エラーアラートを出す.
					AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, args.APIError, (alert, index)=>
					{
						Callback();
					}, "閉じる");
				}
			};

			// The scene is locked before subscribing and sending the request, and only the handler
			// unlocks it, so both outcomes must reach the handler.
			MainScene.Instance.Lock(true);
			UserManager.Instance.UpdateUserDataEvent += handler;

			//登録します.
			UserManager.Instance.ChangeUserComment(newComment);
		}

		/// <summary>
		/// Reports UserManager's current comment rather than the typed text, so the caller sees
		/// whatever the model holds after a cancel, success or error.
		/// </summary>
		void Callback()
		{
			if (mCallback != null)
			{
				mCallback(UserManager.Instance.User.UserComment);
			}
		}
	}
}
