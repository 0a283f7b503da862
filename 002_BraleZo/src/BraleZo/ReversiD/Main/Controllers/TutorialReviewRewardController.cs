/*
 * Runs a review-reward tutorial step: once the tutorial bundles load, it requests progress and
 * shows a thank-you alert about the reward if that progress carries a DistRewards.VC value,
 * otherwise it completes with no view. Create_1 and Create_2 build the controller for the REVIEW_1
 * or REVIEW_2 status bit. Both wrap the caller's callback so the controller also destroys itself,
 * and both call Appear before returning. Every path ends in Complete(), either at once or when the
 * alert is closed.
 */
using UnityEngine;
using System;

using pumpkin.display;
using pumpkin.events;

using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class TutorialReviewRewardController : AbstractTutorialController
    {

        #region constructor

        public TutorialReviewRewardController( DisplayObjectContainer container, TutorialStatusBit statusBit, Action completeCallback )
            : base( container, statusBit, completeCallback )
        {
            // Set the same way for every instance, whichever status bit the factory passes in.
            mTutorialStatusValue = "3";
        }

        #endregion

        
        #region CreateController

        //! @return Controllerのインスタンスを返す
        public static TutorialReviewRewardController Create_1( DisplayObjectContainer container, Action completeCallback )
        {
            // The variable is declared before construction so the completion lambda can capture it
            // and reach the instance; the lambda runs only after the assignment below.
            TutorialReviewRewardController controller = null;
            controller = new TutorialReviewRewardController( container, TutorialStatusBit.REVIEW_1, () =>
                                                                    {
                                                                        if (completeCallback != null)
                                                                        {
                                                                            completeCallback();
                                                                        }
                                                                        // The caller's callback runs before Destroy, so it
                                                                        // can still use the controller. Setting the captured
                                                                        // local to null does not clear the reference
                                                                        // returned to the caller.
                                                                        controller.Destroy();
                                                                        controller = null;
                                                                    } );
            // The controller starts showing itself immediately, so callers receive an instance
            // that is already loading.
            controller.Appear( true );

            return controller;
        }

        /// <summary>
        /// Same as Create_1 except for the REVIEW_2 status bit.
        /// </summary>
        public static TutorialReviewRewardController Create_2(DisplayObjectContainer container, Action completeCallback)
        {
            TutorialReviewRewardController controller = null;
            controller = new TutorialReviewRewardController(container, TutorialStatusBit.REVIEW_2, () =>
                                                                    {
                                                                        if (completeCallback != null)
                                                                        {
                                                                            completeCallback();
                                                                        }
                                                                        controller.Destroy();
                                                                        controller = null;
                                                                    });
            controller.Appear(true);

            return controller;
        }
        #endregion

        #region protected method

        //! 表示
        public override void Appear( bool animated, Content destinationContent = Content.UNKNOWN,
                                     INavigationOptions navigationOptions = null )
        {
            base.Appear( animated, destinationContent, navigationOptions );

            // Progress is requested only after the bundle load calls back, so the alert never
            // builds before its assets are loaded.
            LoadTutorialBundles( () =>
                                 {
                                     Progress(( progress ) =>
                                                         {
                                                             // A null progress or a missing VC reward skips the
                                                             // alert and finishes the step silently.
                                                             if (progress != null && progress.DistRewards.VC != null)
                                                             {
                                                                 // 通知
                                                                 AddView();
                                                             }
                                                             else
                                                             {
                                                                 Complete();
                                                             }
                                                         } );
                                 }, null );
        }

        //! 非表示
        public override void Disappear( bool animated )
        {
            base.Disappear( animated );
        }

        //! 破棄
        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// The alert has one close button with a sound effect. Any press completes the step; the
        /// button index is ignored.
        /// </summary>
        private void AddView()
        {
            Alerts.Alert.Create( mContainer_mc, "星のかけらゲット!",
                                 "レビューありがとうございます。星のかけらをプレゼントしました。",
                                 ( alert, index ) => { Complete(); }, "閉じる", "sfx_sys005");
        }

        #endregion
    }
}
