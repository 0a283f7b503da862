/*
 * Event argument types for app-level events: push notifications, PvP ready-screen visibility and
 * incomplete-deck edits, session and live-server changes, user data, first-play and tutorial
 * status updates, notification permission and web view visibility. Most types take all their data
 * in the constructor and expose it read-only. The AppEventArgs subclasses also have a constructor
 * that passes an APIError to the base and leaves their own payload at its default value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Events
{
	/// <summary>
	/// プッシュ通知 EventArgs
	/// </summary>
	public class PushNotificationEventArgs : EventArgs
	{
		/// <summary>
		/// Both values are stored as given; the constructor does not check the notification.
		/// </summary>
		public PushNotificationEventArgs(IDictionary notification, bool atLaunch)
		{
			Notification = notification;
			AtLaunch = atLaunch;
		}

		public IDictionary Notification { get; protected set; }

		public bool AtLaunch { get; protected set; }

		/// <summary>
		/// Joins the ToString text of each value in Notification with no separator, in the
		/// dictionary's enumeration order; keys are left out, and an empty dictionary gives an
		/// empty string.
		/// </summary>
		public string Description
		{
			get
			{
				var builder = new StringBuilder();
				foreach (var value in Notification.Values)
				{
					builder.Append (value.ToString ());
				}

				return builder.ToString();
			}
		}
	}
	
	/// <summary>
	/// PvP準備イベント EventArgs
	/// </summary>
	public class PvPReadyEventArgs : EventArgs
	{
		public PvPReadyEventArgs(bool isAppear)
		{
			IsAppear = isAppear;
		}
		
		// 表示されているかどうか
		public bool IsAppear { get; private set; }
		
		// 非表示かどうか
		public bool IsDisppear { get { return !IsAppear; } }
	}
	
	/// <summary>
	/// PvP準備イベント EventArgs
	/// </summary>
	public class PvPReadyEditIncmpleteDeckEvent : EventArgs
	{
		/// <summary>
		/// DeckNo is stored as given; no range check is made here.
		/// </summary>
		public PvPReadyEditIncmpleteDeckEvent(int deckNo)
		{
			DeckNo = deckNo;
		}
		
		public int DeckNo { get; private set; }
	}
	
	/// <summary>
	/// セッション更新イベント EventArgs
	/// </summary>
	public class SessionUpdateEventArgs : EventArgs
	{
		/// <summary>
		/// The session model and the live-server flag are stored independently of each other.
		/// </summary>
		public SessionUpdateEventArgs(ImmutableSessionModel newSession, bool isNewLiveServer)
		{
			Session = newSession;
			IsNewLiveServer = isNewLiveServer;
		}
		
		// 新しいセッションモデル
		public ImmutableSessionModel Session { get; private set; }
		
		// 新しいライブサーバかどうか
		public bool IsNewLiveServer { get; private set; }
	}
	
	/// <summary>
	/// ライブ情報イベント EventArgs
	/// </summary>
	public class LiveStatusEventArgs : EventArgs
	{
		public LiveStatusEventArgs(bool maintenance, string liveServer)
		{
			IsLiveMaintenance = maintenance;
			LiveServer = liveServer;
		}
		
		// ライブメンテナンス情報
		public bool IsLiveMaintenance { get; private set; }
		
		// ライブサーバ情報
		public string LiveServer { get; private set; }
		
		/// <summary>
		/// Only IsLiveMaintenance appears in the text; LiveServer is left out.
		/// </summary>
		public override string ToString()
		{
			return string.Format("[LiveStatusEventArgs: IsLiveMaintenance={0}]", IsLiveMaintenance);
		}
	}
	
	/// <summary>
	/// ユーザー情報更新イベント EventArgs
	/// </summary>
	public class UserDataUpdateEventArgs : AppEventArgs
	{
		/// <summary>
		/// Success form: no APIError goes to the base, and IsFirstRetrieved is false unless
		/// requested.
		/// </summary>
		public UserDataUpdateEventArgs(bool isFirstRetrieved = false) : base()
		{
			IsFirstRetrieved = isFirstRetrieved;
		}
		
		/// <summary>
		/// Error form: IsFirstRetrieved stays false, and PurchaseSyncData stays null until it is
		/// assigned through its public setter.
		/// </summary>
		public UserDataUpdateEventArgs(APIError error) : base(error)
		{
		}
		
		// 初回取得かどうか
		public bool IsFirstRetrieved { get; private set; }
		
		/// <summary>
		/// 購入データ
		/// </summary>
		public ImmutablePurchaseSyncModel PurchaseSyncData { get; set; }
	}
	
	/// <summary>
	/// 最初のプレイ状態更新イベント EventArgs
	/// </summary>
	public class ChangeFirstPlayStatusEventArgs : AppEventArgs
	{
		public ChangeFirstPlayStatusEventArgs(FirstPlayStatus status) : base()
		{
			FirstPlayStatus = status;
		}
		
		/// <summary>
		/// Error form: FirstPlayStatus keeps the enum's default value.
		/// </summary>
		public ChangeFirstPlayStatusEventArgs(APIError error) : base(error)
		{
		}
		
		public FirstPlayStatus FirstPlayStatus { get; private set; }
	}
	
	/// <summary>
	/// チュートリアルステータス更新イベント EventArgs
	/// </summary>
	public class ChangeTutorialStatusEventArgs : AppEventArgs
	{
		public ChangeTutorialStatusEventArgs(string status) : base()
		{
			TutorialStatus = status;
		}
		
		/// <summary>
		/// Error form: TutorialStatus stays null.
		/// </summary>
		public ChangeTutorialStatusEventArgs(APIError error) : base(error)
		{
		}
		
		public string TutorialStatus { get; private set; }
	}
	
	/// <summary>
	/// 通知許可イベント EventArgs
	/// </summary>
	public class EnabledNotificationEventArgs : EventArgs
	{
		/// <summary>
		/// The flag and the message are stored separately; nothing here ties a message to a false
		/// flag.
		/// </summary>
		public EnabledNotificationEventArgs(bool enabled, string errorMessage)
		{
			Enabled = enabled;
			ErrorMessage = errorMessage;
		}
		
		public bool Enabled { get; private set; }
		
		public string ErrorMessage { get; private set; }
	}
	
	/// <summary>
	/// ウェブビューイベント EventArgs
	/// </summary>
	public class WebViewEventArgs : EventArgs
	{
		public WebViewEventArgs(bool isAppear)
		{
			IsAppear = isAppear;
		}
		
		// 表示されているかどうか
		public bool IsAppear { get; private set; }
		
		// 非表示かどうか
		public bool IsDisppear { get { return !IsAppear; } }
	}
}
