/*
 * Checks for purchase data that was bought but not yet synced with the server and, if any exists,
 * keeps offering to sync it until it succeeds. Create builds the controller and calls Appear,
 * which runs the check. Pending data leads to a prompt alert and the sync request. The request
 * ends in either a success alert or an API error alert, and closing the error alert runs the check
 * again. The result is reported once through Complete: the synced model on success, or null when
 * nothing is pending. The wrapper from Create then destroys the controller.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.text;
using pumpkin.utils;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Alerts;

namespace BraleZo.ReversiD.Main.Controllers
{
    /// <summary>
    /// 購入中のトランザクションのリカバリ制御
    /// </summary>
    public class PurchaseSyncRetryController : AppViewController 
    {
	/// <summary>
	/// 結果を座して待つかどうか意図されたオプション値
	/// </summary>
	private bool mLockOnCompleted;
	/// <summary>
	/// 完了後コールバック
	/// </summary>
	private Action<ImmutablePurchaseSyncModel> mCompleteCallback;


	public PurchaseSyncRetryController(DisplayObjectContainer container, bool lockOnCompleted, Action<ImmutablePurchaseSyncModel> completeCallback) : base(container)
	{
		this.mLockOnCompleted = lockOnCompleted;
		this.mCompleteCallback = completeCallback;
	}

	public static PurchaseSyncRetryController Create(DisplayObjectContainer container, bool lockOnCompleted, Action<ImmutablePurchaseSyncModel> completeCallback)
	{
		// Declared null first so the wrapper lambda can capture the controller it later destroys;
		// C# forbids reading a local inside its own initializer.
		PurchaseSyncRetryController controller = null;
		controller = new PurchaseSyncRetryController(
			container,
			lockOnCompleted,
			(ImmutablePurchaseSyncModel result) =>
			{
				if(completeCallback != null)
				{
					completeCallback(result);
				}
				controller.Destroy();
			}
		);
		// The pending check is synchronous, so with nothing pending, Complete(null) and Destroy
		// both run inside this call and the returned controller is already destroyed.
		controller.Appear(true);
		return controller;
	}

	#region view life cycle
	public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
	{
		base.Appear(animated, destinationContent, navigationOptions);
		CheckUncompletePurchaseSync();
	}
	public override void Disappear(bool animated)
	{
		base.Disappear(animated);
	}
	public override void Destroy()
	{
		base.Destroy();
	}
	#endregion view life cycle


	#region シーケンス -------------------

	/// <summary>
	/// 未完了の購入データの同期が残っているか確認 
	/// </summary>
	private void CheckUncompletePurchaseSync()
	{
		// Locks while checking; the prompt alert unlocks again, or Complete sets the final lock
		// state.
		LockStage();

		// 未完了の購入データがあったらアラートを表示
		if(PurchaseHelper.CheckUncompletePurchaseSync())
		{
			ShowUncompletePurchaseSyncAlert();
		}
		else
		{
			// Null means nothing needed syncing; PurchaseRecoveryController treats this as not
			// recovered.
			Complete(null);
		}			
	}

	/// <summary>
	/// 未完了の購入データの同期
	/// </summary>
	private void SyncUncompletePurchase()
	{
		LockStage();

		// サーバーに購入データの同期
		PurchaseHelper.SyncUncompletePurchase(
		// 同期成功時
		(ImmutablePurchaseSyncModel sync) =>
		{
			// The success alert carries the synced model through to Complete.
			ShowCompleteAlert(sync);
		},
		// 同期失敗時
		(syncAPIError) =>
		{
			UnityEngine.Debug.LogError ("未完了の購入データの同期 - 失敗");
			// No Complete here: the error alert sends the flow back to the pending check.
			ShowSyncErrorAlert(syncAPIError);
		});
	}


	/// <summary>
	/// 完了処理
	/// </summary>
	private void Complete(ImmutablePurchaseSyncModel result)
	{
		// 結果を通知する前に一時的に lock するかどうかオプション値
		if(mLockOnCompleted)
		{
			// With mLockOnCompleted, the caller receives the result with the stage still locked
			// and must unlock it.
			LockStage();
		}
		else
		{
			UnlockStage();
		}

		// 通知 
		if(mCompleteCallback != null) 
		{
			mCompleteCallback(result);
			// Clearing the field makes any later Complete a no-op, so the result is delivered at
			// most once.
			mCompleteCallback = null;
		}
	}

	#endregion シーケンス -------------------

	#region Lockのユーティリティ

	private void LockStage()
	{
		ApplicationUtils.LockStage(mContainer_mc.stage, true, true, false);
	}

	private void UnlockStage()
	{
		ApplicationUtils.UnlockStage(mContainer_mc.stage);
	}

	private bool LockedStage
	{
			get { return ApplicationUtils.LockedStage(mContainer_mc.stage); }
	}
	#endregion Lockのユーティリティ

	/// <summary>
	/// 未完了の購入データ同期が残っている場合のアラートを表示
	/// </summary>
	private void ShowUncompletePurchaseSyncAlert()
	{
		UnlockStage();

		// Any button on the prompt starts the sync; the index is not checked.
		AlertsFactory.CreateUncompletePurchaseSync(mContainer_mc.stage, (IAlert alert, int index) =>
		{
			SyncUncompletePurchase();
		});
	}

	/// <summary>
	/// 同期エラーアラートを表示 
	/// </summary>
	/// <param name="apiError">API Error.</param>
	private void ShowSyncErrorAlert(APIError apiError)
	{
		UnlockStage();

		AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (IAlert alert, int index) =>
		{
			// Closing the error alert restarts from the check, so the loop repeats while unsynced
			// data remains and syncing keeps failing.
			CheckUncompletePurchaseSync();
		}, "閉じる");
	}

	/// <summary>
	/// リカバリ完了アラート
	/// </summary>
	private void ShowCompleteAlert(ImmutablePurchaseSyncModel data)
	{
		UnlockStage();

        // Shows the same success alert as PurchaseRecoveryController before handing the model to
        // Complete.
        AlertsFactory.CreateRecoveryPurchaseSuccess(mContainer_mc.stage, (IAlert alert, int index) =>
		{
			Complete(data);
		});
	}

	}
	}
