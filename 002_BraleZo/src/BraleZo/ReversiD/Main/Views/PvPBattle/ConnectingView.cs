/*
 * Shows the PvP matching screen: a blinking message, a yellow countdown whose end calls the
 * timeout callback, and a footer cancel button that calls the cancel callback. Callers start the
 * countdown with StartCountDown and may show a hint pallet with StartHint. StartHint waits half a
 * second, loads tips from an asset bundle, then slides the pallet in. The two-argument constructor
 * builds and lays out the view itself, while the three-argument one only records the linkage name
 * and leaves AddChildren and Layout to the subclass. Destroy stops the coroutines and destroys the
 * button, countdown and hint pallet.
 */
using System;
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
    public class ConnectingView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Linkage name of the asset clip; AddChildren reads it, so it must hold its final value
        /// before AddChildren runs.
        /// </summary>
        protected string mViewLinkageName = "ConnectingView";

        Routine mSuccessAnimationTask;
        Action mTimeoutCallback;
        Action mCancelCallback;

        UIShiftDownButton mCancelButton;
        BlinkView mMessage_mc;
        CountDownView mCountDown_mc;
        MovieClip mFooter_mc;
        MovieClip mSuccessText_mc;
        HintPalletView mHintPallet_mc;
        Routine2 mHintReadyTask;
        /// <summary>
        /// Set in Layout from the available width and applied to the message and countdown.
        /// </summary>
        float mResizedScale;

        public ConnectingView (Action timeoutCallback, Action cancelCallback)
        {
            mTimeoutCallback = timeoutCallback;
            mCancelCallback = cancelCallback;

            AddChildren ();
            Layout ();
        }

        /// <summary>
        /// InviteViewが使用する
        /// </summary>
        public ConnectingView (Action timeoutCallback, Action cancelCallback, string linkageName)
        {
            mTimeoutCallback = timeoutCallback;
            mCancelCallback = cancelCallback;
            mViewLinkageName = linkageName;
        }

        public int Count {
            get {
                // Reads through to the countdown clip, so it depends on mCountDown_mc, which
                // RemoveCountDown sets to null.
                return mCountDown_mc.Count;
            }
        }

        public override void Destroy ()
        {
            mCancelButton.Destroy ();
            RemoveCountDown ();

            // Stopping the hint task first keeps LoadTips from touching the pallet after it is
            // destroyed.
            UnityUtils.StopCoroutine (mHintReadyTask);
            mHintReadyTask = null;
            if (mHintPallet_mc != null) {
                mHintPallet_mc.Destroy ();
            }

            UnityUtils.StopCoroutine (mSuccessAnimationTask);
            base.Destroy ();
        }

        /// <summary>
        /// カウントダウン起動
        /// </summary>
        public void StartCountDown (int total)
        {
            mCountDown_mc.StartCountDown (total);
        }

        /// <summary>
        /// ヒント表示開始
        /// </summary>
        public void StartHint (HintType type, float bottom = 604)
        {
            // Only one pallet is created per view; later calls return without restarting the hint.
            if (mHintPallet_mc != null) {
                return;
            }

            // 作成
            mHintPallet_mc = new HintPalletView (type, bottom);
            // Kept invisible until LoadTips fades it in.
            mHintPallet_mc.alpha = 0f;
            mHintReadyTask = Routine2.Serial(Routine2.Wait(0.5f), LoadTips());
            UnityUtils.StartCoroutine(mHintReadyTask);
        }

        IEnumerator LoadTips()
        {
            var op = AssetBundleUtils.LoadTips ();
            yield return op;

            // The pallet starts 50 units below its resting y and moves back up with easeOutExpo
            // while fading in over 0.1 seconds; ShowAt then receives the loaded TextAsset and the
            // asset clip.
            if (mHintPallet_mc != null) {
                var y = mHintPallet_mc.y;
                mHintPallet_mc.y += 50;
                FadeIn(mHintPallet_mc, 0.1f);
                MoveTo(mHintPallet_mc, mHintPallet_mc.x, y, 0.1f, 0, false, "easeOutExpo");
                mHintPallet_mc.ShowAt (op.GetAsset<UnityEngine.TextAsset> (), mAsset_mc);
            }
        }

        protected override void Layout ()
        {
            base.Layout ();
            UnityEngine.Rect r = LayoutUtils.RECT_EXCLUDE_PVP_NAV_BAR;
            // Scale is relative to a 1024-wide design; e.g. a 768-wide rect gives 0.75.
            mResizedScale = r.width / 1024f;

            Scale (mMessage_mc, mResizedScale);
            Scale (mCountDown_mc, mResizedScale);
            // Message and countdown are centered horizontally, at 26% and 41% of the stage height.
            mMessage_mc.x = mCountDown_mc.x = LayoutUtils.STAGE_W * 0.5f;
            mMessage_mc.y = LayoutUtils.STAGE_H * 0.26f;
            mCountDown_mc.y = LayoutUtils.STAGE_H * 0.41f;

            LayoutUtils.FitToStageWidth (mFooter_mc);
            // After width fitting, the footer is bottom-aligned by its scaled height.
            mFooter_mc.y = LayoutUtils.STAGE_H - mFooter_mc.height;
        }

        protected virtual void AddChildren ()
        {
            AddAsset (LinkageSWF.CreateMovieClip (LinkageSWF.PVP_READY, mViewLinkageName));
            AddMessage ();
            AddCountDown ();
            AddFooter ();
        }

        /// <summary>
        /// 待ち合わせ中テキスト
        /// </summary>
        void AddMessage()
        {
            var clip = AsMovieClip (mAsset_mc, "message_mc");
            mMessage_mc = new BlinkView (clip);
            mMessage_mc.BlinkAlpha(6f, 0f, 1f);
            mAsset_mc.addChild(mMessage_mc);
        }

        void RemoveMessage()
        {
            if (mMessage_mc != null) {
                mMessage_mc.Destroy ();
                mAsset_mc.removeChild (mMessage_mc);
                mMessage_mc = null;
            }
        }

        void AddCountDown ()
        {
            // The first handler forwards to mTimeoutCallback; the second ignores its rest
            // argument.
            mCountDown_mc = new CountDownView (CountDownType.YELLOW, () => {
                mTimeoutCallback();
            }, (rest) => {
            });
            mAsset_mc.addChild (mCountDown_mc);
        }

        void RemoveCountDown ()
        {
            if (mCountDown_mc != null) {
                // The countdown is destroyed before being detached, and the field is set to null
                // so a second call does nothing.
                mCountDown_mc.Destroy ();
                mAsset_mc.removeChild (mCountDown_mc);
                mCountDown_mc = null;
            }
        }

        void AddFooter ()
        {
            mFooter_mc = AsMovieClip (mAsset_mc, "footer_mc");

            var btn_mc = AsMovieClip (mFooter_mc, "cancel_btn");
            mCancelButton = new UIShiftDownButton (btn_mc, (sender) => {
                // Unlike the timeout callback, a null cancel callback is tolerated.
                if (mCancelCallback != null) {
                    mCancelCallback ();
                }
            });
        }

        /// <summary>
        /// キャンセル押下禁止
        /// </summary>
        void DisableCancelButton ()
        {
            if (mCancelButton != null) {
                mCancelButton.Enabled = false;
            }
        }

        void StartSuccessAnimation (string linkageName, Action completeCallback)
        {
            mSuccessText_mc = LinkageSWF.CreateMovieClip (LinkageSWF.PVP_READY, linkageName);
            mAsset_mc.addChild (mSuccessText_mc);
            Scale (mSuccessText_mc, mResizedScale);
            mSuccessText_mc.x = LayoutUtils.STAGE_W * 0.5f;
            mSuccessText_mc.y = LayoutUtils.STAGE_H * 0.35f;

            // 対決成立演出
            mSuccessAnimationTask = Routine.Serial(ShowSuccessText(), Routine.Func(() => {
                completeCallback();
            }));
            UnityUtils.StartCoroutine (mSuccessAnimationTask);
        }

        IEnumerator ShowSuccessText ()
        {
            var appear = false;
            mSuccessText_mc.alpha = 0f;
            var toY = mSuccessText_mc.y;
            var time = 0.2f;
            var delay = 0.2f;
            mSuccessText_mc.y += 15;
            MoveTo(mSuccessText_mc, mSuccessText_mc.x, toY, time, delay, false, "easeInOutExpo");
            FadeIn (mSuccessText_mc, 0.2f, delay, false, "linear").OnComplete(delegate() {
                appear = true;
            });
            while (!appear) {
                yield return null;
            }

            yield return new UnityEngine.WaitForSeconds(1.5f);
        }
    }
}
