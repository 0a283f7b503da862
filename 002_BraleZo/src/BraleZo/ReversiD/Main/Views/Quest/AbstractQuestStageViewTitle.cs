/*
 * Base class for the title band at the top of a quest area stage screen. It shows the area's title
 * clip, a subtitle with the area environment and number, and four corner pieces around a central
 * indicator. Subclasses supply the art through CreateAsset. AddChildren looks up the clips by
 * instance name, and Layout then scales them by MIN_SCALE and positions them inside a band whose
 * height is PERCENT_HEIGHT_OF_AREA of the content area.
 */
using UnityEngine;
using SimpleJSON;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Quest {
    public abstract class AbstractQuestStageViewTitle : AppDisplayObjectContainer {
        /// <summary>
        /// This is its own static, separate from the plate's field of the same name, and it must be
        /// set before construction for the band height to be non-zero.
        /// </summary>
        public static float PERCENT_HEIGHT_OF_AREA;

        protected float mTitleAreaHeight;

        protected ImmutableBattleAreaModel mArea;

        #region UI Assets

        protected MovieClip mTitle_mc;
        protected QuestBattleNoTitleView mSubTitle_mc;
        protected MovieClip mIndicator_mc;
        protected MovieClip mLT_mc;
        protected MovieClip mLB_mc;
        protected MovieClip mRT_mc;
        protected MovieClip mRB_mc;

        #endregion

        #region Abstracts

        protected abstract MovieClip CreateAsset ();

        #endregion

        public AbstractQuestStageViewTitle(ImmutableBattleAreaModel area) {
            mArea = area;
            AddChildren ();
            Layout ();
        }

        #region Overrides

        public override void Destroy () {
            base.Destroy ();
        }

        protected override void Layout () {
            base.Layout ();

            Rect rect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            mTitleAreaHeight = rect.height * PERCENT_HEIGHT_OF_AREA;

            x = 0;
            y = rect.y;

            // The indicator must be scaled before the next lines, because its scaleX is the factor
            // used for all the later offsets.
            Scale (mLT_mc, LayoutUtils.MIN_SCALE);
            Scale (mLB_mc, LayoutUtils.MIN_SCALE);
            Scale (mRT_mc, LayoutUtils.MIN_SCALE);
            Scale (mRB_mc, LayoutUtils.MIN_SCALE);
            Scale (mIndicator_mc, LayoutUtils.MIN_SCALE);

            // The top-left corner keeps its authored position, multiplied by the indicator scale.
            // The right corners mirror it across the stage width, and the bottom pair sits 20
            // scaled units above the band's lower edge.
            mLT_mc.x *= mIndicator_mc.scaleX;
            mLT_mc.y *= mIndicator_mc.scaleX;
            mRT_mc.x = LayoutUtils.STAGE_W - mLT_mc.x;
            mRT_mc.y = mLT_mc.y;
            mLB_mc.x = mLT_mc.x;
            mLB_mc.y = mTitleAreaHeight - mIndicator_mc.scaleX * 20;
            mRB_mc.x = mRT_mc.x;
            mRB_mc.y = mLB_mc.y;

            mIndicator_mc.x = LayoutUtils.STAGE_W * 0.5f;
            mIndicator_mc.y = mLT_mc.y - 12 * mIndicator_mc.scaleX;

            Scale (mTitle_mc, LayoutUtils.MIN_SCALE);
            mTitle_mc.x = (LayoutUtils.STAGE_W - mTitle_mc.width) * 0.5f;
            // The title is centred horizontally, with its top at 39% of the band height. The
            // subtitle is placed 20 scaled units below the title's bottom edge, so the title has
            // to be laid out first.
            mTitle_mc.y = mTitleAreaHeight * 0.39f;

            Scale (mSubTitle_mc, LayoutUtils.MIN_SCALE);
            mSubTitle_mc.x = (LayoutUtils.STAGE_W - mSubTitle_mc.width) * 0.5f;
            mSubTitle_mc.y = mTitle_mc.y + mTitle_mc.height + 20 * mTitle_mc.scaleX;
        }

        #endregion

        #region Add

        /// <summary>
        /// This is virtual and runs from the constructor. An override therefore runs before any
        /// subclass constructor body.
        /// </summary>
        protected virtual void AddChildren() {
            AddAsset (CreateAsset ());
            AddDecorations ();
            AddTitle ();
            AddSubTitle ();
        }

        private void AddDecorations() {
            mIndicator_mc = AsMovieClip (mAsset_mc, "indicator_mc");
            mLT_mc = AsMovieClip (mAsset_mc, "lt_mc");
            mLB_mc = AsMovieClip (mAsset_mc, "lb_mc");
            mRT_mc = AsMovieClip (mAsset_mc, "rt_mc");
            mRB_mc = AsMovieClip (mAsset_mc, "rb_mc");
        }

        private void AddTitle() {
            // The title clip is picked by area number. For example, area 3 loads the linkage
            // "Area_3".
            mTitle_mc = LinkageSWF.CreateMovieClip (LinkageSWF.QUEST_AREAS, "Area_" + mArea.No);
            mAsset_mc.addChild (mTitle_mc);
        }

        private void AddSubTitle() {
            mSubTitle_mc = new QuestBattleNoTitleView (mArea.Env, mArea.No, 0);
            mAsset_mc.addChild (mSubTitle_mc);
        }

        #endregion
    }
}
