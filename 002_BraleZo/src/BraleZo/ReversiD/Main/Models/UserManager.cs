/*
 * Holds the signed-in player's session and user record for the whole app and keeps them in step
 * with server replies. Callers reach one lazily built instance through Instance. Change and merge
 * methods either write straight into the mutable user model, or send an API request and apply its
 * result in the success callback. After that they raise one of the public events so listeners can
 * refresh. The constructor subscribes to static AppAPI events, so expired sessions or tokens are
 * renewed and the failed request is resent, and live-server changes are forwarded. A stamina
 * timer, rebuilt after each full user fetch, adds recovered stamina until the maximum is reached.
 */
using UnityEngine;
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Notifications;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Prefs;

namespace BraleZo.ReversiD.Main.Models
{
  /// <summary>
  /// ユーザー情報を管理するシングルトンクラス。
  /// </summary>
  public sealed class UserManager : AppModel
  {

    //
    #region Static Members

    private static UserManager mInstance;

    #endregion


    //
    #region Members

    private MutableUserModel mUser;

    /// <summary>
    /// Null before the first successful RetrieveUserData, at full stamina, and after a VC item
    /// changes stamina; NextStaminaRecoveryTime reports 0 while it is null.
    /// </summary>
    private StaminaRecoveryTimer mStaminaRecoveryTimer;

    #endregion


    //
    #region Accesser

    /// <summary>
    /// シングルトンインスタンスを返す
    /// </summary>
    /// <value>
    /// シングルトンインスタンス
    /// </value>
    public static UserManager Instance
    {
      get
      {
        // Built on first access; since the constructor is private, this is the only place an
        // instance is created, and so the only time RegisterAPIEvents runs.
        if (mInstance == null) {
          mInstance = new UserManager();
        }
        return mInstance;
      }
    }

    /// <summary>
    /// ユーザー情報を返す
    /// </summary>
    /// <value>
    /// ユーザー情報
    /// </value>
    public ImmutableUserModel User
    {
      // Returned as ImmutableUserModel; the underlying field is swapped for a new object on each
      // successful RetrieveUserData.
      get { return mUser; }
    }

    /// <summary>
    /// セッション情報を返す
    /// </summary>
    /// <value>
    /// セッション情報
    /// </value>
    public ImmutableSessionModel Session
    {
      // Starts as an empty session from the constructor and is replaced whole by InitWithSession,
      // RetrieveNewSession or RetrieveLiveServer; it is not changed in place here.
      get;
      private set;
    }

    /// <summary>
    /// 有効なSessionであるか返す
    /// </summary>
    public bool HaveValidSession
    {
      get
      {
        // Requires both a session object and a non-null, non-empty session string; a session whose
        // string is empty still reports false.
        return Session != null && !String.IsNullOrEmpty(Session.Session);
      }
    }

    /// <summary>
    /// スタミナ回復時間を返す
    /// </summary>
    public double NextStaminaRecoveryTime
    {
      get
      {
        // Returns 0 whenever no timer exists, so callers can't tell "no timer yet" from "stamina
        // full" by this value alone.
        return mStaminaRecoveryTimer == null? 0D : mStaminaRecoveryTimer.NextRecoveryTime;
      }
    }

    #endregion


    //
    #region Events

    private EventHandler<ChangeFirstPlayStatusEventArgs> mChangeFirstPlayStatusEvent = delegate {};
    /// <summary>
    /// <inheritdoc cref="ChangeFirstPlayStatusEvent"/>
    /// </summary>
    public event EventHandler<ChangeFirstPlayStatusEventArgs> ChangeFirstPlayStatusEvent
    {
      // Each backing delegate starts as an empty delegate, so it can be raised without a null
      // check even when nobody has subscribed; add and remove only forward to that field.
      add { mChangeFirstPlayStatusEvent += value; } remove { mChangeFirstPlayStatusEvent -= value; }
    }

    private EventHandler<ChangeTutorialStatusEventArgs> mChangeTutorialStatusEvent = delegate {};
    /// <summary>
    /// <inheritdoc cref="ChangeTutorialStatusEvent"/>
    /// </summary>
    public event EventHandler<ChangeTutorialStatusEventArgs> ChangeTutorialStatusEvent
    {
      add { mChangeTutorialStatusEvent += value; } remove { mChangeTutorialStatusEvent -= value; }
    }

    /// <summary>
    /// Raised only by RetrieveNewSession, after the new session is stored, with a flag telling
    /// whether its live server differs from the previous one.
    /// </summary>
    private EventHandler<SessionUpdateEventArgs> mSessionUpdateEvent = delegate {};
    /// <summary>
    /// <inheritdoc cref="SessionUpdateEvent"/>
    /// </summary>
    public event EventHandler<SessionUpdateEventArgs> SessionUpdateEvent
    {
      add { mSessionUpdateEvent += value; } remove { mSessionUpdateEvent -= value; }
    }

    /// <summary>
    /// Raised both when maintenance is reported and after RetrieveLiveServer stores a new live
    /// server.
    /// </summary>
    private EventHandler<LiveStatusEventArgs> mLiveStatusEvent = delegate {};
    /// <summary>
    /// <inheritdoc cref="LiveStatusEvent"/>
    /// </summary>
    public event EventHandler<LiveStatusEventArgs> LiveStatusEvent
    {
      add { mLiveStatusEvent += value; } remove { mLiveStatusEvent -= value; }
    }

    /// <summary>
    /// The main refresh signal, raised by the change, merge and fetch methods after they write to
    /// the user model. Its args carry an APIError when a request fails, the needUpdateAll flag from
    /// RetrieveUserData, or purchase sync data from SyncPurchaseResult.
    /// </summary>
    private EventHandler<UserDataUpdateEventArgs> mUpdateUserDataEvent = delegate {};
    /// <summary>
    /// <inheritdoc cref="UpdateUserDataEvent"/>
    /// </summary>
    public event EventHandler<UserDataUpdateEventArgs> UpdateUserDataEvent
    {
      add { mUpdateUserDataEvent += value; } remove { mUpdateUserDataEvent -= value; }
    }

    #endregion


    //
    #region Initializers

    private UserManager()
    {
      Session = new ImmutableSessionModel();
      mUser = new MutableUserModel();
      // Attaches handlers to static AppAPI events; because construction happens only through
      // Instance, they are attached once.
      RegisterAPIEvents();
    }

    /// <summary>
    /// 初期化を行う
    /// </summary>
    /// <param name="session">Session.</param>
    public void InitWithSession(ImmutableSessionModel session)
    {
      Session = session;
      // Persists the user id and scopes the card cache to it, so this should run before anything
      // reads UserPrefs.UserId or the card cache for this user.
      UserPrefs.UserId = Session.UserId;

      APICardCache.InitWithUserId(Session.UserId);
    }

    #endregion


    //
    #region Methods

    public void ChangeTutorialStatus(string newTutorialStatus)
    {
      // A null status is ignored and raises no event.
      if (newTutorialStatus == null) {
        return;
      }

      this.mUser.ChangeTutorialStatus(newTutorialStatus);
      this.mChangeTutorialStatusEvent(this, new ChangeTutorialStatusEventArgs(this.mUser.TutorialStatus));
    }


    /// <summary>
    /// Sends the bit and new status ("1" by default) to the server; the local tutorial status
    /// changes only from the server's reply.
    /// </summary>
    public void ProgressTutorialStatus(TutorialStatusBit bit, string newStatus = "1", Action<ImmutableTutorialProgressModel> success = null, Action<APIError> failure = null)
    {
      var api = new TutorialProgressAPI(this.Session);
      api.RegisterCallback(
        (sender, progress) => {
          this.mUser.ChangeTutorialStatus(progress.TutorialStatus);
          if (success != null) {
            success(progress);
          }
          // The caller's success callback runs before listeners hear of the change, and the event
          // fires whether or not a callback was given.
          this.mChangeTutorialStatusEvent(this, new ChangeTutorialStatusEventArgs(this.mUser.TutorialStatus));
        },
        (sender, apiError) => {
          if (failure != null) {
            failure(apiError);
          }
          // Listeners also hear of failures: here the event args carry the error instead of a
          // status, and the local status is left as it was.
          this.mChangeTutorialStatusEvent(this, new ChangeTutorialStatusEventArgs(apiError));
        }
      );
      api.Send(bit, newStatus);
    }


    public void ProgressLiliaStatus(
      LiliaStatusBit bit,
      string newStatus,
      Action<ImmutableLiliaProgressModel> success = null,
      Action<APIError> failure = null)
    {
      var api = new LiliaProgressAPI(Session);
      api.RegisterCallback(
        (sender, progress) =>
        {
          // Goes through ChangeLiliaStatus, which ignores a null or empty status and raises the
          // update event itself. So a reply with a non-empty status raises UpdateUserDataEvent on
          // that call and again on the next line.
          ChangeLiliaStatus(progress.LiliaStatus);
          mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
          if (success != null){
            success(progress);
          }
        },
        (sender, apiError) =>
        {
          // Failures reach only the caller's callback; no event is raised and the local status is
          // unchanged.
          if (failure != null) {
            failure(apiError);
          }
        }
      );
      api.Send(bit, newStatus);
    }


    /// <summary>
    /// Writes the status locally without any request; used both directly and from
    /// ProgressLiliaStatus after a server reply.
    /// </summary>
    public void ChangeLiliaStatus(string newStatus)
    {
      if(string.IsNullOrEmpty(newStatus)) {
        return;
      }
      mUser.ChangeLiliaStatus( newStatus );
      mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
    }


    public void MergeLoginBonus(ImmutableLoginBonusModel bonus)
    {
      // The bonus is only checked for null; a non-null bonus raises a refresh without changing the
      // user model here.
      if (bonus == null) {
        return;
      }

      mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
    }


    public void MergeResultMessageList(ResultMessageListModel list)
    {
      if (list == null) {
        return;
      }

      // Each part of the result list is applied only when present, and one update event is raised
      // afterwards even if neither part was present.
      if (list.CupResult != null) {
        mUser.ChangeCupTitleId(list.CupResult.CupTitleId);
      }
      if(list.ClassMatchLastSeasonResult != null)
      {
        // Last season's class-match result carries the full stamina state (current, max, recovery
        // speed, first recovery time), which replaces the model's values in one call.
        mUser.ChangeStamina(
          list.ClassMatchLastSeasonResult.CurrStamina,
          list.ClassMatchLastSeasonResult.MaxStamina,
          list.ClassMatchLastSeasonResult.RecoverySpeed,
          list.ClassMatchLastSeasonResult.FirstRecoveryTime
        );
      }

      mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
    }

    public void MergeGeneralMessageList(GeneralMessageListModel list)
    {
      // A list that names no cup title leaves the user's title as it is.
      if (list == null || list.CupTitleId == CupTitleId.UNKNOWN) {
        return;
      }

      // Goes through ChangeCupTitleId, which raises the update event only when the title differs
      // from the current one.
      ChangeCupTitleId(list.CupTitleId);
    }

    public void ChangeClassMatchStatus(ImmutableClassMatchStatusModel newStatus)
    {
      if(newStatus == null) {
        return;
      }

      mUser.ChangeClassMatchStatus(newStatus);
      mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
    }

    public void ChangeCupTitleId(CupTitleId newId)
    {
      // An unchanged id returns early, so repeated merges of the same title raise no event.
      if (mUser.CupTitleId == newId) {
        return;
      }

      mUser.ChangeCupTitleId(newId);
      mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
    }

    public void ChangeCurrentFriend(int currentFriend)
    {
      // These setters apply the value with no null or equality check and raise the update event on
      // every call.
      mUser.ChangeCurrentFrined(currentFriend);
      mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
    }

    public void ChangeCurrentNormalCard(int currentCard)
    {
      mUser.ChangeCurrentNormalCard(currentCard);
      mUpdateUserDataEvent(this,new UserDataUpdateEventArgs());
    }

    public void ChangeCurrentReinforceCard(int currentCard)
    {
      mUser.ChangeCurrentReinforceCard(currentCard);
      mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
    }

    /// <summary>
    /// Each present reward entry has only its After value written, so the user's values are
    /// replaced rather than added to; null entries keep the current value.
    /// </summary>
    public void MergeDistRewards(ImmutableDistRewardsModel rewards, bool boardCastEvent = true)
    {
      if (rewards == null) {
        return;
      }

      if (rewards.Gold != null) {
        mUser.ChangeGold(rewards.Gold.After);
      }

      if (rewards.ReverseCoin != null) {
        mUser.ChangeReverseCoin(rewards.ReverseCoin.After);
      }

      if(rewards.CurrentNormalCard != null) {
        mUser.ChangeCurrentNormalCard(rewards.CurrentNormalCard.After);
      }

      if(rewards.CurrentReinforceCard != null) {
        mUser.ChangeCurrentReinforceCard(rewards.CurrentReinforceCard.After);
      }

      if(rewards.VC != null) {
        mUser.ChangeVC(rewards.VC.After);
      }

      if(rewards.BattleCoin != null) {
        mUser.ChangeBattleCoin(rewards.BattleCoin.After);
      }

      // SyncPurchaseResult passes false here so that it can raise a single event of its own that
      // carries the purchase data.
      if (boardCastEvent) {
        mUpdateUserDataEvent (this, new UserDataUpdateEventArgs ());
      }
    }

    public void ChangeUsername(String newName)
    {
      // The stored name is set only from the server's reply in the success callback; a failure
      // raises the update event with the error and leaves the name unchanged.
      ChangeNameAPI api = new ChangeNameAPI(Instance.Session);
      api.RegisterCallback(
        (AppAPI sender, string name) =>
        {
          mUser.ChangeUsername(name);
          mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
        },
        (AppAPI sender, APIError apiError) => {
          mUpdateUserDataEvent(this, new UserDataUpdateEventArgs(apiError));
        }
      );
      api.Send(newName);
    }

    public void ChangeUserComment(String newComment)
    {
      ChangeCommentAPI api = new ChangeCommentAPI(Instance.Session);
      // The comment is applied only after the server replies successfully; a failure raises the
      // update event with the error and leaves the stored comment as it was.
      api.RegisterCallback(
        (AppAPI sender, string name) =>
        {
          mUser.ChangeUserComment(newComment);
          mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
        },
        (AppAPI sender, APIError apiError) =>{
          mUpdateUserDataEvent(this, new UserDataUpdateEventArgs(apiError));
        }
      );
      api.Send(newComment);
    }

    public void ChangeVC(int vc)
    {
      mUser.ChangeVC(vc);
      mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
    }

    /// <summary>
    /// Applies a purchase sync in a fixed order: VC, an optional tutorial status with its own
    /// event, an optional box-slot size, then rewards without their event. It ends with one update
    /// event carrying syncData.
    /// </summary>
    public void SyncPurchaseResult(ImmutablePurchaseSyncModel syncData)
    {
      if (syncData == null) {
        return;
      }

      // VC is written unconditionally here, and MergeDistRewards below overwrites it again if the
      // rewards include a VC entry.
      mUser.ChangeVC(syncData.VC);

      if (syncData.TutorialStatus != null) {
        mUser.ChangeTutorialStatus(syncData.TutorialStatus);
        mChangeTutorialStatusEvent(this, new ChangeTutorialStatusEventArgs(mUser.TutorialStatus));
      }

      if (syncData.MaxBoxSlot != null) {
        mUser.ChangeMaxBoxSlot(syncData.MaxBoxSlot.After);
      }
      MergeDistRewards(syncData.DistRewards, false);

      var args = new UserDataUpdateEventArgs();
      args.PurchaseSyncData = syncData;
      mUpdateUserDataEvent(this, args);
    }

    /// <summary>
    /// Replaces gold with the given total rather than adding to it.
    /// </summary>
    public void UpdateEvolutionResult(long newGold)
    {
      mUser.ChangeGold(newGold);
      mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
    }

    public void UpdatePowerUpResult(ImmutablePowerUpResultModel result)
    {
      // Gold is replaced on every call, while the two card counts change only when the result
      // includes them.
      mUser.ChangeGold(result.Gold.After);

      if (result.CurrentNormalCard != null) {
        mUser.ChangeCurrentNormalCard(result.CurrentNormalCard.After);
      }

      if (result.CurrentReinforceCard != null) {
        mUser.ChangeCurrentReinforceCard(result.CurrentReinforceCard.After);
      }

      mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
    }

    public void UpdateGachaResult(ImmutableGachaResultModel result)
    {
      // Delegates to MergeDistRewards with its default of raising the update event.
      this.MergeDistRewards(result.DistRewards);
    }

    public void UseVCItem(VCItemId itemId, Action<ImmutableVCResultModel, APIError> callback)
    {
      VCItemAPI api = new VCItemAPI(Session, itemId);
      api.RegisterCallback(
        (AppAPI sender, ImmutableVCResultModel result) =>
        {
          if(result.MaxBoxSlot != null) {
            mUser.ChangeMaxBoxSlot(result.MaxBoxSlot.After);
          }
          if (result.Stamina != null) {
            // Any running recovery timer is dropped when the item changes stamina, and none is
            // created here; the next successful RetrieveUserData builds one again from fresh
            // values.
            DestroyStaminaRecoveryTimer();
            mUser.ChangeStamina(result.Stamina.After);
          }

          if (result.VC != null)
          {
            mUser.ChangeVC(result.VC.After);
          }

          // The caller's callback runs before the update event; on failure it gets a null result
          // with the error, and no event is raised.
          callback(result, null);
          mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
        },
        (AppAPI sender, APIError apiError) => {
          callback(null, apiError);
        }
      );
      api.Send();
    }

    public void ReadRemindSNSLink()
    {
      // Clears the SNS-link reminder flag in the user model only, without calling an API.
      mUser.ChangeRemindSNSLink(false);
      mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
    }
    public void ReadNews()
    {
      // The check request is sent only when the summary flags unread news. No callback is
      // registered, so the local flag is cleared and the event raised at once, whatever the server
      // replies.
      if(mUser.Summary.NewsUpdate)
      {
        NewsCheckAPI api = new NewsCheckAPI(Session);
        api.Send();

        mUser.ReadNews();
        mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
      }
    }
    public void ReadReversiChannel()
    {
      // Same pattern as ReadNews: the request goes out and local state is cleared only if the
      // channel flag is set.
      if(mUser.Summary.ReversiChannelUpdate)
      {
        ReversiCHCheckAPI api = new ReversiCHCheckAPI(Session);
        api.Send();

        mUser.ReadReversiChannel();
        mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
      }
    }
    public void ReadEventSchedule()
    {
      // Same pattern as ReadNews, driven by the event-schedule flag.
      if( mUser.Summary.NewsEventUpdate )
      {
        NewsEventCheckAPI api = new NewsEventCheckAPI(Session);
        api.Send();

        mUser.ReadNewsEvent();
        mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
      }
    }

    public void ChangeHelper(ImmutableCardModel card)
    {
      if(card == null) {
        return;
      }

      // SetHelperCard reports whether anything changed, and the event fires only then.
      if(mUser.SetHelperCard(card)) {
        mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
      }
    }

    public void RemoveHelperIfExists(string uqId)
    {
      if (uqId == null) {
        return;
      }

      // The event fires only when a helper with this unique id was actually removed.
      if (mUser.RemoveHelperCardIfExist(uqId)) {
        mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
      }
    }

    public void ChangeFavorites(System.Collections.Generic.List<ImmutableCardModel> cards)
    {
      if(cards == null) {
        return;
      }

      // As with the helper card, an event is raised only if the favorites list changed.
      if(mUser.SetFavorites(cards)) {
        mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
      }
    }

    public void UpdateCardIfRequired(ImmutableCardModel card)
    {
      if(card == null) {
        return;
      }

      // The model decides whether the card differs from the stored copy; only a real update raises
      // the event.
      var isRequired = mUser.UpdateCardIfRequired(card);

      if (isRequired) {
        mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
      }
    }

    public void RetrieveUserData(Action<APIError> retrieveCallback = null, bool ignoreAppEvent = false)
    {
      GetUserDataAPI api = new GetUserDataAPI(Session, ignoreAppEvent);
      api.RegisterCallback(
        (AppAPI sender, MutableUserModel user) =>
        {
          // True when no user is loaded or the fetched user has a different UserUqId. With the
          // same account this is false, and listeners can refresh only what changed.
          var needUpdateAll = mUser == null || (mUser != null && mUser.UserUqId != user.UserUqId);

          // For the same account, a reminder flag already set locally is carried over, since the
          // fetched model replaces the old one on the next line.
          if (needUpdateAll == false && mUser.RemindSNSLink) {
            user.ChangeRemindSNSLink(true);
          }

          mUser = user;

          // Rebuilt after the swap, so the timer uses this fetch's max stamina, first recovery
          // time and recovery speed.
          CreateStaminaRecoveryTimer();
          mUpdateUserDataEvent(this, new UserDataUpdateEventArgs(needUpdateAll));
          if (retrieveCallback != null) {
            retrieveCallback(null);
          }
        },
        (AppAPI sender, APIError apiError) => {
          mUpdateUserDataEvent(this, new UserDataUpdateEventArgs(apiError));
          if (retrieveCallback != null) {
            retrieveCallback(apiError);
          }
        }
      );
      api.Send();
    }

    /// <summary>
    /// Requests a fresh session from the current session's UUID and salt. On success it swaps
    /// Session, then resends retryAPI with the new session and runs callback.
    /// </summary>
    public void RetrieveNewSession(AppAPI retryAPI = null, Action callback = null)
    {
      Debug.LogWarning("Will retrieve new session.\n");
      SessionAPI api = new SessionAPI();
      api.RegisterCallback(
        (AppAPI sender, ImmutableSessionModel newSession) =>
        {
          Debug.LogWarning("Did Retrieve new session.\n");
          // Compares with the old session before it is replaced; for example, if the live server
          // is unchanged the flag is false.
          var isLiveChanged = Session.LiveServer != newSession.LiveServer;
          Session = newSession;

          // Raised before retryAPI is resent, so listeners see the new session first.
          mSessionUpdateEvent(this, new SessionUpdateEventArgs(Session, isLiveChanged));

          if (retryAPI != null) {
            retryAPI.SendWithNewSession(Session);
          }

          if(callback != null) {
            callback();
          }
        },
        (AppAPI sender, APIError apiError) => {
          Debug.LogError("Could't retrieve new session. Retry after 3 sec.");
          // On failure the whole request is repeated after the 5000F timeout with the same
          // retryAPI and callback, and this repeats until a session is obtained.
          BraleZo.ReversiD.Utils.Timer.SetTimeout(
            5000F, // 5秒後に再試行
            () => this.RetrieveNewSession(retryAPI, callback),
            "RetryNewSession"
          );
        }
      );
      api.Send(Session.UUID, Session.Salt, PushNotificationHelper.PushTokenIfEnabled, false);
    }

    public void RegisterLocalNotifications()
    {
      // Does nothing when push notifications are off in the device settings; otherwise every local
      // notification is cleared first, so each call registers from an empty set.
      if (DeviceSetting.EnabledPushNotification == false) {
        Debug.LogWarning("通知設定がOffの場合は何もしない");
        return;
      }

      LocalNotificationHelper.UnregisterAll();
      LocalNotificationHelper.RegisterIfRequiredAll();
    }

    public void UnregisterLocalNotifications()
    {
      LocalNotificationHelper.UnregisterAll();
    }

    #endregion


    //
    #region Drivers

    private void ChangeUserFirstPlayStatus(FirstPlayStatus status)
    {
      // A status equal to the current one is ignored, so the first-play event fires only on a real
      // change.
      if (status == mUser.FirstPlayStatus) {
        return;
      }

      mUser.ChangeFirstPlayStatus(status);
      mChangeFirstPlayStatusEvent(this, new ChangeFirstPlayStatusEventArgs(status));
    }

    /// <summary>
    /// APIの公開イベントに登録します。
    /// </summary>
    private void RegisterAPIEvents()
    {
      // These are static AppAPI events, so the handlers react to responses of any request sent
      // through AppAPI.
      AppAPI.FirstPlayStatusEvent += (object s, APIFirstPlayStatusEventArgs args) =>
      {
        this.ChangeUserFirstPlayStatus(args.FirstPlayStatus);
      };

      // Sessionが無効だったとき
      AppAPI.SessionExpiredEvent += (object s, APISessionExpiredEventArgs args) =>
      {
        // Passes the failed request along so it is resent once a new session arrives.
        this.RetrieveNewSession(args.API);
      };
      
      // さかしょトークンが無効だったとき
      AppAPI.SakashoTokenExpiredEvent += (object s, SakashoTokenExpiredEventArgs args) =>
      {
        if (Session.Session == null) { // 初回起動時にさかしょエラーが来た時、Sessionが空なので刺さって動かない
          BraleZo.ReversiD.Utils.Timer.SetTimeout(5000F, () => { // 5秒くらい待ってから
            args.API.Resend();
          }, args.API.ToString());
          return;
        }
        // With a session present, the token is refreshed and the request resent via
        // UpdateSakashowPlayerToken.
        UpdateSakashowPlayerToken(args.API);
      };

      // ライブ状態に変化があった時のハンドリング
      AppAPI.LiveStatusEvent += (object s, APILiveStatusEventArgs args) =>
      {
        // Entering maintenance only forwards the flag and the current live server; leaving it
        // first fetches the live server, which raises the same event when the reply arrives.
        if (args.IsLiveMaintenance) {
          mLiveStatusEvent(this, new LiveStatusEventArgs(AppAPI.IsLiveMaintenance, Session.LiveServer));
        }
        else {
          RetrieveLiveServer();
        }
      };
    }

    private void UpdateSakashowPlayerToken(AppAPI api)
    {
      // On success the failed request is resent with the current Session; on error the token
      // update is tried again after 5000F, repeating until it succeeds.
      UpdateSakashoTokenHelper.Update((APIError apiError) =>
      {
        if (apiError == null)
        {
          Debug.LogWarning("Retry API.\n");
          api.SendWithNewSession(Session);
        }
        else
        {
          BraleZo.ReversiD.Utils.Timer.SetTimeout(
            5000F, // 5秒後に再試行
            () => this.UpdateSakashowPlayerToken(api),
            "UpdateSakashowPlayerToken");
        }
      });
    }

    private void RetrieveLiveServer()
    {
      PvPBattleLiveAPI api = new PvPBattleLiveAPI(Session);
      // Failures are ignored: Session keeps its previous live server and no event is raised.
      api.RegisterCallback(
        (AppAPI sender, string liveServer) =>
        {
          // Builds a new session from the old one plus the returned live server instead of
          // changing the existing object.
          Session = new ImmutableSessionModel(Session, liveServer);
          mLiveStatusEvent(this, new LiveStatusEventArgs(AppAPI.IsLiveMaintenance, Session.LiveServer));
        },
        (AppAPI sender, APIError apiError) => {
        }
      );
      api.Send();
    }
    /// <summary>
    /// スタミナ回復タイマーを作成する
    /// </summary>
    private void CreateStaminaRecoveryTimer()
    {
      // Any earlier timer is destroyed first so at most one runs; at full stamina no new timer is
      // created.
      DestroyStaminaRecoveryTimer();

      if (mUser.IsMaxStamina) {
        return;
      }

      mStaminaRecoveryTimer = new StaminaRecoveryTimer(mUser.MaxStamina,
                                                       mUser.FirstRecoveryTime,
                                                       mUser.RecoverySpeed,
                                                       (int recoveryStamina) =>
                                                       {
                                                         // Example: current 8, max 10, recovered 3 gives 11,
                                                         // which is clamped to 10 and ends the timer;
                                                         // recovered 1 gives 9 and the timer keeps running.
                                                         var currentStamina = mUser.CurrentStamina + recoveryStamina;
                                                         var isMax = (currentStamina >= mUser.MaxStamina);
                                                         if (isMax)
                                                         {
                                                           currentStamina = mUser.MaxStamina;
                                                         }

                                                         if (isMax)
                                                         {
                                                           // Destroyed before stamina is written, so this tick
                                                           // is the last one and NextStaminaRecoveryTime
                                                           // reports 0 from now on.
                                                           DestroyStaminaRecoveryTimer();
                                                         }

                                                         mUser.ChangeStamina(currentStamina);
                                                         mUpdateUserDataEvent(this, new UserDataUpdateEventArgs());
                                                       }
                                                      );
    }
    /// <summary>
    /// スタミナ回復タイマーを破棄する
    /// </summary>
    private void DestroyStaminaRecoveryTimer()
    {
      if (mStaminaRecoveryTimer != null)
      {
        mStaminaRecoveryTimer.Destroy();
        // Nulling the field is how CreateStaminaRecoveryTimer and NextStaminaRecoveryTime tell
        // that no timer runs, and it keeps a second destroy call from reaching the old timer.
        mStaminaRecoveryTimer = null;
      }
    }
    #endregion

  }

}
