/*
 * Two static checks decide whether the Android back key may act, one for main-scene navigation and
 * one for the PvP ready screen. Each returns true only when none of the blocking flags it reads is
 * set.
 */
using UniLinq;
using UnityEngine;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Alerts;


namespace BraleZo.ReversiD.Main.Helpers
{
	// Android端末の「戻る」ボタンで戻れるかどうかを判定するためのヘルパークラス
	public static class AndroidBackable
	{
		public static bool BackableMainSceneNavigation( AppNavigationController controller ) {
			// メインシーンが存在しない場合は誤った実装か、実装漏れであるため、Debug.LogErrorで注意喚起を提示
			if( MainScene.Instance == null || controller == null || controller.NavigationBar == null ) {
			    Debug.LogError( "Is not main scene.Invalid." );
				return false;
			}
			if( MainSceneHelper.Busy || controller.NavigationBar.Locked || LoginBonusController.IsActive ) {
				// 処理中など何らかロック中との判定。
				return false;
			}
			return true;
		}
		
		public static bool BackablePvPReadyNavigation() {			
			// アラートが表示中
			bool isActiveAlert = Alert.IsActive;	
			
			// 前面のステージがロック時
			bool lockFlag = MainSceneHelper.LockedFrontStage;
			
			// モーダルが表示されている
			bool modalDisable = MainSceneHelper.PresentedModalLayer;
			
			// All three flags must be false, so any single one blocks going back.
			return (false == isActiveAlert) && (false == lockFlag) && (false == modalDisable);
		}
	}
}
