/*
 * Lets the user spend virtual currency (VC) on one item. The steps run as a serial coroutine: load
 * the item list if none was passed, check the item is available, ask for confirmation, make sure
 * the VC balance covers the price (offering a purchase if not), call the use API, and show a
 * completion alert. The stage is locked while waiting on the server and unlocked before any alert
 * is shown. Every failure path ends in Fail, which stops the routine and reports false. Success
 * reports true when the completion alert closes. Both clear mCompleteCallback after calling it.
 */
using pumpkin.display;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using System;
using System.Collections;
using UnityEngine;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Controllers
{
  public class UseVCItemController : AppViewController
  {
    /// <summary>
    /// Either supplied by the caller or fetched by RetrieveVCItemList. Retry reuses it.
    /// </summary>
    private ImmutableVCItemListModel mVCItemList;
    private VCItemId mItemId;
    private System.Action<bool> mCompleteCallback;
    private System.Action mProgressCallback;
    
    private BraleZo.ReversiD.Utils.Routine mInitRoutine;
    /// <summary>
    /// Set from the confirm alert's result and left untouched by StartUseItem, so ConfirmUseItem
    /// skips the prompt once the user has accepted.
    /// </summary>
    private bool mIsConfirmed;
    
    public UseVCItemController(DisplayObjectContainer container): base(container)
    {
      // The constructor makes the controller appear on its own, so callers do not call Appear.
      Appear(false);
    }
    
    public StaminaRecoveryReason StaminaRecoveryReason {
      get;
      set;
    }
    
    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);
    }
    
    public override void Disappear(bool animated)
    {
      base.Disappear(animated);
    }
    
    public override void Destroy()
    {
      // Cleared before the routine is stopped, so destroying the controller reports nothing to the
      // caller.
      mCompleteCallback = null;
      UnityUtils.StopCoroutine(mInitRoutine);
      base.Destroy();
    }
    
    public void StartUseItem(ImmutableVCItemListModel vcImteList, VCItemId itemId, Action<bool> completeCallback, Action progressCallback = null)
    {
      mVCItemList = vcImteList;
      mItemId = itemId;
      mCompleteCallback = completeCallback;
      mProgressCallback = progressCallback;
      // Locks the stage before the first step; each step then yields until it is done.
      LockStage();
      mInitRoutine = Routine.Serial(new IEnumerator[] {
        RetrieveVCItemList(),
        CheckAvailableItem(),
        ConfirmUseItem(),
        CheckStarPiece(),
        UseItem(),
        Routine.Func(delegate {
          Success();
        })
      });
      UnityUtils.StartCoroutine(mInitRoutine);
    }
    
    private void Retry()
    {
      UnityUtils.StopCoroutine(mInitRoutine);
      // A restart reuses the cached list and mIsConfirmed, so the user is not asked to confirm
      // again. The progress callback is passed on.
      StartUseItem(mVCItemList, mItemId, mCompleteCallback, mProgressCallback);
    }
    
    private IEnumerator RetrieveVCItemList()
    {
      // A list passed in skips the API call.
      var isDone = mVCItemList != null;
      if (!isDone) {
        var helper = new VCItemListAPICache();
        helper.Retrieve(delegate(ImmutableVCItemListModel items) {
          mVCItemList = items;
          isDone = true;
        }, delegate(APIError apiError) {
          UnlockStage();
          AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, delegate {
            Fail();
          }, "閉じる");
        });
      }
      while (!isDone) {
        yield return null;
      }
    }
    
    private IEnumerator CheckAvailableItem()
    {
      // Expects GetItemById to find mItemId in the list.
      var avaliable = mVCItemList.GetItemById(mItemId).Available;
      if (!avaliable) {
        UnlockStage();
        AlertsFactory.CreateUnavailableItem(mContainer_mc.stage, delegate {
          Fail();
        });
        // Stops the routine at once; the unlock and the false report come later, from Fail when
        // the alert closes.
        mInitRoutine.Stop();
      }
      yield return true;
    }
    
    private IEnumerator ConfirmUseItem()
    {
      // Unlocks the stage so the user can tap the alert, and locks it again once confirmed. If the
      // user declines, Fail stops the routine while this loop is still waiting.
      UnlockStage();
      if (!mIsConfirmed) {
        ShowConfirmAlert(delegate(bool isContinue) {
          if (!isContinue) {
            Fail();
          }
          mIsConfirmed = isContinue;
        });
      }
      while (!mIsConfirmed) {
        yield return null;
      }
      LockStage();
    }
    
    /// <summary>
    /// The alert is chosen by item id. An unknown id only logs an error and never calls back, so
    /// ConfirmUseItem keeps waiting.
    /// </summary>
    private void ShowConfirmAlert(System.Action<bool> callback)
    {
      var stage = mContainer_mc.stage;
      var item = mVCItemList.GetItemById(mItemId);
      var price = item.Price;
      switch (mItemId) {
        case VCItemId.RECOVERY:
          AlertsFactory.CreateRecoveryStaminaConfirm(stage, price, StaminaRecoveryReason, delegate(IAlert alert, int index) {
            SelectConfirmAlert(alert, callback);
          });
          break;
        case VCItemId.ADDCARDBOXSLOT:
          AlertsFactory.CreateAddCardBoxConfirm(stage, price, 5, UserManager.Instance.User.CurrentNormalCard, UserManager.Instance.User.CurrentReinforceCard, UserManager.Instance.User.MaxBoxSlot, delegate(IAlert alert, int index) {
            SelectConfirmAlert(alert, callback);
          });
          break;
        case VCItemId.CONTINUEGAME:
          AlertsFactory.CreateContinueGameConfirm(stage, price, UserManager.Instance.User.VC, delegate(IAlert alert, int index) {
            SelectConfirmAlert(alert, callback);
          });
          break;
        default:
          Debug.LogError(mItemId + " is wrong.\n");
          break;
      }
    }
    
    private IEnumerator CheckStarPiece()
    {
      var item = mVCItemList.GetItemById(mItemId);
      var haveEnough = item.Price <= UserManager.Instance.User.VC;
      if (!haveEnough) {
        UnlockStage();
        // Example: price 100 and VC 30 give a shortfall of 70.
        var shortCount = item.Price - UserManager.Instance.User.VC;
        AlertsFactory.CreateShortStarPiece(mContainer_mc.stage, shortCount, delegate(IAlert alert, int index) {
          if (alert.IsSelectPositive) {
            PurchaseVC(delegate(bool purchased) {
              if (purchased) {
                // haveEnough is captured by the wait loop below, so setting it true here lets the
                // step finish.
                haveEnough = item.Price <= UserManager.Instance.User.VC;
                if (!haveEnough) {
                  Debug.LogWarning("Purchased. But still short vc.\n");
                  // Still short after a purchase, so the whole sequence starts again from the
                  // beginning.
                  Retry();
                }
              }
              else {
                Fail();
              }
            });
          }
          else {
            Fail();
          }
        });
      }
      while (!haveEnough) {
        yield return false;
      }
      LockStage();
    }
    
    private void PurchaseVC(System.Action<bool> closeCallback)
    {
      // Declared null first so the close lambda can reference the controller and destroy it after
      // reporting.
      PurchaseNavigationController controller = null;
      controller = new PurchaseNavigationController(mContainer_mc.stage, true, false, null, delegate(bool purchased, Content toContent) {
        closeCallback(purchased);
        controller.Destroy();
      });
      controller.Appear(true);
    }
    
    private IEnumerator UseItem()
    {
      LockStage();
      var isDone = false;
      // Only a non-null result ends the wait; an error shows an alert whose close calls Fail.
      UserManager.Instance.UseVCItem(mItemId, delegate(ImmutableVCResultModel result, APIError apiError) {
        if (result != null) {
          isDone = true;
        }
        else {
          UnlockStage();
          AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, delegate {
            Fail();
          }, "閉じる");
        }
      });
      while (!isDone) {
        yield return false;
      }
    }
    
    private void Success()
    {
      // Runs the progress callback before the completion alert is shown; the true report waits
      // until that alert closes.
      if (mProgressCallback != null) {
        mProgressCallback();
      }
      UnlockStage();
      UnityUtils.StopCoroutine(mInitRoutine);
      ShowCompleteAlert(delegate {
        if (mCompleteCallback == null) {
          return;
        }
        mCompleteCallback(true);
        mCompleteCallback = null;
      });
    }
    
    private void ShowCompleteAlert(System.Action closeCallback)
    {
      var stage = mContainer_mc.stage;
      switch (mItemId) {
        case VCItemId.RECOVERY:
          AlertsFactory.CreateRecoveryStamina(stage, delegate(IAlert alert, int index) {
            closeCallback();
          });
          break;
        case VCItemId.ADDCARDBOXSLOT:
          AlertsFactory.CreateAddCardBox(stage, UserManager.Instance.User.MaxBoxSlot, delegate(IAlert alert, int index) {
            closeCallback();
          });
          break;
        case VCItemId.CONTINUEGAME:
          AlertsFactory.CreateContinueGame(stage, delegate(IAlert alert, int index) {
            closeCallback();
          });
          break;
        default:
          Debug.LogError(mItemId + " is wrong.\n");
          // An unknown id still calls closeCallback, so the flow can finish.
          closeCallback();
          break;
      }
    }
    
    /// <summary>
    /// Repeated calls only unlock and stop the routine again, because the callback is cleared after
    /// its first use.
    /// </summary>
    private void Fail()
    {
      UnlockStage();
      UnityUtils.StopCoroutine(mInitRoutine);
      if (mCompleteCallback == null) {
        return;
      }
      mCompleteCallback(false);
      mCompleteCallback = null;
    }
    
    private void LockStage()
    {
      ApplicationUtils.LockStage(mContainer_mc.stage, true, true, false);
    }
    
    private void UnlockStage()
    {
      ApplicationUtils.UnlockStage(mContainer_mc.stage);
    }
    
    private void SelectConfirmAlert(IAlert alert, System.Action<bool> callback)
    {
      // Choosing the law link opens a web view and reopens the confirm alert when it closes, so
      // the callback is delayed until the user makes a real choice.
      if (alert.IsSelectLaw) {
        PresentModalWebViewController(mContainer_mc.stage, Content.WEBVIEW_LAW, null, delegate(object param) {
          ShowConfirmAlert(callback);
        });
      }
      else {
        callback(alert.IsSelectPositive);
      }
    }
  }
}
