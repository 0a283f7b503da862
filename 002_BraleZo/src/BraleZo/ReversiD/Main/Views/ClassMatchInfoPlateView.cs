/*
 * Builds the class match info plate from a movie clip asset and a read-only class match status
 * model. The constructor looks up three child clips, then calls AddChildren and Layout once.
 * AddChildren picks the frame and best-class label by class category, draws four per-deck win
 * counts, and fills either the normal center view (points, gauge, points still needed) or the
 * promotion center view (battle counts and one icon per promotion battle). The promotion icons
 * read colors that SetColor stores in fields, so SetColor must run before AddChildren for the
 * icons to get their category colors.
 */
using UnityEngine;
using pumpkin.display;
using System;
using pumpkin.text;
using pumpkin.swf;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views
{
    /// <summary>
    /// Every override calls its base version first, so the base class's own children and layout are
    /// in place before this class adds to them.
    /// </summary>
    public class ClassMatchInfoPlateView : ClassMatchInfoPlateViewBase
    {
        /// <summary>
        /// The center view and symbol point clips serve mainly as layout boxes. New number and text
        /// clips are placed at their positions plus the clip's own offset, then added to mAsset_mc
        /// rather than to these clips.
        /// </summary>
        private MovieClip mCenterViewNormal_mc;
        private MovieClip mCenterViewPromotion_mc;
        private MovieClip mSimbolPointView_mc;
        /// <summary>
        /// Colors for the three layers of each promotion icon. They are filled by SetColor and read
        /// only in AddCenterViewPromotion. Keep them as fields so the two steps stay decoupled.
        /// </summary>
        private Color mPromotionIconColorBase;
        private Color mPromotionIconColorOverlay;
        private Color mPromotionIconColorHighlight;
        
        // コンストラクタ
        public ClassMatchInfoPlateView(MovieClip asset, ImmutableClassMatchStatusModel statusModel) : base(asset, statusModel)
        {
            // Look these clips up before AddChildren runs, because AddCenterView and
            // SetSimbolNumber dereference them.
            mCenterViewNormal_mc   = mAsset_mc.AsMovieClip("center_view_normal_mc");
            mCenterViewPromotion_mc = mAsset_mc.AsMovieClip("center_view_promotion_mc");
            mSimbolPointView_mc    = mAsset_mc.AsMovieClip("simbol_point_view_mc");
            
            // Children must exist before Layout is called, so keep this order.
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void AddChildren()
        {
            base.AddChildren();
            AddPanelFrame();
            AddSimbolPoints();
            AddCenterView();
            AddLastHighestClassInforView();
        }

        protected override void Layout()
        {
            base.Layout();
        }

        protected override void SetColor() 
        {
            base.SetColor();
            // UNKNOWN falls through to the bronze colors. A category outside these cases leaves
            // the three fields unchanged.
            switch (mStatusModel.CurrentClassCategory)
            {
                case ClassCategory.UNKNOWN:
                case ClassCategory.BRONZE:
                    mPromotionIconColorBase    = ReversidText.COLOR_CLASS_ICON_BASE_BRONZE;
                    mPromotionIconColorOverlay = ReversidText.COLOR_CLASS_ICON_OVERLAY_BRONZE;
                    mPromotionIconColorHighlight = ReversidText.COLOR_CLASS_ICON_HIGHLIGHT_BRONZE;
                    break;
                case ClassCategory.SILVER:
                    mPromotionIconColorBase    = ReversidText.COLOR_CLASS_ICON_BASE_SILVER;
                    mPromotionIconColorOverlay = ReversidText.COLOR_CLASS_ICON_OVERLAY_SILVER;
                    mPromotionIconColorHighlight = ReversidText.COLOR_CLASS_ICON_HIGHLIGHT_SILVER;
                    break;
                case ClassCategory.GOLD:
                    mPromotionIconColorBase    = ReversidText.COLOR_CLASS_ICON_BASE_GOLD;
                    mPromotionIconColorOverlay = ReversidText.COLOR_CLASS_ICON_OVERLAY_GOLD;
                    mPromotionIconColorHighlight = ReversidText.COLOR_CLASS_ICON_HIGHLIGHT_GOLD;
                    break;
                case ClassCategory.PLATINUM:
                    mPromotionIconColorBase    = ReversidText.COLOR_CLASS_ICON_BASE_PLATINUM;
                    mPromotionIconColorOverlay = ReversidText.COLOR_CLASS_ICON_OVERLAY_PLATINUM;
                    mPromotionIconColorHighlight = ReversidText.COLOR_CLASS_ICON_HIGHLIGHT_PLATINUM;
                    break;
                case ClassCategory.DIAMOND:
                    mPromotionIconColorBase    = ReversidText.COLOR_CLASS_ICON_BASE_DIAMONDE;
                    mPromotionIconColorOverlay = ReversidText.COLOR_CLASS_ICON_OVERLAY_DIAMONDE;
                    mPromotionIconColorHighlight = ReversidText.COLOR_CLASS_ICON_HIGHLIGHT_DIAMONDE;
                    break;
            }
        }
        
        private void AddPanelFrame()
        {
            var frame = mAsset_mc.AsMovieClip("frame");
            // Frames 1 to 5 of the frame clip follow the category order bronze, silver, gold,
            // platinum, diamond, with UNKNOWN shown as bronze. AddLastHighestClassInforView uses
            // the same mapping.
            switch (mStatusModel.CurrentClassCategory)
            {
                case ClassCategory.UNKNOWN:
                case ClassCategory.BRONZE:
                    frame.gotoAndStop(1);
                    break;
                case ClassCategory.SILVER:
                    frame.gotoAndStop(2);
                    break;
                case ClassCategory.GOLD:
                    frame.gotoAndStop(3);
                    break;
                case ClassCategory.PLATINUM:
                    frame.gotoAndStop(4);
                    break;
                case ClassCategory.DIAMOND:
                    frame.gotoAndStop(5);
                    break;
            }
        }

        private void AddSimbolPoints()
        {
            // Each deck type's win count goes to its own symbol placeholder, each in a different
            // number style.
            int combinationCount = mStatusModel.GetWinCountByDeckType(DeckMaster.COMBINATION);
            int controlCount = mStatusModel.GetWinCountByDeckType(DeckMaster.CONTROL);
            int beatdownCount = mStatusModel.GetWinCountByDeckType(DeckMaster.BEATDOWN);
            int deckCount = mStatusModel.GetWinCountByDeckType(DeckMaster.DECK);

            SetSimbolNumber("simbol_point_mix", NumberStyle.CLASS_SIMBOL_SILVER, deckCount);
            SetSimbolNumber("simbol_point_god", NumberStyle.CLASS_SIMBOL_YELLOW, combinationCount);
            SetSimbolNumber("simbol_point_evil", NumberStyle.CLASS_SIMBOL_PURPLE, controlCount);
            SetSimbolNumber("simbol_point_dragon", NumberStyle.CLASS_SIMBOL_RED, beatdownCount);
        }

        private void AddCenterView()
        {
            // Exactly one center view stays visible. A mode outside these two cases hides neither
            // view and adds nothing to either.
            switch (mStatusModel.CurrentClassMatchMode)
            {
                case ClassMatchMode.NORMAL:
                    mCenterViewPromotion_mc.visible = false;
                    AddCenterViewNormal();
                    break;
                case ClassMatchMode.PROMOTION:
                    mCenterViewNormal_mc.visible = false;
                    AddCenterViewPromotion();
                    break;
            }
        }

        private void AddCenterViewNormal()
        {
            // The number and the "P" suffix are created at offsets 103 and 92 and then
            // repositioned. For example, a view width of 400 with a number width of 60 and a P
            // width of 20 gives x = view.x + 200 - 40 = view.x + 160. The P then starts at view.x
            // + 220, so the pair is centered together.
            var classPointNumber = SetBitmapText(mCenterViewNormal_mc, "class_point_now", mNowClassPointStyle, 103, mStatusModel.ClassPoint.ToString(), Align.LEFT);
            var pText = SetBitmapText(mCenterViewNormal_mc, "class_point_now", mNowClassPointStyle, 103 - 11, "P", Align.LEFT);
            classPointNumber.x = mCenterViewNormal_mc.x + (mCenterViewNormal_mc.width / 2 - (classPointNumber.width + pText.width)/2);
            classPointNumber.y -= 3;
            pText.x = classPointNumber.x + classPointNumber.width;
            pText.y += 2;

            // クラスゲージ
            MovieClip classPointGauge = mCenterViewNormal_mc.AsMovieClip("class_point_gauge");
            MovieClip classPointGaugeBase = mCenterViewNormal_mc.AsMovieClip("class_point_gauge_base");
            // The gauge is reparented into mAsset_mc. Adding the center view's offset first keeps
            // it on screen where it appeared inside the center view.
            classPointGauge.x += mCenterViewNormal_mc.x;
            classPointGauge.y += mCenterViewNormal_mc.y;
            mAsset_mc.addChild(classPointGauge);
            // -1 means there is no next class to reach. In that case the gauge and its base are
            // hidden and no "points needed" row is built.
            if (mStatusModel.NextClassFromPoint != -1)
            {
                // The full gauge width is scaled by the ratio, so a 300-wide gauge at ratio 0.4
                // becomes 120 wide. This runs once per construction, so scaling again would shrink
                // the gauge further.
                classPointGauge.width = classPointGauge.width * mStatusModel.NeedNextRankRatio;

                var needNextClass = new MovieClip();
                var nextText = mCenterViewNormal_mc.AsMovieClip("class_point_next_text");
                // Frame 2 of the "next" text is used when a promotion battle exists, otherwise
                // frame 1.
                var theme = mStatusModel.ExistsPromotionBattle ? 2 : 1;
                nextText.colorTransform = mTextColorDark;
                nextText.gotoAndStop(theme);
                nextText.x = 0;
                needNextClass.addChild(nextText);

                // The row is laid out left to right inside needNextClass: text, left bracket,
                // needed number, "P", an optional diamond part, then the right bracket. Each
                // item's x is the previous item's x plus its width plus a small gap.
                var offsetY = nextText.y - 5;
                var bracketLeft = LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH_INFO_PLATE, "ClassPointBracket");
                bracketLeft.x = nextText.x + nextText.width + 5;
                bracketLeft.y = offsetY;
                bracketLeft.colorTransform = mTextColorDark;
                needNextClass.addChild(bracketLeft);

                // Points still needed, for example NextClassFromPoint 500 with ClassPoint 320
                // gives 180.
                var needClassPointNum = mStatusModel.NextClassFromPoint - mStatusModel.ClassPoint;
                var needClassPointNumberText = SetBitmapText(mCenterViewNormal_mc, "class_point_next_need", NumberStyle.WHITE100ibase, 44, needClassPointNum.ToString(), Align.LEFT);
                needClassPointNumberText.colorTransform = mTextColorLight;
                needClassPointNumberText.x = bracketLeft.x + bracketLeft.width + 4;
                needClassPointNumberText.y = offsetY + 2;
                needNextClass.addChild(needClassPointNumberText);
                var needPointText = SetBitmapText(mCenterViewNormal_mc, "class_point_next_need", NumberStyle.WHITE100ibase, 44 + 12, "P", Align.LEFT);
                needPointText.x = needClassPointNumberText.x + needClassPointNumberText.width + 1;
                needPointText.y = offsetY - 7;
                needPointText.colorTransform = mTextColorLight;
                needNextClass.addChild(needPointText);
                // 先頭
                var endXPosition = needPointText.x;
                // 幅
                var endXWidth = needPointText.width;

                // ダイヤに一番近い場合
                if (mStatusModel.PromotedToDiamondState == CanPromotedToDiamondState.SHORT_EMBLEM)
                {
                    var nextDiamondText = LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH_INFO_PLATE, "ClassPointAndText");
                    nextDiamondText.x = needPointText.x + needPointText.width + 5;
                    nextDiamondText.y = offsetY + 6;
                    nextDiamondText.colorTransform = mTextColorDark;
                    needNextClass.addChild(nextDiamondText);

                    var emblemDiamond = LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH_INFO_PLATE, "ClassPointAllEmblem");
                    emblemDiamond.x = nextDiamondText.x + nextDiamondText.width + 5;
                    emblemDiamond.y = offsetY + 4;
                    emblemDiamond.colorTransform = mTextColorLight;
                    needNextClass.addChild(emblemDiamond);
                    endXPosition = emblemDiamond.x;
                    endXWidth = emblemDiamond.width;
                }

                var bracketRight = LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH_INFO_PLATE, "ClassPointBracket");
                // Rotating by 180 turns the bracket around its origin, which flips it to the left
                // and up. Adding its width to x and its height to y moves it back into the slot
                // after the last item.
                bracketRight.rotation = 180;
                bracketRight.x = endXPosition + endXWidth + bracketRight.width + 4;
                bracketRight.y = offsetY + bracketRight.height;
                bracketRight.colorTransform = mTextColorDark;
                needNextClass.addChild(bracketRight);

                // The finished row is centered horizontally in the normal center view by its total
                // width and aligned with the view's top.
                needNextClass.x = mCenterViewNormal_mc.x + (mCenterViewNormal_mc.width - needNextClass.width) * 0.5f;
                needNextClass.y = mCenterViewNormal_mc.y;
                mAsset_mc.addChild(needNextClass);
            }
            else
            {
                classPointGaugeBase.visible = false;
                classPointGauge.visible = false;
            }
        }

        private void AddCenterViewPromotion()
        {
            int battleCount = mStatusModel.PromotionBattle.BattleCount;
            var battleCountStr = battleCount.ToString();
            var victoryToGetStr = mStatusModel.PromotionBattle.NeedWinCount.ToString();

            // Both numbers use the same text color and italic number font. They are nudged left by
            // 3 and up by 16 after creation.
            var currentNumField = SetBasicTTFText(mCenterViewPromotion_mc, "promotion_num_left", mTextColorDark, 44, battleCountStr, TextFieldAlign.LEFT, ReversidText.FONT_NUMBER_ITALIC);
            var allNumField = SetBasicTTFText(mCenterViewPromotion_mc, "promotion_num_right", mTextColorDark, 44, victoryToGetStr, TextFieldAlign.LEFT, ReversidText.FONT_NUMBER_ITALIC);
            currentNumField.x -= 3;
            currentNumField.y -= 16;
            allNumField.x -= 3;
            allNumField.y -= 16;

            var leftnum_before = mCenterViewPromotion_mc.AsMovieClip("promotion_text_left");
            leftnum_before.colorTransform = mTextColorDark;
            var leftnum_end = mCenterViewPromotion_mc.AsMovieClip("promotion_text_right");
            leftnum_end.colorTransform = mTextColorDark;

            var PromotionBattleList = mStatusModel.PromotionBattle.Progress;
            var progressContainer = new MovieClip();

            //progress表示
            for ( int i = 0; i < PromotionBattleList.Count; i++ )
            {
                var promotionIcon = LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH_INFO_PLATE, "PromotionIcon");
                // The first icon sits at 0 and each later icon at (5 + width) * i. With width 40
                // the icons sit at 0, 45, 90, so the gap is 5 between neighbors.
                int offsetX = (i <= 0) ? 0 : 5;
                promotionIcon.x += (offsetX + promotionIcon.width) * i;

                // Each icon has base, overlay and highlight layers, each tinted with the category
                // color that SetColor stored.
                var promotionIconBase = promotionIcon.getChildByName<MovieClip>("base");
                promotionIconBase.colorTransform = mPromotionIconColorBase;
                var promotionIconOverlay = promotionIcon.getChildByName<MovieClip>("overlay");
                promotionIconOverlay.colorTransform = mPromotionIconColorOverlay;
                var promotionIconHighight = promotionIcon.getChildByName<MovieClip>("highlight");
                promotionIconHighight.colorTransform = mPromotionIconColorHighlight;

                var progress = PromotionBattleList[i];

                // WIN shows frame 1 and LOSE shows frame 2. NONE and any other value show frame 3
                // on all three layers.
                switch(progress)
                {
                /*勝利時*/
                case ImmutablePromotionBattleModel.ProgressType.WIN:
                    promotionIconBase.gotoAndStop(1);
                    promotionIconOverlay.gotoAndStop(1);
                    promotionIconHighight.gotoAndStop(1);
                    break;
                /*敗北時*/
                case ImmutablePromotionBattleModel.ProgressType.LOSE:
                    promotionIconBase.gotoAndStop(2);
                    promotionIconOverlay.gotoAndStop(2);
                    promotionIconHighight.gotoAndStop(2);
                    break;
                /*現在の戦闘*/
                case ImmutablePromotionBattleModel.ProgressType.NONE:
                default:
                    promotionIconBase.gotoAndStop(3);
                    promotionIconOverlay.gotoAndStop(3);
                    promotionIconHighight.gotoAndStop(3);
                    break;
                }
                progressContainer.addChild(promotionIcon);
            }

            // プログレスアイコンのx
            var oldX = 68.0f;
            var oldWidth = 728.0f;
            progressContainer.x = oldX + (oldWidth - progressContainer.width) * 0.5f;
            progressContainer.y = mCenterViewPromotion_mc.y;
            // Inserting at index 1 rather than appending keeps the icons under every child above
            // that index.
            mAsset_mc.addChildAt(progressContainer, 1);
        }

        /// <summary>
        /// Draws a right-aligned bitmap number of size 36.8 at the named placeholder. Placeholder
        /// coordinates are relative to the symbol view, so the view's position is added before the
        /// number is put on mAsset_mc.
        /// </summary>
        private void SetSimbolNumber(string mcName, NumberStyle color, int num)
        {
            var offset = mSimbolPointView_mc.AsMovieClip(mcName);
            var numberMC = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, color, Align.RIGHT, 1f);
            numberMC.Size = 36.8f;
            numberMC.Num = num;
            numberMC.x = mSimbolPointView_mc.x + offset.x;
            numberMC.y = mSimbolPointView_mc.y + offset.y;
            mAsset_mc.addChild(numberMC);
        }

        /// <summary>
        /// 歴代最高ランクの取得・表示
        /// </summary>
        private void AddLastHighestClassInforView()
        {
            // The label frame uses the same category-to-frame mapping as AddPanelFrame, with
            // UNKNOWN shown as bronze.
            var classBestLabel = mAsset_mc.AsMovieClip("class_best_label_mc");
            switch (mStatusModel.CurrentClassCategory)
            {
                case ClassCategory.UNKNOWN:
                case ClassCategory.BRONZE:
                    classBestLabel.gotoAndStop(1);
                    break;
                case ClassCategory.SILVER:
                    classBestLabel.gotoAndStop(2);
                    break;
                case ClassCategory.GOLD:
                    classBestLabel.gotoAndStop(3);
                    break;
                case ClassCategory.PLATINUM:
                    classBestLabel.gotoAndStop(4);
                    break;
                case ClassCategory.DIAMOND:
                    classBestLabel.gotoAndStop(5);
                    break;
            }
            
            // The base class method receives the label clip after its frame is set.
            AddLastHighestClassInformation(classBestLabel);
        }
    }
}
