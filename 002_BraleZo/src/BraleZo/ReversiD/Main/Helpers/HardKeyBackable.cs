/*
 * Decides whether a hardware back key may act on the current screen, returning false whenever a
 * blocking state is active. The main-scene check logs an error and refuses when the scene, the
 * controller or its navigation bar is null. It also refuses while the scene is busy, the bar is
 * locked or the login bonus is active. The PvP-ready check refuses while an alert, a locked front
 * stage or a presented modal layer exists.
 */
using UnityEngine;

using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Alerts;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class HardKeyBackable
    {
        public static bool BackableMainSceneNavigation(AppNavigationController controller)
        {
            if (MainScene.Instance == null ||
               controller == null ||
               controller.NavigationBar == null)
            {
                Debug.LogError("Is not main scene.Invalid.");
                return false;
            }

            // タップ制御がある場合
            if (MainSceneHelper.Busy ||
                controller.NavigationBar.Locked ||
                LoginBonusController.IsActive)
            {
                return false;
            }

            return true;
        }

        public static bool BackablePvPReadyNavigation()
        {
            // アラートがある場合は戻せない
            if (Alert.IsActive)
            {
                return false;
            }

            if (MainSceneHelper.LockedFrontStage)
            {
                return false;
            }

            if (MainSceneHelper.PresentedModalLayer)
            {
                return false;
            }

            return true;
        }
    }
}
