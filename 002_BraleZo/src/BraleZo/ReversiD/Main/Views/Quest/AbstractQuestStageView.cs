/*
 * Base screen for choosing a stage in a quest area. It combines a title view and a plate view,
 * which subclasses supply through CreateTitle and CreatePlate. The title fades in when it is
 * added. Picking a stage on the plate goes straight to the select callback. Closing locks the
 * view, fades the title out, slides the plate shut, and only then calls the close callback.
 * Destroy releases both children before the base class.
 */
using System;
using pumpkin.display;
using pumpkin.tweener;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Quest {
    public abstract class AbstractQuestStageView : AppDisplayObjectContainer {
        protected ImmutableBattleAreaModel mArea;
        protected Action<ImmutableBattleStageModel> mSelectStageCallback;
        protected Action mCloseCallback;

        #region UI Objects

        protected AbstractQuestStageViewTitle mTitle_mc;
        protected AbstractQuestStageViewPlate mPlate_mc;
        #endregion

        #region Abstracts

        /// <summary>
        /// These factories run from the base constructor through AddChildren, before a subclass
        /// constructor body executes. The subclass versions must therefore only use their
        /// arguments, not the subclass's own instance fields.
        /// </summary>
        protected abstract AbstractQuestStageViewTitle CreateTitle (ImmutableBattleAreaModel area);
        protected abstract AbstractQuestStageViewPlate CreatePlate (ImmutableBattleAreaModel area, Action<ImmutableBattleStageModel> selectStageCallback, Action closeCallback);

        #endregion

        public AbstractQuestStageView(ImmutableBattleAreaModel area, Action<ImmutableBattleStageModel> selectStageCallback, Action closeCallback) {
            mArea = area;
            mSelectStageCallback = selectStageCallback;
            mCloseCallback = closeCallback;
            AddChildren ();
            Layout ();
        }

        #region Overrides

        public override void Destroy () {
            RemoveTitle ();
            RemovePlateView ();
            base.Destroy ();
        }

        /// <summary>
        /// Calls the plate directly, so it may only be used after construction and before Destroy.
        /// </summary>
        public void Reload() {
            mPlate_mc.Reload ();
        }

        public void Open() {
            if (mPlate_mc != null) { mPlate_mc.Open (); }
        }

        protected override void Layout () {
            base.Layout ();

            // NOP
        }

        #endregion

        #region Add Remove

        private void AddChildren() {
            // The container is set up with no SWF asset of its own. The title and plate are added
            // as its children.
            AddAsset (null);
            AddTitle ();
            AddPlateView ();
        }

        private void AddTitle() {
            mTitle_mc = CreateTitle (mArea);
            mTitle_mc.alpha = 0;
            mAsset_mc.addChild (mTitle_mc);
            FadeIn (mTitle_mc, 0.1f, 0, false, "linear");
        }

        private void RemoveTitle() {
            if (mTitle_mc != null) {
                mTitle_mc.Destroy ();
                mAsset_mc.removeChild (mTitle_mc);
                mTitle_mc = null;
            }
        }

        private void AddPlateView() {
            mPlate_mc = CreatePlate (mArea, (selectedStage) => {
                mSelectStageCallback(selectedStage);
            }, () => {
                // Lock comes first so that no further input reaches the view while the close
                // animation runs. The close callback is held back until the plate's Close tween
                // completes.
                Lock (true);
                FadeOut (mTitle_mc, 0.1f, 0, false, "linear");
                mPlate_mc.Close().OnComplete(() => {
                    mCloseCallback();
                });
            });
            mAsset_mc.addChild (mPlate_mc);
        }

        private void RemovePlateView() {
            if (mPlate_mc != null) {
                mPlate_mc.Destroy ();
                mAsset_mc.removeChild (mPlate_mc);
                mPlate_mc = null;
            }
        }

        #endregion
    }
}
