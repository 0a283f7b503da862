/*
 * Drives the login screen. The constructor loads the login UI SWF, builds the top view and an
 * optional rotating banner, and then hooks into Google Play connection events. Start, passcode and
 * SNS device-change attempts each follow the same steps: lock the stage, hide the top view UI and
 * create a fresh LoginHelper. A successful attempt runs LoginSuccess, then RetrieveUserData, then
 * Complete, which calls the session callback. A failure unlocks the stage and either restores the
 * UI or offers a retry alert. Destroy unsubscribes the static Google Play events and unloads the
 * login SWF.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;
using pumpkin.swf;
using pumpkin.display;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Login.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Cache;

namespace BraleZo.ReversiD.Login.Controllers
{
	public class LoginViewController
	{
		/// <summary>
		/// Static, so it outlives each controller instance. Only the regular session path sets it,
		/// so while a debug user id is set, every attempt takes the debug branch.
		/// </summary>
		static bool mIsUsedUUIDLoginOnFirstTime = false;
		
		// google play
		static bool mIsInitedGooglePlayService = false;
		/// <summary>
		/// Invoked by Complete after user data arrives. Destroy clears it so that later completions
		/// do nothing.
		/// </summary>
		Action mLoginCallback;
		LoginHelper mLoginHelper;
		/// <summary>
		/// ConnectGooglePlay sets this to true from the top view button and false from automatic
		/// sign-in. When a connection is established, the achievements UI opens only if it is true,
		/// and ShowGoogleAchievementIfRequired then clears it.
		/// </summary>
		bool mGoogleAchievementDisplayFlag = false;
		
		List<JSONNode> mBanners;
		
		// display
		DisplayObjectContainer mContainer_mc;
		DisplayObjectContainer mView_mc;
		TopView mTopView_mc;
		RotationBanner mBanner_mc;
		/// <summary>
		/// Resting Y of the banner at the stage bottom. AdjustBannerY offsets from this value
		/// rather than from the banner's current y.
		/// </summary>
		float mBannerY;

		public LoginViewController(DisplayObjectContainer container, List<JSONNode> banners, Action sessionRetrievedCallback)
		{
			mContainer_mc = container;
			mBanners = banners;
			mLoginCallback = sessionRetrievedCallback;
			
			// LoadView is listed before InitGooglePlay because InitGooglePlay can reach
			// OnPlayerConnectionUpdated, which dereferences the mTopView_mc that LoadView creates.
			UnityUtils.StartCoroutine(Routine2.Serial(new IEnumerator[] {
				LoadView(),
				InitGooglePlay()
			}));
		}

		public virtual void Destroy()
		{
			// GooglePlayConnection events are static, so without unsubscribing they would keep
			// calling into this instance after its views are gone.
			RemoveGooglePlayConnectionCallback();
			mLoginCallback = null;
			// The banner and top view are children of mView_mc, so they are removed before
			// mView_mc leaves the container.
			RemoveBanner ();
			RemoveTopView ();
			mContainer_mc.removeChild (mView_mc);
			mContainer_mc = null;
			mView_mc = null;
			LinkageSWF.UnloadSwfs (LinkageSWF.EMBED_LOGIN_UI);
		}
		public void Show()
		{
			mTopView_mc.ShowUI = true;
		}

		public void AdjustBannerY (float downloadPlateHeight)
		{
			// With a banner, a download plate 100 tall moves it to mBannerY - 100. Calling again
			// with 0 restores the resting position. Without a banner nothing happens.
			if (mBanner_mc != null) {
				mBanner_mc.y = mBannerY - downloadPlateHeight;
			}
		}
		
		#region Action
		
		public void SelectStart()
		{
			// Can be called before LoadView has finished, because RetrieveSession first waits for
			// the top view to exist.
			UnityUtils.StartCoroutine (RetrieveSession ());
		}
		
		#endregion

		IEnumerator LoadView ()
		{
			// Prevents a second view from being built on top of the first.
			if (mView_mc != null) {
				Debug.LogError ("View already exists.");
				yield break;
			}

			// Waits for the login UI SWF to load before any display objects are created. Destroy
			// unloads the same SWF.
			yield return LinkageSWF.LoadSwfs (
				LinkageSWF.EMBED_LOGIN_UI
			);
			
			mView_mc = new DisplayObjectContainer ();
			mContainer_mc.addChild (mView_mc);
			
			// Must precede AddBanner, which calls MoveForRotationBanner on the top view.
			AddTopView ();
			AddBanner ();
		}

		void AddTopView ()
		{
			// Callbacks in order: start login, the change-device web view, the support menu, a
			// Google Play connect that also shows achievements, and contact mail.
			mTopView_mc = new TopView (
				delegate {
					SelectStart();
				},
				delegate {
					PresentChangeDeviceWebView();
				},
				ShowSupportAlert,
				delegate {
					ConnectGooglePlay(true);
				},
				OpenContact
			);
			mView_mc.addChild (mTopView_mc);
			
			mTopView_mc.Show (1f);
			
			// 機種変更：非表示制御
			mTopView_mc.HiddenChangeDevice = !ApplicationUtils.EnabledChangeDevice;
		}

		void AddBanner ()
		{
			// An empty list creates no banner, so mBanner_mc stays null and AdjustBannerY and
			// RemoveBanner skip it.
			if (mBanners.Count > 0) {
				mBanner_mc = new RotationBanner (mBanners);
				mView_mc.addChild (mBanner_mc);
				// Pins the banner to the stage bottom. For example, a stage 1536 tall and a clip
				// 369 tall give y = 1167. The top view is then shifted by the clip height.
				mBannerY = LayoutUtils.STAGE_H - mBanner_mc.clipRect.height;
				mBanner_mc.y = mBannerY;
				mTopView_mc.MoveForRotationBanner (mBanner_mc.clipRect.height, 0.6f);
			}
		}

		void RemoveTopView ()
		{
			if (mTopView_mc != null) {
				mView_mc.removeChild (mTopView_mc);
				mTopView_mc.Destroy ();
				mTopView_mc = null;
			}
		}

		void RemoveBanner ()
		{
			if (mBanner_mc != null) {
				mView_mc.removeChild (mBanner_mc);
				mBanner_mc.Destroy ();
				mBanner_mc = null;
			}
		}
		
		private void ShowSupportAlert()
		{
			AlertsFactory.CreateSupport (
				mContainer_mc,
				delegate(IAlert sender, int index) {
					// The alert reports the chosen row as an int, which is cast to
					// SupportAlert.Content. Values without a case are only logged.
					SupportAlert.Content content = (SupportAlert.Content)index;
					switch (content) {
					case SupportAlert.Content.CONTACT:
						OpenContact ();
						break;
					case SupportAlert.Content.REQUEST:
						OpenRequest ();
						break;
					case SupportAlert.Content.RULE:
						OpenRuleWebView ();
						break;
					case SupportAlert.Content.CLEAR_ALL_CACHE:
						ConfirmClearAllCache();
						break;
					case SupportAlert.Content.CLEAR_UNUSED_CACHE:
						ConfirmClearUnusedCache();
						break;
					case SupportAlert.Content.PURCHASE_COMPLETE:
						StartPurchaseRecoveryCheck();
						break;
					default:
						Debug.LogError("undefined index from support alert");
						break;
					}
				}
			);
		}
		
		private void StartPurchaseRecoveryCheck()
		{
			// Declared before construction so that the result delegate can capture the controller
			// and destroy it when the check finishes.
			PurchaseRecoveryCheckController controller = null;
			controller =
				new PurchaseRecoveryCheckController (
					mContainer_mc.stage,
					retrieveSessionRequired:true,
					resultAlertRequired:true,
					resultCallback:delegate(bool isRecoveryed) {
					controller.Destroy();
					controller = null;
				});
			
			controller.Appear ();
		}
		
		private void PresentChangeDeviceWebView()
		{
			ModalWebViewController webView = null;
			webView =
				new ModalWebViewController (
					mContainer_mc.stage,
					Content.WEBVIEW_CHANGE_DEVICE_TITLE,
					null,
					delegate(object selectType) {
					webView.Destroy();
					webView = null;
					
					// A null selection means the web view was closed without a choice, so it is
					// only destroyed.
					if (selectType == null) {
						return;
					}
					
					string str = selectType as string;
					if (str != null) {
						switch (str) {
						case "newDeviceUsePasscord":
							CreateInputPasscodeAlert();
							return;
						case "newDeviceConnectFacebook":
							AddDeviceWithSNS(SNSType.FACEBOOK, false);
							return;
						case "newDeviceConnectTwitter":
							AddDeviceWithSNS(SNSType.TWITTER, false);
							return;
						case "newDeviceConnectLine":
							AddDeviceWithSNS(SNSType.LINE, false);
							return;
						case "directMoveChangeDevicePage":
							// The direct move restores the UI. It starts a normal login with the
							// change-device flow flag only when the session holds a valid UUID;
							// otherwise it shows an error alert.
							mTopView_mc.ShowUI = true;
							if (UserManager.Instance.Session.HaveValidUUID) {
								ApplicationSettings.IsStartedChangeDeviceFlow = true;
								SelectStart();
							} else {
								AlertsFactory.CreateChangeDeviceFlowError(mContainer_mc, null);
							}
							return;
						}
					}
				}
			);
			
			webView.Appear(true, Content.UNKNOWN, null);
		}

		private void ConfirmClearUnusedCache()
		{
			UnityUtils.StartCoroutine (CacheClearController.StartClearUnusedAssets (mContainer_mc.stage));
		}

		private void ConfirmClearAllCache()
		{
			UnityUtils.StartCoroutine (CacheClearController.StartClearAll (mContainer_mc.stage));
		}

		private void CreateInputPasscodeAlert()
		{
			// Captured by the delegate so that the entered contact id and passcode can be read
			// once a button is pressed.
			InputPasscodeAlert alert = null;
			
			alert =
				new InputPasscodeAlert (
					delegate(IAlert sender, int index) {
						// A positive choice registers with the entered values. Any other choice
						// just restores the top view UI.
						if (alert.IsSelectPositive) {
							RegisterDeviceWithPasscode (alert.ContactId, alert.Passcode);
						} else { // 携帯機種変更選択　非アクティブ化
							mTopView_mc.ShowUI = true;
						}
					}
				);
			
			alert.ShowAt (mContainer_mc, "sfx_sys005");
		}

		
		#region Session

		IEnumerator RetrieveSession (bool forceCreate = false)
		{
			// Polls each frame until LoadView has created the top view, because SelectStart can
			// run before that.
			while (mTopView_mc == null) {
				yield return null;
			}
			// Locking the stage and hiding the UI stop a second tap from starting a parallel
			// login. LoginFailure undoes both.
			LockStage ();
			
			mTopView_mc.ShowUI = false;
			
			// Each attempt uses a new LoginHelper and replaces the one from any earlier attempt.
			mLoginHelper = new LoginHelper ();
			
			// Check devleop mode.
			if (ApplicationSettings.AppMode == AppMode.DEVELOPMENT && UserPrefs.DebugUserId != string.Empty) {
				// In development mode with a debug user id set, logs in as that numeric id and
				// returns before the static flag is set. long.Parse throws if the stored id is not
				// numeric.
				if (!mIsUsedUUIDLoginOnFirstTime) {
					mLoginHelper.RetrieveSessionWithUserId (long.Parse (UserPrefs.DebugUserId), LoginSuccess, LoginFailure);
					yield break;
				}
			}
			
			//日付更新後iPod4で二回目のUUIDサインイン通信が失敗するためログイン回数カウント処理を取り除いた。
			mIsUsedUUIDLoginOnFirstTime = true;
			
			// forceCreate is true only when the other-session alert's positive choice retries.
			mLoginHelper.RetrieveSession(forceCreate, LoginSuccess, LoginFailure);
		}

		void RegisterDeviceWithPasscode (string contactId, string passcode)
		{
			// Same lock-and-hide steps as RetrieveSession. On error the stage unlocks, and the UI
			// returns after the error alert closes.
			LockStage ();
			
			mTopView_mc.ShowUI = false;
			
			mLoginHelper = new LoginHelper ();
			
			mLoginHelper.RetrieveSessionWithPasscode (
				contactId,
				passcode,
				SuccessChangeDevice,
				delegate(APIError apiError) {
					UnlockStage ();
					
					AlertsFactory.CreateAPIError (
						mContainer_mc.stage,
						apiError,
						delegate {
							mTopView_mc.ShowUI = true;
						}
					);
				}
			);
		}
		
		/// <summary>
		/// The first call passes forceLogout false. If the error status says an SNS login is
		/// required, a positive confirm retries with forceLogout true, and a negative one restores
		/// the UI.
		/// </summary>
		void AddDeviceWithSNS (SNSType snsType, bool forceLogout = false)
		{
			LockStage ();
			
			mTopView_mc.ShowUI = false;
			
			mLoginHelper = new LoginHelper ();
			
			mLoginHelper.RetreiveSessionWithSNSType (
				snsType, forceLogout,
				SuccessChangeDevice,
				delegate(APIError apiError) {
					// The error handling is deferred by a 200 timeout before the stage unlocks and
					// any alert appears.
					Timer.SetTimeout (200, delegate {
						UnlockStage ();
						if ((APIStatusHelper.IsRequireSNSLogin (snsType, apiError.Status))) {
							AlertsFactory.CreateConfirmSNSLink(
								mContainer_mc.stage,
								snsType,
								delegate(IAlert sender, int index) {
									if (sender.IsSelectPositive) {
										AddDeviceWithSNS(snsType, true);
									}else{
										mTopView_mc.ShowUI = true;
									}
								}
							);
						} else {
							AlertsFactory.CreateAPIError(
								mContainer_mc.stage,
								apiError,
								delegate {
									mTopView_mc.ShowUI = true;
								}
							);
						}
					});
				}
			);
		}

		void LockStage ()
		{
			ApplicationUtils.LockStage (mContainer_mc.stage, true, true, false);
		}
		
		void UnlockStage ()
		{
			ApplicationUtils.UnlockStage (mContainer_mc.stage);
		}

		void SuccessChangeDevice ()
		{
			UnlockStage ();
			
			// Shows how many device changes remain in the session, and continues to LoginSuccess
			// whichever button is pressed.
			AlertsFactory.CreateChangeDeviceRestInfo (
				mContainer_mc.stage,
				UserManager.Instance.Session.RemainTimes,
				delegate(IAlert alert, int index) {
					LoginSuccess();
				}
			);
		}
		
		#endregion

		void LoginSuccess ()
		{
			RetrieveUserData();
		}
		
		void RetrieveUserData ()
		{
			LockStage ();
			
			// On success the stage unlocks and Complete runs. On error, closing the alert calls
			// this method again, so retries continue until the data arrives.
			UserManager.Instance.RetrieveUserData (
				delegate(APIError apiError) {
					UnlockStage ();
					
					if (apiError == null) {
						Complete ();
					} else {
						AlertsFactory.CreateAPIError (
							mContainer_mc.stage,
							apiError,
							delegate {
								RetrieveUserData ();
							}
						);
					}
				},
				false
			);
		}

		void Complete ()
		{
			if (mLoginCallback != null) {
				mLoginCallback ();
			}
		}

		void LoginFailure (APIError apiError)
		{
			UnlockStage ();
			
			// The UI is restored before the alert appears. Any retry started from the alert hides
			// it again.
			mTopView_mc.ShowUI = true;
			
			// The other-session case retries with forceCreate on a positive choice and quits the
			// app otherwise. A player-id mismatch only shows an alert. Any other error retries a
			// plain session fetch once its alert closes.
			if (APIStatusHelper.IsOtherSession (apiError.Status)) {
				// 他セッションエラー
				AlertsFactory.CreateSessionExistOther (
					mContainer_mc.stage,
					apiError,
					delegate(IAlert alert, int index) {
						if (alert.IsSelectPositive) {
							UnityUtils.StartCoroutine (RetrieveSession (forceCreate:true));
						} else {
							ApplicationMain.Instance.Quit();
						}
					}
				);
			} else if (APIStatusHelper.IsMismatchPlayerId (apiError.Status)) {
				// 機種変更エラー
				AlertsFactory.CreateMismatchPlayerId (mContainer_mc.stage, apiError);
			} else {
				AlertsFactory.CreateAPIError(
					mContainer_mc.stage,
					apiError,
					delegate {
						UnityUtils.StartCoroutine (RetrieveSession ());
					}
				);
			}
		}
		
		void AddChangeDeviceNotes ()
		{
			ModalWebViewController modal = null;
			
			// When the notes web view closes, for any result, it is destroyed and the
			// change-device web view opens.
			modal =
				new ModalWebViewController (
					mContainer_mc.stage,
					Content.WEBVIEW_CHANGE_DEVICE_ALERT_NO_BACK_BUTTON,
					null,
					delegate(object param) {
						modal.Destroy();
						modal = null;
						
						PresentChangeDeviceWebView();
					}
				);
			
			modal.Appear(true, Content.UNKNOWN, null);
		}
		
		
		#region GooglePlay
		
		IEnumerator InitGooglePlay ()
		{
			AddGooglePlayConnectionCallback ();
			
			// 自動ログイン
			bool connected = GooglePlayService.IsConnected;
			// Auto-connects only on the first initialisation in the process, only while
			// disconnected, and only if the sign-in flag or the auto-sign-in flag is set.
			// Otherwise it syncs the button with the current state. The false argument keeps
			// achievements hidden.
			if (!mIsInitedGooglePlayService && GooglePlayService.CheckSigninFlag () && !connected) {
				ConnectGooglePlay (false);
			} else if (!mIsInitedGooglePlayService && GooglePlayService.CheckAutoSigninFlag () && !connected) {
				ConnectGooglePlay (false);
			} else {
				OnPlayerConnectionUpdated(connected);
			}
			
			// Set after the first run so that later login screens skip the auto-connect.
			mIsInitedGooglePlayService = true;
			yield break;
		}
		
		void AddGooglePlayConnectionCallback ()
		{
			GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
			GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
			GooglePlayConnection.ActionConnectionResultReceived += OnConnectionResultReceived;
		}
		
		void RemoveGooglePlayConnectionCallback ()
		{
			// When the connection object has already been destroyed, unsubscribing is skipped.
			if (!GooglePlayConnection.IsDestroyed) {
				GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
				GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;
				GooglePlayConnection.ActionConnectionResultReceived -= OnConnectionResultReceived;
			}
		}
		
		void ConnectGooglePlay (bool requiresAchievementDisplay)
		{
			mGoogleAchievementDisplayFlag = requiresAchievementDisplay;
			
			bool connected = GooglePlayService.IsConnected;
			// When already connected, a button press opens achievements straight away. When
			// disconnected, the result arrives later through OnConnectionResultReceived or
			// OnPlayerConnected.
			if (connected && mGoogleAchievementDisplayFlag) {
				ShowGoogleAchievementIfRequired ();
			} else if (!connected) {
				GooglePlayConnection.instance.connect ();
			}
		}
		
		void OnConnectionResultReceived (GooglePlayConnectionResult result)
		{
			if (result.IsSuccess) {
				ShowGoogleAchievementIfRequired ();
			} else {
				// A failed connection result is handled as a disconnect, which updates the button
				// and the stored sign-in flag.
				OnPlayerDisconnected ();
			}
		}
		
		void OnPlayerConnected ()
		{
			OnPlayerConnectionUpdated (true);
		}
		
		void OnPlayerDisconnected ()
		{
			OnPlayerConnectionUpdated (false);
		}
		
		void OnPlayerConnectionUpdated (bool connected)
		{
			mTopView_mc.UpdateSigninServiceBtn(connected);
			
			// Stores the state in the sign-in flag that InitGooglePlay checks on the next login
			// screen.
			GooglePlayService.UpdateSigninFlag (connected);
			
			if (connected && mGoogleAchievementDisplayFlag) {
				ShowGoogleAchievementIfRequired ();
			}		
		}
		
		void ShowGoogleAchievementIfRequired ()
		{
			if (!mGoogleAchievementDisplayFlag) {
				return;
			}
			if (!GooglePlayService.IsConnected) {
				// Reconnects with the display flag still true, so achievements open once the
				// connection succeeds.
				ConnectGooglePlay (true);
				return;
			}
			
			GooglePlayManager.instance.ShowAchievementsUI ();
			mGoogleAchievementDisplayFlag = false;
		}
		
		#endregion
		
		
		#region Web View

		void OpenContact ()
		{
			AlertsFactory.CreateConfirmMailApp (
				mContainer_mc.stage,
				delegate(IAlert alert, int index) {
					// The mail app opens only after the user confirms.
					if (alert.IsSelectPositive) {
						ApplicationUtils.OpenMailAppForContact (UserPrefs.UserId, "title");
					}
				}
			);
		}

		void OpenRequest ()
		{
			AlertsFactory.CreateConfirmMailApp (
				mContainer_mc.stage,
				delegate(IAlert alert, int index) {
					if (alert.IsSelectPositive) {
						ApplicationUtils.OpenMailAppForRequest (UserPrefs.UserId, "title");
					}
				}
			);
		}

		void OpenRuleWebView (Action<object> closeCallback = null)
		{
			ModalWebViewController controller = null;
			controller = new ModalWebViewController (mContainer_mc.stage, Content.WEBVIEW_RULE, null,
                delegate(object param) {
				controller.Destroy ();
				controller = null;
				// Passes the web view's close parameter to the optional caller callback after the
				// controller is destroyed.
				if (closeCallback != null) {
					closeCallback (param);
				}
			});
			controller.Appear (true, Content.UNKNOWN, null);
		}
		
		#endregion
	}
}
