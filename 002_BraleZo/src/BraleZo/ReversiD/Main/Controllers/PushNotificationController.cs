/*
 * Queues push notification texts and shows each as an alert once the main scene can display them.
 * Texts arrive from PushNotificationHelper's static event, subscribed in the constructor and
 * removed in Destroy, or through AddDescription directly. Each arrival triggers Check. Check
 * either shows and clears the whole queue, or, while the scene is busy, tries again later on a
 * single timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.text;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Notifications;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class PushNotificationController : AppViewController
	{
		/// <summary>
		/// Delay handed to Timer.SetTimeout between busy retries.
		/// </summary>
		private const float CHECK_TIMER_INTERVAL = 2000f;
		private int mNextCheckTimerId;
		
		private Queue<String> mQueue;

		public PushNotificationController(DisplayObjectContainer container) : base(container)
		{
			mQueue = new Queue<String>();

			PushNotificationHelper.PushNotificationEvent += OnReceivedPushNotification;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			
			// Stops the retry but keeps the queue; queued texts wait until the next AddDescription
			// triggers a check.
			StopNextCheckTimer();
		}

		public override void Destroy()
		{
			StopNextCheckTimer();
			
            // Unsubscribing from the static event stops it from calling into this controller after
            // teardown.
            PushNotificationHelper.PushNotificationEvent -= OnReceivedPushNotification;
			base.Destroy();
		}

		public void AddDescription(String description)
		{
			mQueue.Enqueue(description);
			// Each new text causes an immediate attempt, independent of any pending retry.
			Check();
		}

		private void StartNextCheckTimer()
		{
			// Clearing first keeps at most one retry pending, so repeated busy checks restart the
			// wait instead of stacking timers.
			StopNextCheckTimer();
			mNextCheckTimerId = Timer.SetTimeout(CHECK_TIMER_INTERVAL, () =>
			{
				Check();
			}, "PushNotification");
		}
		
		private void StopNextCheckTimer()
		{
			Timer.ClearTimeout(mNextCheckTimerId);
		}

		private void Check()
		{
			if (mQueue.Count == 0)
			{
				// Reached when a pending retry fires after an AddDescription call has already
				// shown and cleared the queue; nothing is shown.
				Debug.LogError("Notification empty.\n");
				return;
			}

			if(!MainSceneHelper.CanDisplayPushNotification)
			{
				Debug.LogWarning("MainScene is busy.Start next timer.\n");
				StartNextCheckTimer();
				return;
			}

			// For example, three texts queued while busy produce three alerts in arrival order
			// once the scene frees up, and then the queue is emptied.
			foreach (String description in mQueue)
			{
				Debug.LogWarning ("Display Push Notification.\n" + description);
				AlertsFactory.CreateReceivedPushNotification( CameraHelper.AlertLayer, description, null );
			}
			mQueue.Clear();
		}

		#region PushNotificationHelperイベントリスナ

		/// <summary>
		/// プッシュ通知受信時
		/// </summary>
		private void OnReceivedPushNotification(object sender, PushNotificationEventArgs args)
		{
			AddDescription(args.Description);
		}
		#endregion PushNotificationHelperイベントリスナ
	}
}
