/*
 * Shows the monthly class-demotion alert as a coroutine task: it unlocks the main scene, registers
 * a back-key handler and clears the login-bonus flag. It then yields each frame until the alert's
 * close button clears Waiting, and finally unregisters the handler in Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers
{
    class CheckClassDownTask : ITask
    {
        private bool Waiting = true;

        public CheckClassDownTask() 
        {

        }

        public IEnumerator Execute() 
        {
            MainScene.Instance.Unlock();
            HardKeyInputService.Instance.RegisterBackEvent(OnAndroidBackButton);
            LoginBonusController.IsActive = false;

            Alert.Create(CameraHelper.AlertLayer, "クラス降格", "先月の対戦数が足りなかったため、クラスが降格しました。", 
                        (alert, index) => {
						Waiting = false;
					}, "閉じる", "sfx_sys005");
			// Yields once per frame, so the task ends one frame after the close callback sets
			// Waiting to false.
			while (Waiting) {
                yield return null;
            }

            Destroy();
        }

        private void OnAndroidBackButton(object sender, HardKeyBackEventArgs args) 
        {
            Waiting = true;
        }

		public void Destroy()
        {
            HardKeyInputService.Instance.UnregisterBackEvent(OnAndroidBackButton);
        }
    }
}
