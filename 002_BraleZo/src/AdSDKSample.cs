/*
 * Demonstrates an ad SDK on a test screen. Awake sends a launch event and registers labelled
 * actions; each action drives one SDK feature and reports its outcome through showMessage. Ad
 * views are created on first use and kept in fields, with their handlers attached once, so later
 * taps and the pause/resume handler reuse them. Ad data fetched by GetAdData passes through
 * LoadImage coroutines into dataTextures, and OnGUI draws those textures as clickable icons that
 * send click events. Sends that fail are queued with EnqueueUnsentEvent and retried by
 * TryToResendQueuedEvents, both on demand and whenever the app resumes.
 */
using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Ui;
using Ixdalor.Ad;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Relies on the TestUi members AddLabel, AddAction, AddNextScene and showMessage, and calls the
/// base OnGUI before drawing its own icons.
/// </summary>
public class AdSDKSample : TestUi {
	// ダイアログAのView
	private AdIconListView iconListViewA;
	// ダイアログBのView
	private AdPopupDialog popupDialogB;
	// ダイアログBのView
	private AdTextDialog textDialogB;
	// ダイアログCのView
	private AdOfferwall offerwallC;
	// ダイアログCのView
	private AdWall wallC;

	// 任意に取得したユーザーID
	private string appSpecificUserId = "u1234567";

	//ゲット情報画像テクスチャリスト
	Dictionary<AdData, Texture2D> dataTextures = new Dictionary<AdData, Texture2D>();

	/// <summary>
	/// The launch event goes out before any action is registered; each AddAction pairs a name with
	/// the method it runs.
	/// </summary>
	void Awake()
	{
		//起動時にLaunchEventを発火しておきましょう
		SendLaunchEvent ();

		// ダイアログ表示メソッドを登録
		AddLabel ("Show IconList / Popup");
		AddAction("ShowIconList", ShowAdIconListViewA);
		AddAction("HideIconList", HideIconListViewA);
        AddAction("ShowPopup", ShowAdPopupDialogB);
        AddAction("ShowTextDialog", ShowAdTextDialogB);

		AddLabel ("Show Wall");
		AddAction ("ShowOfferwall", ShowAdOfferwallC);
		AddAction ("NumberOfferwall", GetNumberOfOfferwall);
		AddAction ("ShowWall", ShowAdWallC);
		
		AddLabel ("Get AdData");
		AddAction ("GetAdData", GetAdData);
		AddAction("PrivacyPolicy", PrivacyPolicy);

		AddLabel ("Send AdEvent");
		AddAction ("CustomEvent", SendCustomEvent);
		AddAction ("AnalyticsEvent", SendAnalyticsEvent);
		AddAction ("BillingProduct", RegisterBillingProduct);
		AddAction ("BillingEvent", SendBillingEvent);
		AddAction ("ResendEvent", TryToResendQueuedEvents);
		
		AddLabel("BillingEventIntegrate Sample");
		AddNextScene("AdSDKBilling");
	}

	/// <summary>
	/// After the base GUI, draws one square button per loaded ad and sends a click event when a
	/// button is pressed.
	/// </summary>
	protected override void OnGUI()
	{
		base.OnGUI();

		// Nothing is drawn until at least one LoadImage coroutine has stored a texture.
		if (dataTextures.Count == 0) return;

		foreach(KeyValuePair<AdData, Texture2D> pair in dataTextures) {
			
			AdData data = pair.Key;
			Texture2D texture = pair.Value;
			
			// Icons run rightward from mid-screen by Index, each a square of IconSize.width; an
			// 800-pixel screen, a 57-pixel icon and Index 2 give x = 400 + 114 = 514.
			Rect rect = new Rect(Screen.width * 0.5f + data.IconSize.width * data.Index, 0f, data.IconSize.width, data.IconSize.width);
			if (GUI.Button(rect, texture)) {
				
				// Each press builds a new ClickEvent and reporter; the returned url is opened in
				// the external browser only in the success callback.
				ClickEvent clickEvent = new ClickEvent (data);
				AdEventReporter reporter = new AdEventReporter();
				reporter.SendClickEvent(clickEvent, delegate(string url) {
					showMessage("Clicked: title={0}, FrameId={1}", data.Title, data.FrameId);
					reporter.LaunchExternalBrowser(url);
				}, delegate(AdError error) {
					showMessage("SendClickEvent Error:" + error);
				});
				
			}
		}
	}

	/// <summary>
	/// Every call loads an ad again, but the view and its three handlers are created only on the
	/// first call, so repeated taps do not stack handlers.
	/// </summary>
	void ShowAdIconListViewA()
	{
		if (iconListViewA == null) {
			iconListViewA = new AdIconListView (FrameId.A);
			
			// Delegate登録
			iconListViewA.OnReceiveAd += (_adui) => {
				iconListViewA.Show (AdIconListView.BannerPosition.Top);
			};
			
			iconListViewA.OnFailedToReceiveAd += (_adui, _error) => {
				string message = "ShowAdIconListViewA Error: " + _error;
				showMessage (message);
			};
			
			iconListViewA.OnLeaveApplication += (_adui) => {
				string message = "ShowAdIconListViewA OnLeaveApplication";
				showMessage (message);
			};
		}
		iconListViewA.LoadAd ();
	}

	void HideIconListViewA() {
		if (iconListViewA != null) {
			iconListViewA.Hide();
		}
	}

	/// <summary>
	/// Popupダイアログを表示します.
	/// </summary>
	void ShowAdPopupDialogB()
	{
		// Follows the same pattern as the icon list: handlers attach once, LoadAd runs on every
		// call, and Show waits for OnReceiveAd.
		if (popupDialogB == null) {
            popupDialogB = new AdPopupDialog(FrameId.B);

            // Delegate登録
            popupDialogB.OnReceiveAd += (_adui) =>
            {
                popupDialogB.Show();
            };

            popupDialogB.OnFailedToReceiveAd += (_adui, _error) =>
            {
                string message = "ShowAdPopupDialogB Error: " + _error;
                showMessage(message);
            };

            popupDialogB.OnLeaveApplication += (_adui) =>
            {
                string message = "ShowAdPopupDialogB OnLeaveApplication";
                showMessage(message);
            };

            popupDialogB.OnDismissScreen += (_adui) =>
            {
                string message = "ShowAdPopupDialogB OnDismissScreen";
                showMessage(message);
            };
        }
        popupDialogB.LoadAd();
    }

    /// <summary>
    /// テキストダイアログを表示します.
    /// </summary>
    void ShowAdTextDialogB()
    {
        if (textDialogB == null)
        {
            // Uses frame B like the popup but keeps its own instance and its own handlers.
            textDialogB = new AdTextDialog(FrameId.B);

            // Delegate登録
            textDialogB.OnReceiveAd += (_adui) =>
            {
                textDialogB.Show();
            };

            textDialogB.OnFailedToReceiveAd += (_adui, _error) =>
            {
                string message = "ShowAdTextDialogB Error: " + _error;
                showMessage(message);
            };

            textDialogB.OnLeaveApplication += (_adui) =>
            {
                string message = "ShowAdPTexDialogB OnLeaveApplication";
                showMessage(message);
            };

            textDialogB.OnDismissScreen += (_adui) =>
            {
                string message = "ShowAdTexDialogB OnDismissScreen";
                showMessage(message);
            };
        }
        textDialogB.LoadAd();
    }

	/// <summary>
	/// 独自ウォールを表示します.
	/// </summary>
	void ShowAdOfferwallC()
	{
		// The offerwall is shown directly, with no LoadAd step, and TrackingId is reassigned
		// before every Show.
		if (offerwallC == null) {
			offerwallC = new AdOfferwall (FrameId.C);
			offerwallC.OnLeaveApplication += (_adui) => {
				string message = "ShowAdOfferwallC OnLeaveApplication";
				showMessage (message);
			};
			offerwallC.OnDismissScreen += (_adui) => {
				string message = "ShowAdOfferwallC OnDismissScreen";
				showMessage (message);
			};
		}
		offerwallC.TrackingId = appSpecificUserId;
		offerwallC.Show ();
	}
	
	/// <summary>
	/// 独自ウォールCの広告表示可能数を取得します.
	/// </summary>
	void GetNumberOfOfferwall()
	{
		// If this runs before ShowAdOfferwallC, the instance made here has no leave or dismiss
		// handlers, and ShowAdOfferwallC will not add them because the field is no longer null.
		if (offerwallC == null) {
			offerwallC = new AdOfferwall (FrameId.C);
		}
		// The count arrives through the first delegate and a failure through the second.
		offerwallC.GetNumberOfAds (
			delegate(int count) {
				showMessage ("GetNumberOfAds count = {0}", count);
			}, delegate(AdError error) {
				showMessage ("GetNumberOfAds Error:" + error);
			});
	}

	/// <summary>
	/// Wallを表示します.
	/// </summary>
	void ShowAdWallC()
	{
		// Like the offerwall, the wall is shown directly without loading an ad first.
		if (wallC == null) {
			wallC = new AdWall (FrameId.C);
			wallC.OnLeaveApplication += (_adui) => {
				string message = "ShowAdWallC OnLeaveApplication";
				showMessage (message);
			};
            wallC.OnDismissScreen += (_adui) => {
                string message = "ShowAdWallC OnDismissScreen";
                showMessage (message);
            };
		}
		wallC.Show ();
	}

	void GetAdData() {
		// Textures are destroyed before the dictionary is cleared, because Clear alone would drop
		// the references without freeing the textures.
		if (dataTextures.Count > 0) {
			foreach(KeyValuePair<AdData, Texture2D> pair in dataTextures) {
				if (pair.Value != null) DestroyImmediate(pair.Value);
			}
			
			dataTextures.Clear ();
		}
		
		AdDataLoader loader = new AdDataLoader ();
		loader.StartIndex = 1;
		loader.AddFrame (FrameId.A);
		loader.AddFrame (FrameId.B);
		// One coroutine starts per returned ad, so icons can finish in any order and each appears
		// as soon as it is stored.
		loader.OnReceiveAds += delegate(AdDataLoader _loader, List<AdData> dataList) {
			foreach(AdData data in dataList) {
				StartCoroutine(LoadImage(data));
			}
		};
		loader.OnFailedToReceiveAds += delegate(AdDataLoader _loader, AdError _error) {
			showMessage("AdDataLoader Error:" + _error);
		};
		loader.LoadAd ();
	}
	
	/// <summary>
	/// Downloads the ad's icon and stores it in dataTextures. On a download error nothing is
	/// stored, so that ad gets no button.
	/// </summary>
	IEnumerator LoadImage(AdData data) {
		using (WWW www = new WWW(data.IconUrl))
        {
            yield return www;
            MLog.d(data.ToString());
			if (! string.IsNullOrEmpty(www.error)) {
				showMessage("LoadImage error : " + www.error);
				
			} else {
				AdData.Size size = data.IconSize;
				
				// The texture starts as a square of IconSize.width, and LoadImageIntoTexture then
				// fills it with the downloaded image.
				Texture2D image = new Texture2D(size.width, data.IconSize.width);
				www.LoadImageIntoTexture(image);
				
				dataTextures.Add(data, image);
			}
		}
	}
	
	void PrivacyPolicy() {
		// A new dialog and its handlers are built on every call; nothing is kept between calls.
		AdPrivacyPolicyDialog dialog = new AdPrivacyPolicyDialog ();
		dialog.OnDismissScreen += delegate(AdPrivacyPolicyDialog thisDialog) {
			showMessage ("AdPrivacyPolicyDialog dismiss");
		};
		dialog.OnLeaveApplication += delegate(AdPrivacyPolicyDialog thisDialog) {
			showMessage ("AdPrivacyPolicyDialog LeaveApplication");
		};
		dialog.Show ();
	}

	/// <summary>
	/// レポーター用LaunchEventハンドラーSendLaunchEvent.
	/// </summary>
	void SendLaunchEvent ()
	{
		LaunchEvent launchEvent = new LaunchEvent ();
		launchEvent.UserId = appSpecificUserId;
		launchEvent.PutPayload ("player_grade", "1");
		launchEvent.PutPayload ("player_level", "10");
		
		AdEventReporter reporter = new AdEventReporter ();
		// When the callback reports that browser ad tracking is needed, the given URL is opened in
		// the external browser. Errors are only shown, not queued.
		reporter.SendLaunchEvent (launchEvent, 
		                          delegate(bool isBrowserAdTrackingNeeded, string browserAdTrackingURL) {
			showMessage ("isBrowser:{0}, TrackingURL:{1}", isBrowserAdTrackingNeeded, browserAdTrackingURL);
			if (isBrowserAdTrackingNeeded) {
				reporter.LaunchExternalBrowser (browserAdTrackingURL);
			}
		}, delegate(AdError error) {
			showMessage ("sendAdLaunchEvent Error:" + error);
		});
	}
	
	/// <summary>
	/// Called only from OnApplicationPause on resume. A failed send is queued for the next
	/// TryToResendQueuedEvents.
	/// </summary>
	private void SendResumeEvent ()
	{
		ResumeEvent resumeEvent = new ResumeEvent ();
		resumeEvent.UserId = appSpecificUserId;
		resumeEvent.PutPayload ("player_grade", "1");
		resumeEvent.PutPayload ("player_level", "10");
		
		AdEventReporter reporter = new AdEventReporter ();
		reporter.SendAnalyticsEvent (resumeEvent, delegate() {
			showMessage ("sendResumeEvent Success");
		}, delegate(AdError error) {
			showMessage ("sendResumeEvent Error:" + error);
			AdEventReporter.EnqueueUnsentEvent(resumeEvent);
		});
	}
	
	private void SendCustomEvent ()
	{
		const string eventId = "TUTORIAL_COMPLETE";
		CustomEvent customEvent = new CustomEvent (eventId);
		
		AdEventReporter reporter = new AdEventReporter ();
		// The event is sent only when the reporter says this ID has not been sent yet; otherwise
		// only a message is shown.
		bool isEventSent = reporter.IsCustomEventSent(customEvent);
		
		if (! isEventSent) {
			reporter.SendCustomEvent (customEvent, 
			                          delegate() {
				showMessage ("SendCustomEvent " + eventId + " Success");
			}, delegate(AdError error) {
				showMessage ("SendCustomEvent " + eventId + " Error:" + error);
				AdEventReporter.EnqueueUnsentEvent (customEvent);
			});
		} else {
			showMessage ("SendCustomEvent " + eventId + " has been already sent.");
		}
	}
	
	private void SendAnalyticsEvent ()
	{
		const string eventId = "ANALYTICS_SAMPLE";
		AnalyticsEvent someEvent = new AnalyticsEvent (eventId);
		someEvent.UserId = appSpecificUserId;
		someEvent.PutPayload ("player_grade", "1");
		someEvent.PutPayload ("player_level", "10");
		
		AdEventReporter reporter = new AdEventReporter ();
		reporter.SendAnalyticsEvent (someEvent, delegate() {
			showMessage ("SendAnalyticsEvent " + eventId + " Success");
		}, delegate(AdError error) {
			showMessage ("SendAnalyticsEvent " + eventId + " Error:" + error);
			AdEventReporter.EnqueueUnsentEvent(someEvent);
		});
	}
	
	private void RegisterBillingProduct ()
	{
		BillingProduct billingProduct = null;
		
		// Android builds an IAB product priced at 108 JPY; every other platform builds an IAP
		// product at 0.99 USD.
		if (Application.platform == RuntimePlatform.Android) {
			billingProduct = new IABBillingProduct (
				productId:"productId",
                price: 108M,	
				priceLocale:"JPY",
				formattedPrice:"￥108");
		} else {
			billingProduct = new IAPBillingProduct (
                productId: "productId",
				price: 0.99M,
				priceLocale:"USD",
				formattedPrice:"$0.99");
		}
		
		AdEventReporter reporter = new AdEventReporter ();
		reporter.RegisterBillingProduct (billingProduct, delegate() {
			showMessage ("RegisterBillingProduct Success:\n" + billingProduct);
		}, delegate(AdError error) {
			showMessage ("RegisterBillingProduct Error:\n" + error);
		});
	}
	
	private void SendBillingEvent ()
	{
		BillingEvent billingEvent = null;
		
		// Android builds an order-based IAB event, and other platforms build an IAP event with
		// quantity 1. Both branches then get the same user ID and payload.
		if (Application.platform == RuntimePlatform.Android) {
			billingEvent = new IABBillingEvent (
				orderId:"TransactionId", 
				productId: "productId");
		} else {
			billingEvent = new IAPBillingEvent (
				transactionId:"TransactionId",
				productId:"productId",
				quantity:1
				);
		}
		
		billingEvent.UserId = appSpecificUserId;
		billingEvent.PutPayload ("player_grade", "1");
		billingEvent.PutPayload ("player_level", "10");
		
		AdEventReporter reporter = new AdEventReporter ();
		reporter.SendBillingEvent (billingEvent, delegate() {
			showMessage ("SendBillingEvent Success:\n" + billingEvent);
		}, delegate(AdError error) {
			showMessage ("SendBillingEvent Error:\n" + error);
			AdEventReporter.EnqueueUnsentEvent(billingEvent);
		});
	}
	
	void TryToResendQueuedEvents ()
	{
        showMessage("Start TryToResendQueue...");

        // Each result is reported as it is read, then the totals are shown; three results with one
        // failure give successCount=2, errorCount=1.
        AdEventReporter.TryToResendQueuedEvents (delegate (List<AdEventReporter.ResentEventResult> resentEventResults) {
		
	   		if (resentEventResults.Count == 0) {
		  		showMessage ("resentEventResults is empty.");
		  		return;
			}
		
			int sucessCount = 0;
			int errorCount = 0;
			
			foreach(AdEventReporter.ResentEventResult result in resentEventResults) {
				
				if (result.isSuccess) {
					showMessage ("Resend Success. AdEvent:{0}", result.adEvent);
					sucessCount ++;
				
				} else {
					showMessage ("Resend Error.   AdEvent:{0}, AdError:{1}", result.adEvent, result.adError);
					errorCount ++;
				}
			}
			
			showMessage ("ResentEventResult successCount={0}, errorCount={1} ", sucessCount, errorCount);
		});
   }

   /// <summary>
   /// Pausing pauses each view that already exists. Resuming sends a resume event, retries queued
   /// events, and then resumes and refreshes each existing view. The null checks skip views that
   /// were never created.
   /// </summary>
   void OnApplicationPause(bool pauseStatus) {
		
		if (pauseStatus) {
		
		   if (iconListViewA != null) iconListViewA.OnPause ();
		   if (popupDialogB != null) popupDialogB.OnPause ();
		   if (offerwallC != null) offerwallC.OnPause ();
		   if (wallC != null) wallC.OnPause();
	
		} else {
		   SendResumeEvent ();
		   TryToResendQueuedEvents();
           if (iconListViewA != null) {
                iconListViewA.OnResume();
                iconListViewA.RefreshAd();
		    }
            if (popupDialogB != null) {
                popupDialogB.OnResume();
                popupDialogB.RefreshAd();
            }
            if (offerwallC != null) {
                offerwallC.OnResume();
                offerwallC.RefreshAd();
            }
            if (wallC != null) {
                wallC.OnResume();
                wallC.RefreshAd();
            }
       	}
   }
}
