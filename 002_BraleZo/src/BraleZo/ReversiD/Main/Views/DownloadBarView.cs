/*
 * Shows a download progress bar fitted to the stage width at the bottom of the screen. The
 * Progress setter only stores a target value; a per-frame Update grows the bar's scaleX toward
 * that target. Once scaleX is within 0.001 of 1, ShowComplete hides the bar, fades in and blinks
 * the complete clip, then calls onCompleteEnd half a second later. ShowAt must be called to attach
 * the view and start both frame listeners, which live on the nowDownloading clip.
 */
using System;
using System.Collections;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.tweener;
using pumpkin.utils;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class DownloadBarView : AppDisplayObjectContainer, IDestroyable, IProgressView
    {
        /// <summary>
        /// Parent set by ShowAt; Destroy detaches the view from it.
        /// </summary>
        protected DisplayObjectContainer mTarget_mc;

        // *************************************************
        #region Private Fields
        
        MovieClip mProgressBar_mc;
        MovieClip mNowDownloadingMc_mc;
        MovieClip mCompleteMc_mc;
        /// <summary>
        /// Set once completion has started, so Update never starts ShowComplete a second time.
        /// </summary>
        bool fend;


        /// <summary>
        /// Target progress stored by the setter; Update eases the visible bar toward it.
        /// </summary>
        private float _progress;
        #endregion

        // *************************************************
        #region Object Methods
        
        public DownloadBarView(Action<IProgressView> onCompleteEnd = null)
            : base(null)
        {
            AddChildren();
            Layout();
            // Sets only the target; the bar's starting width comes from the asset's own scaleX.
            Progress = 0.001f;
            if(onCompleteEnd != null){
                this.onCompleteEnd = onCompleteEnd;
            }
            fend = false;
        }
        #endregion

        /// <summary>
        /// 終了時イベント
        /// </summary>
        /// <value>The on complete end.</value>
        public Action<IProgressView> onCompleteEnd{get;set;}

        public override void Destroy()
        {
            if (mTarget_mc != null)
            {
                mTarget_mc.removeChild(this);
                mTarget_mc = null;
            }
            // Removing this clip's frame listeners stops both the pulsing text and the progress
            // Update.
            mNowDownloadingMc_mc.removeAllEventListeners(CEvent.ENTER_FRAME);
            base.Destroy();
        }

        /// <summary>
        /// 指定のオブジェクトにShowする
        /// </summary>
        /// <param label="target_mc"></param>
        public void ShowAt(DisplayObjectContainer target_mc)
        {
            mTarget_mc = target_mc;
            mTarget_mc.addChild(this);
            
            float to = 0;
            float radiun = 0;
            // Pulses the text with alpha = |sin(t)|, where t grows by 0.1 per frame, so alpha
            // cycles from 0 to 1 and back about every 31 frames.
            mNowDownloadingMc_mc.addEventListener (CEvent.ENTER_FRAME,(CEvent e)=>{
                radiun += 0.1f;
                to = Mathf.Abs( Mathf.Sin(radiun) );
                mNowDownloadingMc_mc.alpha = to;
            } );

            // Update shares the clip's frame event with the pulse, so clearing that clip's
            // listeners in ShowComplete also stops progress tracking.
            mNowDownloadingMc_mc.addEventListener(CEvent.ENTER_FRAME, Update);

        }

        public float Progress
        {
            get
            {
                // Returns the displayed scale, not the stored target, so reading this right after
                // setting it can return an older value.
                return mProgressBar_mc.scaleX;
            }
            set
            {
                _progress = value;
            }
        }

        // *************************************************
        #region AppDisplayObjectContainer Override Methods

        protected override void Layout()
        {
            base.Layout();
            LayoutUtils.FitToStageWidth(mAsset_mc);
            // Positions the view so the asset's bottom edge meets the stage bottom.
            this.y = LayoutUtils.STAGE_H - mAsset_mc.height;
        }
        #endregion

        // *************************************************
        #region Private Methods

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_DOWNLOAD_HINT,"DownLoadBarView"));

            mProgressBar_mc = AsMovieClip(mAsset_mc, "progressBarMc");
            mNowDownloadingMc_mc = AsMovieClip (mAsset_mc, "nowDownloadingMc");

            mCompleteMc_mc = AsMovieClip (mAsset_mc, "completeMc");
        }

        private void ShowComplete()
        {
            fend = true;
            mNowDownloadingMc_mc.removeAllEventListeners(CEvent.ENTER_FRAME);
            mNowDownloadingMc_mc.visible = false;
            mProgressBar_mc.visible = false;
            Tweener.addTween (mCompleteMc_mc,new GenericCollection{{"alpha",1},{"transition","easeOutSine"},{"time",0.4f}})
            .OnStartWithTarget((DisplayObject target)=>{
                target.visible = true;
                target.alpha = 0;
            })
            .OnCompleteWithTarget((DisplayObject target)=>{
                int cnt = 0;
                // Converts 12 and 2 frames at 60 fps into the actual frame rate: 60 gives 12 and
                // 2, while 30 gives 6 and 1. At 60 fps the clip toggles on frames 0, 2, 4, 6, 8
                // and 10, ending visible, and the end is scheduled on frame 12.
                int maxCount = Mathf.RoundToInt(12f / (60f / (float)Application.targetFrameRate));
                int threshold = Mathf.RoundToInt(2f / (60f / (float)Application.targetFrameRate));
                target.addEventListener(CEvent.ENTER_FRAME,(CEvent e)=>{
                    if(cnt < maxCount && cnt % threshold == 0){
                        target.visible = !target.visible;
                    }

                    if(cnt == maxCount){

                        if(onCompleteEnd != null){
                            UnityUtils.StartCoroutine(DelayEnd(onCompleteEnd));
                        }

                        target.removeAllEventListeners(CEvent.ENTER_FRAME);
                    }

                    cnt++;
                });
            });
        }

        private IEnumerator DelayEnd(Action<IProgressView> callback){
            yield return new WaitForSeconds (0.5f);
            // The callback receives this view as its IProgressView.
            callback.Invoke(this);
        }

        private void Update(CEvent e) {
            // While the bar is not yet near 1, it grows by 10% of the remaining gap and never
            // shrinks; for example, 0.2 with a target of 1 becomes 0.28. Completion is only
            // reached when the target brings scaleX within 0.001 of 1.
            if (Math.Abs(Progress - 1.0f) > 0.001f) {
                if(Progress < _progress){
                    mProgressBar_mc.scaleX += (_progress - Progress) * 0.1f; 
                }
            } else if (!fend) {
                ShowComplete();
            }
        }
        #endregion
    }
}
