/*
 * Standard alert with an optional title, a message and either one close button, a
 * positive/negative pair, or no buttons, in which case a tap anywhere or a timer closes it. The
 * static Create helpers build an alert and show it at once; CreateAuto also starts a coroutine
 * that calls Close after a delay. IsActive and ClearAll work on the alert stack shared with the
 * base class.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using System;
using System.Collections;
using UnityEngine;

namespace BraleZo.ReversiD.Alerts
{

	/**
	 * アラート
	 */
	public class Alert : AbstractAlert
	{

		/// <summary>
		/// The auto-close coroutine, kept so a tap can stop it.
		/// </summary>
		IEnumerator mAutoTimer;

		public Alert ()
		{
		}

		public Alert(string title, string message, Action<IAlert,int> callback = null, string closeButtonLabel = CLOSE_LABEL)
			: base(callback)
		{
			this.InitBody(title, message);
			this.AddCloseButton (AlertButtonStyle.LIGHT_BROWN_2,center:true, label: closeButtonLabel);
			this.Layout ();
		}

		/// <summary>
		/// An empty string for both labels means no buttons and tap-to-close; a null label falls
		/// back to the default. If only one label is empty, both buttons are still added, one with
		/// an empty label.
		/// </summary>
		public Alert (string title, string message, string positiveLabel = POSITIVE_LABEL, string negativeLabel = NEGATIVE_LABEL, Action<IAlert, int> selectedCallback = null) : base(selectedCallback)
		{
			InitBody (title, message);
			if (positiveLabel != string.Empty || negativeLabel != string.Empty) {
				string posi = positiveLabel ?? POSITIVE_LABEL;
				string nega = negativeLabel ?? NEGATIVE_LABEL;
				this.Add2ColumnButtons (posi, nega);
			}

			this.Layout ();

			if (positiveLabel == string.Empty && negativeLabel == string.Empty) {
				// The whole alert becomes one button; tapping closes it and stops the auto-close
				// timer.
				new UIButton (this, sender=> 
                    {
						this.Close ();
                        UnityUtils.StopCoroutine(mAutoTimer);
					}).PressedColor = UnityEngine.Color.white;
			}
		}

		public static Alert Create(DisplayObjectContainer parent_mc, string title, string message, Action<IAlert,int> callback = null, string closeLabel = CLOSE_LABEL, string se = "sfx_sys005")
		{
			var result = new Alert (title, message, callback, closeLabel);

			result.ShowAt (parent_mc, se);
			return result;
		}

		public static Alert Create(DisplayObjectContainer parent_mc, string title, string message, string positiveLabel, string negativeLabel, Action<IAlert,int> callback = null, string se = "sfx_sys005")
		{
			var result = new Alert (title, message, positiveLabel, negativeLabel, callback);
			result.ShowAt (parent_mc, se);

			return result;
		}

		/// <summary>
		/// With no buttons nothing sets SelectedIndex, so the callback receives 0 when the timer or
		/// a tap closes it.
		/// </summary>
		public static Alert CreateAuto(DisplayObjectContainer parent_mc, string title, string message, float closeSeconds = 2f, Action<IAlert,int> callback = null, string se = "sfx_sys005")
		{
			var result = new Alert (title, message, string.Empty, string.Empty, callback);
			result.ShowAt (parent_mc, se);

			result.SetAutoTimer (closeSeconds);

			return result;
		}

		public static bool IsActive
		{
			get
			{
				return mStack != null && mStack.Count > 0;
			}
		}
		/// <summary>
		/// Only empties the stack; alerts already on screen are neither hidden nor destroyed here.
		/// </summary>
		public static void ClearAll()
		{
			if (mStack != null) {
				mStack.Clear ();
			}
		}

		public override void Destroy ()
		{
			base.Destroy ();
		}

		/// <summary>
		/// Runs inside the base constructor and takes the body_mc child of the AlertView clip.
		/// </summary>
		protected override MovieClip CreateBody()
		{
            MovieClip mc = Linkage ("AlertView");
			return mc.getChildByName<MovieClip>("body_mc");
		}

		/// <summary>
		/// Uses the default title, line and message layout with a 65 margin above and below the
		/// message.
		/// </summary>
		protected override void AlignAssets ()
		{
			base.AlignForDefaultAlert (65, 65);
		}

		protected virtual void InitBody(string title, string message)
		{
			this.InitLines ();
			this.AddTitle (title);
			this.AddMessage (message);
		}

		internal void SetAutoTimer(float closeSeconds)
		{
			mAutoTimer = StartAutoTimer (closeSeconds);
			UnityUtils.StartCoroutine (mAutoTimer);
		}

		/// <summary>
		/// Goes through Close, so the callback still runs with the current SelectedIndex.
		/// </summary>
		private IEnumerator StartAutoTimer(float closeSec)
		{
			yield return new WaitForSeconds (closeSec);
			Close ();
			yield return null;
		}
	}
}
