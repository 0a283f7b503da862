/*
 * Shows the gacha bingo board after a draw and waits for the user to close it. Appear starts one
 * serial routine: background, SWF and audio loading, board creation, an optional cell reward
 * alert, an optional newly gained cell, a reach or bingo animation and effect, an optional bingo
 * reward alert, and finally enabling the board's buttons. Each step returns at once when its case
 * does not apply, so the same chain serves a draw with no new cell, no reach or no bingo. The
 * close button destroys the controller and then invokes the close callback; the detail button
 * opens a web view.
 */
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class GachaBingoViewController : AppViewController
    {
        private ImmutableGachaBingoModel mBingo;
        
        private BackgroundView mBg_mc;
        private GachaBingoView mBingo_mc;

        private System.Action mCloseCallback;

        public GachaBingoViewController(DisplayObjectContainer container, ImmutableGachaBingoModel bingo, System.Action closeCallback = null) 
            : base(container)
        {
            mBingo = bingo;
            mCloseCallback = closeCallback;
        }

        public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            StartAppearTask();
        }

        public override void Destroy()
        {
            mView_mc.removeChild(mBg_mc);
            mBg_mc = null;

            mBingo_mc.Destroy();
            mView_mc.removeChild(mBingo_mc);
            mBingo_mc = null;
            
            AudioUtils.UnloadBank(AudioBankType.MAIN_GACHA);

            base.Destroy();
        }

        private void StartAppearTask()
        {
            // All the steps are built up front, but iterator bodies run only when enumerated, so
            // each step still starts only after the one before it ends. mBingo_mc exists by the
            // time the later steps use it.
            mAppearTask = Routine.Serial(
                Routine.Func(() =>
                {
                    AddBackground();
                }),
                LoadSwfBundles(LinkageSWF.GACHA_BINGO),
                AssetOperationManager.WaitForOperation(AudioUtils.LoadBank(AudioBankType.MAIN_GACHA)),
                AppearBoard(),
                ShowCellReward(),
                ShowGotLocation(),
                ShowReachOrBingo(),
                AppearReachOrBingoEffect(),
                ShowBingoReward(),
                EnableBingoBoard()
            );

            UnityUtils.StartCoroutine(mAppearTask);
        }

        private void AddBackground()
        {
            mBg_mc = new BackgroundView(0.6f, true);
            mView_mc.addChild(mBg_mc);
        }

        private IEnumerator AppearBoard()
        {
            mBingo_mc = new GachaBingoView(mBingo, OnBingoRewardItemClick);
            mView_mc.addChild(mBingo_mc);

            yield return UnityUtils.StartCoroutine(mBingo_mc.Appear());
        }

        private IEnumerator ShowCellReward()
        {
            // A GotLocation of -1 means no cell was gained, and both the cell reward and the
            // location step are skipped. For example, a GotLocation of 4 shows RewardLayout[4].
            if (mBingo.GotLocation == -1)
            {
                yield break;
            }

            var waiting = true;
            RewardAlert alert = new RewardAlert("マスボーナス", 48, mBingo.RewardLayout[mBingo.GotLocation],
                (sender, index) => { waiting = false; });

            alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");

            while (waiting) yield return null;
        }

        private IEnumerator ShowGotLocation()
        {
            if (mBingo.GotLocation == -1)
            {
                yield break;
            }

            yield return UnityUtils.StartCoroutine(mBingo_mc.ShowGotLocation());
        }

        private IEnumerator ShowReachOrBingo()
        {
            // NONE skips the step; REACH and BINGO each play their own board animation, and any
            // other type plays nothing.
            if (mBingo.BingoType == ImmutableGachaBingoModel.Type.NONE)
            {
                yield break;
            }

            if (mBingo.BingoType == ImmutableGachaBingoModel.Type.REACH)
            {
                yield return UnityUtils.StartCoroutine(mBingo_mc.ShowReach());
            }
            else if(mBingo.BingoType == ImmutableGachaBingoModel.Type.BINGO)
            {
                yield return UnityUtils.StartCoroutine(mBingo_mc.ShowBingo());
            }
        }

        private IEnumerator AppearReachOrBingoEffect()
        {
            if (mBingo.BingoType == ImmutableGachaBingoModel.Type.NONE)
            {
                yield break;
            }
            
            // A temporary effect for the type is added, played to the end, then destroyed and
            // removed.
            GachaBingoEffectView bingoEffect = new GachaBingoEffectView(mBingo.BingoType);
            mView_mc.addChild(bingoEffect);

            yield return UnityUtils.StartCoroutine(bingoEffect.Appear());
            
            bingoEffect.Destroy();
            mView_mc.removeChild(bingoEffect);
            bingoEffect = null;
        }

        private IEnumerator ShowBingoReward()
        {
            // This step checks IsBingo rather than BingoType.
            if (!mBingo.IsBingo)
            {
                yield break;
            }

            var waiting = true;
            System.Action<IAlert, int> onCloseCallback = (alert, index) => { waiting = false; };

            // A gacha ticket reward is shown as a text alert built from its DetailName; every
            // other reward type uses a RewardAlert. Both close through the same callback that ends
            // the wait.
            if (mBingo.BingoReward.Type == RewardType.GACHA_TICKET)
            {
                var description = mBingo.BingoReward.DetailName + " ガチャが引けるように\nなりました！";
                Alert.Create(CameraHelper.AlertLayer, "ビンゴボーナス", description, onCloseCallback, "閉じる",
                    "sfx_sys005");
            }
            else
            {
                RewardAlert alert = new RewardAlert("ビンゴボーナス", 48, mBingo.BingoReward,
                    onCloseCallback);

                alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
            }

            while (waiting) yield return null;
        }

        private IEnumerator EnableBingoBoard()
        {
            // Last step: the buttons are wired and enabled only after every animation and alert
            // has finished.
            mBingo_mc.ShowCurrentGotLayout();
            mBingo_mc.SetupDetailButton(OnDetailClick);
            mBingo_mc.SetupCloseButton(OnCloseClick);
            mBingo_mc.EnableButtons();

            yield break;
        }

        private void OnBingoRewardItemClick()
        {
            // A card reward opens its detail and a gacha ticket shows a text alert; other reward
            // types do nothing on click.
            if (mBingo.BingoReward.Type == RewardType.CARD)
            {
                var card = mBingo.BingoReward.Card.CopyAsMutableCardModel();

                PresentOthersCardDetail(card);
            }
            else if (mBingo.BingoReward.Type == RewardType.GACHA_TICKET)
            {
                var description = mBingo.BingoReward.DetailName + " ガチャが引けるチャンス！";
                Alert.Create(CameraHelper.AlertLayer, "ビンゴボーナス", description, null, "閉じる", "sfx_sys005");
            }
        }


        private void OnDetailClick(UIButton sender)
        {
            PresentModalWebViewController(CameraHelper.ModalLayer, global::Content.WEBVIEW, mBingo.DescURL);
        }

        private void OnCloseClick(UIButton sender)
        {
            // The board is destroyed before the callback runs. In the gacha flow, that callback is
            // what ends ShowBingoIfExists' wait.
            Destroy();
            
            if (mCloseCallback != null)
            {
                mCloseCallback();
            }
        }

    }
}
