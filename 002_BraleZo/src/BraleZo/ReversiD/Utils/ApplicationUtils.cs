/*
 * Manages one shared stage-lock overlay held in mLock_mc, together with the native indicator, and
 * opens prefilled mails for contact, requests and debug reports. LockStage creates the overlay
 * lazily or reconfigures the existing one and attaches it to the stage; UnlockStage and
 * RemoveIndicator hide it, detach it and clear the field, so the next lock builds a new one.
 * Resume hides whatever is showing when pausing and restores it afterwards. Several properties are
 * fixed flags.
 */
using UnityEngine;
using BraleZo.ReversiD.Views;

using pumpkin.events;
using pumpkin.display;

namespace BraleZo.ReversiD.Utils
{
	public static class ApplicationUtils
	{
		private const string DEBUG_MAIL_ADDRESS = "dev-reversid@studio.example";

		public static void LockStage(
			Stage stage,
			bool visibleIndicator	= true,
			bool visibleBackground	= true,
			bool visibleContactId	= false
			)
		{
			// Only the first lock creates the overlay and wires the contact-id tap handler; later
			// calls just update the visibility flags on the existing one.
			if (mLock_mc == null)
			{
				mLock_mc = StageLockView.Create(visibleIndicator, visibleBackground);
				mLock_mc.name = "__stageLock_mc__";
				if (visibleContactId)
				{
					mLock_mc.ShowContactId(Prefs.UserPrefs.UserId, delegate()
					{
						OpenMailAppForContact(Prefs.UserPrefs.UserId, "title");
					});
				}
			}
			else
			{
				mLock_mc.VisibleIndicator	= visibleIndicator;
				mLock_mc.VisibleBackground	= visibleBackground;
				mLock_mc.VisibleContactId	= visibleContactId;
			}

			mLock_mc.Show();

			// An overlay still attached to a different parent is detached first, then added with
			// the highest index requested.
			if (mLock_mc.parent != null && mLock_mc.parent != stage)
			{
				mLock_mc.parent.removeChild(mLock_mc);
			}

			stage.addChildAt(mLock_mc, int.MaxValue);
		}


		/// <summary>
		/// Always ends in RemoveIndicator, which nulls mLock_mc, so the next LockStage creates a
		/// new overlay.
		/// </summary>
		public static void UnlockStage(Stage stage)
		{
			if (mLock_mc != null)
			{
				mLock_mc.Hide();
			}

			stage.removeChild(mLock_mc);

			RemoveIndicator();
		}

		//--------------------
		public static int LastProgress { get; private set; }

		/// <summary>
		/// Ignored when no overlay exists; LastProgress only records values actually applied.
		/// </summary>
		public static void SetProgressOnLockStage(int progress)
		{
			if (mLock_mc == null) return;

			mLock_mc.SetProgress(progress);
			LastProgress = progress;
		}



		private static StageLockView mLock_mc;

		/// <summary>
		/// Set when a pause hid something, so unpausing restores only what was hidden.
		/// </summary>
		private static bool mResume;

		/// <summary>
		/// With an overlay, pausing hides it and unpausing shows it; without one but with the
		/// native indicator animating, pausing hides the indicator and unpausing shows it again
		/// with no delay.
		/// </summary>
		public static void Resume(bool pause)
		{
			if (pause)
			{
				if (mLock_mc != null)
				{
					mResume = true;
					mLock_mc.Hide();
				}
				else if (NativeIndicatorUtils.IsAnimating)
				{
					mResume = true;
					NativeIndicatorUtils.Disappear();
				}
			}
			else
			{
				if (mResume)
				{
					mResume = false;

					if (mLock_mc != null)
					{
						mLock_mc.Show();
					}
					else
					{
						NativeIndicatorUtils.Appear(0F);
					}
				}
			}
		}

		public static void ShowIndicator(float delay = 0f)
		{
			NativeIndicatorUtils.Appear(delay);
		}
		public static void HideIndicator()
		{
			NativeIndicatorUtils.Disappear();
		}

		/// <summary>
		/// Also clears mResume, so a restore pending from a pause is dropped.
		/// </summary>
		public static void RemoveIndicator()
		{
			if (mLock_mc != null)
			{
				mLock_mc.Hide();
			}
			if (mLock_mc != null && mLock_mc.parent != null)
			{
				mLock_mc.parent.removeChild(mLock_mc);
			}
			NativeIndicatorUtils.Disappear();
			mResume  = false;
			mLock_mc = null;
		}

		public static bool LockedStage(pumpkin.display.Stage stage)
		{
			// True only while this stage contains the shared overlay.
			return stage.contains(mLock_mc);
		}

		public static void OpenMail(string title, string message)
		{
			MailerPlugin.Open(string.Empty, title, message);
		}

		/// <summary>
		/// The body is a fixed template followed by the user id, OS and device model taken from
		/// SystemInfo.
		/// </summary>
		public static void OpenMailAppForContact(ulong userId, string callFrom = null)
		{
			Logger.WebPageViewLogger.SendIfPossible(callFrom, "game-support@publisher.example");

			string subject;

			subject = "【逆転オセロニア】お問い合わせ";

			string message;

			message  = "こちらにお問い合わせ内容をご記入ください。";
			message += "\n\n";
			message += "■問題発生日時";
			message += "\n\n";
			message += "■どのような操作をおこなった際に";
			message += "\n\n";
			message += "■どのような事象が発生したか";
			message += "\n\n";
			message += "■エラーが表示された場合、正確なエラー文言";
			message += "\n\n";
			message += "■お問い合わせ内容";
			message += "\n\n";
			message += "※可能でしたら問題発生時の画面キャプチャーの添付もお願いします";
			message += "\n\n";
			message += "====================\n";
			message += "以下は削除せずにそのままお送りください。\n";
			message += "[お問い合わせID] " + userId + "\n";
			message += "[OS] " + SystemInfo.operatingSystem + "\n";
			message += "[App_ver]" + "2.3.1" + "\n";
			message += "[device] " + SystemInfo.deviceModel + "\n";

			MailerPlugin.Open("game-support@publisher.example", subject, message);
		}

		public static void OpenMailAppForRequest(ulong userId, string callFrom = null)
		{
			Logger.WebPageViewLogger.SendIfPossible(callFrom, "game-support@publisher.example");

			string subject = "【逆転オセロニア】ご意見・ご要望";

			string message;

			message  = "※こちらにご意見・ご要望内容をご記入ください。\n";
			message += "※いただいたご意見・ご要望に対しての回答はしておりませんので、あらかじめご了承ください。\n";
			message += "\n\n";
			message += "以下は削除せずにそのままお送りください。\n";
			message += "[お問い合わせID] " + userId + "\n";
			message += "[OS] " + SystemInfo.operatingSystem + "\n";
			message += "[App_ver]" + "2.3.1" + "\n";
			message += "[device] " + SystemInfo.deviceModel + "\n";

			MailerPlugin.Open("game-support@publisher.example", subject, message);
		}

		public static void OpenDebugMail(string report)
		{
			string subject = "【 Reversid Debug report 】";

			string message;

			message = "デバッグ用のエラーレポートです。\n\n";
			message += " [発生場所やタイミングを記入してください。]\n\n";
			message += " [その他の情報を記入してください。]\n\n";

			// The debug body is the template, then DebugMailMessage, then the caller's report; it
			// is also logged as a warning before the mail opens.
			message += DebugMailMessage + report;

			Debug.LogWarning(message);
			MailerPlugin.Open(DEBUG_MAIL_ADDRESS, subject, message);
		}

		public static bool InReview
		{
			get
			{
				// The app's version string is compared with the latest version from AppAPI.
				return Common.ApplicationUpdateChecker.InReview("2.3.1", AppAPI.AppLatestVersion);
			}
		}

		// 端末変更機能を利用できるバージョンか
		public static bool EnabledChangeDevice
		{
			get { return true; }
		}

		// スターピース購入機能が利用できるバージョンか
		public static bool EnanbledPurchaseStarPiece
		{
			get { return true; }
		}

		// IOS7以下で動いているか
		public static bool IsIOS7
		{
			get { return false; }
		}

		private static string DebugMailMessage
		{
			get
			{
				// Requires UserManager.Instance.User to be set when a debug mail is built.
				ulong myUserId = Main.Models.UserManager.Instance.User.UserId;
				string message;

				message  = "User id = "            + myUserId                    + "\n";
				message += "OS = "                 + SystemInfo.operatingSystem  + "\n";
				message += "Application version = "+ "2.3.1" + "\n";
				message += "Device name = "        + SystemInfo.deviceName       + "\n";
				message += "Device model = "       + SystemInfo.deviceModel      + "\n\n";

				return message;
			}
		}
	}
}
