/*
 * Plays the gacha machine animation, which lives in a separate Unity scene loaded additively on
 * top of the main one. Appear refuses PvP and starts LoadMachine. LoadMachine takes the MainScene
 * lock, loads the gacha audio bank, loads the scene and sets up its GachaMachineMain with the draw
 * result, starts its animation, turns the main camera off one frame later, and unlocks. When the
 * machine reports completion, Complete turns the main camera back on, hides the machine and calls
 * the owner's callback once. Destroy removes the machine, unloads the scene, the audio bank and
 * unused assets.
 */
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BraleZo.ReversiD.Main.Controllers.Gacha
{
    public class GachaMachineViewController : AppViewController
    {
        System.Action mCompleteCallback;

        private ImmutableGachaResultModel mResult;

        private UIButtonCallback mButtonCallback;

        private string mSceneName;
        GachaMachineMain mGachaMachineMain;
        
        public GachaMachineViewController(ImmutableGachaResultModel result, System.Action completeCallback, DisplayObjectContainer container)
            : base(container)
        {
            Content = global::Content.GACHA_MACHINE;
            
            mResult = result;
            mCompleteCallback = completeCallback;
            
            // One name, taken from the enum, is used both to load and to unload the scene.
            mSceneName = ApplicationScene.GachaMachine.ToString();
        }

        public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            
            PvPReadyHelper.RegisterConnectableFunc(IsConnectablePvPServer);

            UnityUtils.StartCoroutine(LoadMachine());
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            DisabledMachineView();
        }

        public override void Destroy()
        {
            PvPReadyHelper.UnregisterConnectableFunc(IsConnectablePvPServer);
            
            DestroyMachineView();

            SceneManager.UnloadScene(mSceneName);
            
            AudioUtils.UnloadBank(AudioBankType.MAIN_GACHA);
            Resources.UnloadUnusedAssets();

            base.Destroy();
        }

        IEnumerator LoadMachine()
        {
            MainScene.Instance.Lock();
            
            yield return AudioUtils.LoadBank(AudioBankType.MAIN_GACHA);
            
            yield return LoadAndSetupScene();

            // The machine's Appear is started but not awaited; the frame yielded below lets it
            // begin before the main camera is switched off.
            UnityUtils.StartCoroutine(mGachaMachineMain.Appear());

            yield return null;

            CameraHelper.ActivateMain(false);
            
            MainScene.Instance.Unlock();
        }

        IEnumerator LoadAndSetupScene()
        {
            var asyncOperation = SceneManager.LoadSceneAsync(mSceneName, LoadSceneMode.Additive);
            
            // Polls once per frame until the additive load completes.
            while(asyncOperation.isDone == false)
            {
                yield return null;
            }
            
            var scene = SceneManager.GetSceneByName(mSceneName);
            // The first root GameObject of the loaded scene must carry the GachaMachineMain
            // component.
            var rootGo = scene.GetRootGameObjects()[0];

            mGachaMachineMain = rootGo.GetComponent<GachaMachineMain>();
            // Setup gets the result and Complete as its finish callback, and loading waits until
            // setup has finished.
            yield return UnityUtils.StartCoroutine(mGachaMachineMain.Setup(mResult, Complete));
        }

        private void DestroyMachineView()
        {
            if (mGachaMachineMain != null)
            {
                mGachaMachineMain.Destroy();
            }
        }

        private void DisabledMachineView()
        {
            if (mGachaMachineMain != null)
            {
                // The object is deactivated and not destroyed, so DestroyMachineView can still
                // destroy it later.
                mGachaMachineMain.gameObject.SetActive(false);
            }
        }

        private void Complete()
        {
            CameraHelper.ActivateMain(true);
            
            DisabledMachineView();
            
            if (mCompleteCallback != null)
            {
                mCompleteCallback();
            }

            // Cleared after the first call, so further completions do not run the owner's callback
            // again.
            mCompleteCallback = null;
        }
        
        private bool IsConnectablePvPServer()
        {
            Debug.LogError($"ガチャ表示中はPvPに接続しない。\n");

            return false;
        }
    }
}
