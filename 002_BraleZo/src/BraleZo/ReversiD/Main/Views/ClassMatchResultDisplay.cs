/*
 * Builds a full-screen class-match result screen from a SWF clip and plays it once. The
 * constructor picks one of three frames (migration, ranking, normal) from its arguments, adds only
 * the pieces that frame uses, each starting fully transparent, and then lays them out. Show()
 * switches camera and UI state, starts staggered scale and fade tweens, and runs a serial routine
 * that flashes a white background, creates a close button, waits, and then closes. Close()
 * reverses the camera state, stops the routine and fires the completion callback at most once.
 * Destroy() tears down the created pieces and stops any running routine.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System.Linq;
using pumpkin.events;
using System;
using System.Collections;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Views
{
    public class ClassMatchResultDisplay : AppDisplayObjectContainer
    {
        /// <summary>
        /// Seconds the routine waits after the close button is created before it closes the screen
        /// on its own; a tap on the button closes it earlier.
        /// </summary>
        private const int DISPLAY_INTERVAL_SECONDS = 5;

        /// <summary>
        /// Each value is also passed to gotoAndStop, so it must match a frame of the
        /// "ClassMatchResultDisplay" clip (frames 1 to 3).
        /// </summary>
        private enum ClassMatchResultDisplayTypes
        {
            MIGRATION = 1,
            RANKING = 2,
            NORMAL = 3,
        }

        private bool mIsMigration;
        private ClassMatchId mClassMatchId;

        private string mSeasonWithDot;
        private long mRanking;
        private long mPoint;
        private Action mCompleteCallback;

        /// <summary>
        /// Kept so that Close and Destroy can stop the serial routine part way through.
        /// </summary>
        private Routine2 mAnimationTask;
        private UIButton mCloseButton;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="isMigration"></param>
        /// <param name="classMatchId"></param>
        /// <param name="seasonWithDot"></param>
        /// <param name="ranking"></param>
        /// <param name="point"></param>
        /// <param name="completeCallback"></param>
        public ClassMatchResultDisplay(bool isMigration, ClassMatchId classMatchId, string seasonWithDot, long ranking, long point, Action completeCallback)
        {
            mIsMigration = isMigration;
            mClassMatchId = classMatchId;

            mSeasonWithDot = seasonWithDot;
            mRanking = ranking;
            mPoint = point;
            mCompleteCallback = completeCallback;

            // AddChildren must run first, because Layout positions only the pieces that
            // AddChildren assigned and skips the null ones.
            AddChildren();
            Layout();
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            // Activate(false) turns the 3D and back 2D cameras off and shows the UI layer again,
            // even if the screen was never shown.
            Activate(false);
            RemoveEffect();
            RemoveBrightnessLight();
            RemoveSeasonView();
            RemoveClassView();
            RemoveRankingView();
            RemovePoint();

            // With the callback cleared, a later Close can no longer invoke it.
            mCompleteCallback = null;
            DestroyCloseButton();

            //途中の場合はタスクを終了させる。
            UnityUtils.StopCoroutine(mAnimationTask);
        }

        /// <summary>
        /// 表示情報を設定
        /// </summary>
        public void Show()
        {
            // The cameras and layers are switched before the tweens start, so the result plays
            // with the UI layer hidden.
            Activate(true);
            StartAnimation();
        }

        /// <summary>
        /// レイアウト
        /// </summary>
        protected override void Layout()
        {
            base.Layout();

            // Every piece is scaled to the same minimum scale before it is positioned.
            float plateDefaultScale = LayoutUtils.MIN_SCALE;
            if (mTitle_mc != null)
            {
                // Each piece passes its own authored y, which LayoutCenterXAt converts into a
                // stage position.
                LayoutCenterXAt(mTitle_mc, plateDefaultScale, mTitle_mc.y);
            }
            if (mSubTitle_mc != null)
            {
                LayoutCenterXAt(mSubTitle_mc, plateDefaultScale, mSubTitle_mc.y);
            }
            if (mStart_mc != null)
            {
                LayoutCenterXAt(mStart_mc, plateDefaultScale, mStart_mc.y);
            }
            if (mSeasonView_mc != null)
            {
                LayoutCenterXAt(mSeasonView_mc, plateDefaultScale, mSeasonView_mc.y);
                // LayoutCenterXAt puts x at the stage centre, so this piece is shifted left by
                // half its width. For a 400-wide view on a 640 stage, x becomes 120.
                mSeasonView_mc.x = (LayoutUtils.STAGE_W - mSeasonView_mc.width) * 0.5f;
            }

            if (mClassView_mc != null)
            {
                LayoutCenterXAt(mClassView_mc, plateDefaultScale, mClassView_mc.y);
                // The class view is moved down by half its height after it has been centred.
                mClassView_mc.y += mClassView_mc.height / 2;
            }

            if (mRankingView_mc != null)
            {
                LayoutCenterXAt(mRankingView_mc, plateDefaultScale, mRankingView_mc.y);
                mRankingView_mc.x = (LayoutUtils.STAGE_W - mRankingView_mc.width) * 0.5f;
            }

            if (mPointBitmap != null)
            {
                // The point bitmap takes its y from the "Point" placeholder clip in the asset, not
                // from its own position.
                var pointbox_mc = AsMovieClip(mAsset_mc, "Point");
                LayoutCenterXAt(mPointBitmap, plateDefaultScale, pointbox_mc.y);
                mPointBitmap.x = (LayoutUtils.STAGE_W - mPointBitmap.width) * 0.5f;
            }
        }

        /// <summary>
        /// mc中央に設置
        /// </summary>
        /// <param name="target_mc"></param>
        /// <param name="scale"></param>
        /// <param name="psdY"></param>
        private void LayoutCenterXAt(DisplayObject target_mc, float scale, float psdY)
        {
            Scale(target_mc, scale);

            // Pieces wider than 85% of the stage are shrunk to that width. For example, a 640
            // stage gives a limit of 544.
            var max_w = LayoutUtils.STAGE_W * 0.85f;
            if (target_mc.width >= max_w)
            {
                target_mc.width = max_w;
                // Setting width changes scaleX only, so copying it to scaleY keeps the aspect
                // ratio.
                target_mc.scaleY = target_mc.scaleX;
            }

            // The authored y is read against a 768 half-height. psd_py = (psdY - 768) / 768, so
            // 768 maps to the stage centre and 0 maps to the top. For example, 384 gives -0.5 and
            // so a quarter of the stage height.
            var psdW = 768f;
            var psd_py = (psdY - psdW) / psdW;

            var centerY = LayoutUtils.STAGE_H * 0.5f;
            target_mc.y = centerY + psd_py * centerY;

            // Centring x assumes the piece's origin is at its middle. Layout overrides x for
            // pieces whose origin is at the left.
            target_mc.x = LayoutUtils.STAGE_W * 0.5f;
        }

        /// <summary>
        /// 子の追加
        /// </summary>
        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH, "ClassMatchResultDisplay"));
            var frame_mc = mAsset_mc as MovieClip;

            var type = GetResultType();

            // The enum value is the frame number, so the clip shows this type's layout before its
            // named children are looked up.
            frame_mc.gotoAndStop((int)type);

            // Every branch adds the title, the class view and the point, because the Show* methods
            // use them without null checks. Only RANKING adds the ranking view, and only MIGRATION
            // adds the start clip.
            switch (type)
            {
                case ClassMatchResultDisplayTypes.MIGRATION:
                    AddTitle();
                    AddClassView();
                    AddPoint();
                    AddStart();
                    break;
                case ClassMatchResultDisplayTypes.RANKING:
                    AddSeasonView();
                    AddTitle();
                    AddSubTitle();
                    AddClassView();
                    AddRankingView();
                    AddPoint();
                    break;
                case ClassMatchResultDisplayTypes.NORMAL:
                    AddSeasonView();
                    AddTitle();
                    AddSubTitle();
                    AddClassView();
                    AddPoint();
                    break;
            }
        }

        /// <summary>
        /// 結果の表示タイプ取得
        /// </summary>
        /// <returns></returns>
        private ClassMatchResultDisplayTypes GetResultType()
        {
            // Migration wins over DI_0. If both hold, the result is MIGRATION.
            var type = ClassMatchResultDisplayTypes.NORMAL;
            if (mIsMigration)
            {
                type = ClassMatchResultDisplayTypes.MIGRATION;
            }
            else if (mClassMatchId == ClassMatchId.DI_0)
            {
                type = ClassMatchResultDisplayTypes.RANKING;
            }
            return type;
        }

        #region ドラマ

        MovieClip mTitle_mc;
        MovieClip mSubTitle_mc;
        MovieClip mStart_mc;

        private void AddTitle()
        {
            mTitle_mc = AsMovieClip(mAsset_mc as MovieClip, "Title");
            // Pieces start transparent so that they stay hidden until the tweens started by Show
            // fade them in.
            mTitle_mc.alpha = 0f;
        }

        private void AddSubTitle()
        {
            mSubTitle_mc = AsMovieClip(mAsset_mc as MovieClip, "SubTitle");
            mSubTitle_mc.alpha = 0f;
        }

        private void AddStart()
        {
            mStart_mc = AsMovieClip(mAsset_mc as MovieClip, "Start");
            mStart_mc.alpha = 0f;
        }

        MovieClip mSeasonView_mc;
        BitmapFontDisplay mSeasonDateBitmap;

        /// <summary>
        /// 日付表示の追加
        /// </summary>
        private void AddSeasonView()
        {
            mSeasonView_mc = AsMovieClip(mAsset_mc as MovieClip, "SeasonView");
            var season_mc = AsMovieClip(mSeasonView_mc, "Season");
            var seasonDate_mc = AsMovieClip(mSeasonView_mc, "SeasonDate");

            // The season string is drawn as it is given, in the gold bitmap font.
            mSeasonDateBitmap = BitmapFontDisplayFactory.Create(NumberStyle.GOLD164, mSeasonWithDot, 1.0f);
            mSeasonDateBitmap.Size = 73f;
            seasonDate_mc.addChild(mSeasonDateBitmap);

            mSeasonView_mc.addChild(season_mc);
            mSeasonView_mc.addChild(seasonDate_mc);
            mSeasonView_mc.alpha = 0f;
        }

        /// <summary>
        /// 日付表示の削除
        /// </summary>
        private void RemoveSeasonView()
        {
            if (mSeasonDateBitmap != null)
            {
                mSeasonDateBitmap.Destroy();
                mSeasonDateBitmap = null;
            }
        }

        MovieClip mClassView_mc;
        BitmapFontDisplay mClassNameBitmap;

        /// <summary>
        /// クラス表示の追加
        /// </summary>
        private void AddClassView()
        {
            mClassView_mc = AsMovieClip(mAsset_mc as MovieClip, "ClassView");

            //クラスマッチ名
            var class_no = (int)mClassMatchId;
            var class_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_CLASSMATCH_PLATE, "ClassPlate");
            // The plate frame is the numeric value of ClassMatchId, so the enum values must line
            // up with the frames of "ClassPlate".
            class_mc.gotoAndStop(class_no);
            class_mc.width = 620;
            class_mc.height = 310;
            // The plate is centred on the ClassView origin. At 620x310, it moves 310 left and 155
            // up.
            class_mc.x -= class_mc.width / 2;
            class_mc.y -= class_mc.height / 2;

            mClassNameBitmap = CreateClassNameBitmapFont();
            mClassNameBitmap.x = -mClassNameBitmap.width / 2;
            // The class name is centred horizontally and sits 20 below the plate's bottom edge, at
            // y 175.
            mClassNameBitmap.y = class_mc.height / 2 + 20;

            mClassView_mc.addChild(class_mc);
            mClassView_mc.addChild(mClassNameBitmap);
            mClassView_mc.alpha = 0f;
        }

        BitmapFontDisplay CreateClassNameBitmapFont()
        {
            // This is a reverse lookup: it finds the map key whose value is this id. If no entry
            // matches, FirstOrDefault returns a default pair and its default key.
            var value = CommonDefinition.classMatchIdMap.Where(x => x.Value == mClassMatchId).FirstOrDefault().Key;
            BitmapFontDisplay bitmap = null;
            // The font colour follows the tier. mClassMatchId must be one of the twenty listed
            // ids, otherwise bitmap stays null when String is set below.
            switch (mClassMatchId)
            {
                case ClassMatchId.DI_0:
                case ClassMatchId.DI_1:
                case ClassMatchId.DI_2:
                case ClassMatchId.DI_3:
                    bitmap = BitmapFontDisplay.Create(LinkageSWF.COMMON_CLASSMATCH_TEXT, NumberStyle.CLASS_TEXT_DIAMOND164, Align.LEFT);
                    break;
                case ClassMatchId.PL_0:
                case ClassMatchId.PL_1:
                case ClassMatchId.PL_2:
                case ClassMatchId.PL_3:
                    bitmap = BitmapFontDisplay.Create(LinkageSWF.COMMON_CLASSMATCH_TEXT, NumberStyle.CLASS_TEXT_PLATINUM164, Align.LEFT);
                    break;
                case ClassMatchId.GO_0:
                case ClassMatchId.GO_1:
                case ClassMatchId.GO_2:
                case ClassMatchId.GO_3:
                    bitmap = BitmapFontDisplay.Create(LinkageSWF.COMMON_CLASSMATCH_TEXT, NumberStyle.CLASS_TEXT_GOLD164, Align.LEFT);
                    break;
                case ClassMatchId.SI_0:
                case ClassMatchId.SI_1:
                case ClassMatchId.SI_2:
                case ClassMatchId.SI_3:
                    bitmap = BitmapFontDisplay.Create(LinkageSWF.COMMON_CLASSMATCH_TEXT, NumberStyle.CLASS_TEXT_SILVER164, Align.LEFT);
                    break;
                case ClassMatchId.BR_0:
                case ClassMatchId.BR_1:
                case ClassMatchId.BR_2:
                case ClassMatchId.BR_3:
                    bitmap = BitmapFontDisplay.Create(LinkageSWF.COMMON_CLASSMATCH_TEXT, NumberStyle.CLASS_TEXT_BRONZE164, Align.LEFT);
                    break;
            }
            bitmap.String = value;
            bitmap.Size = 90f;
            return bitmap;
        }

        /// <summary>
        /// クラス表示の削除
        /// </summary>
        private void RemoveClassView()
        {
            if (mClassNameBitmap != null)
            {
                mClassNameBitmap.Destroy();
                mClassNameBitmap = null;
            }
        }

        MovieClip mRankingView_mc;
        BitmapFontDisplay mRankingBitmap;

        /// <summary>
        /// 順位表示の追加
        /// </summary>
        private void AddRankingView()
        {
            mRankingView_mc = AsMovieClip(mAsset_mc as MovieClip, "RankingView");
            var prefix_mc = AsMovieClip(mRankingView_mc, "RankingIcon");
            var icon = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_ClassRanking");
            // The icon frame is the ranking itself, so rank 1 shows frame 1.
            icon.gotoAndStop((int)mRanking);
            icon.width = 91f;
            icon.height = 90f;
            icon.x = prefix_mc.x;
            icon.y = prefix_mc.y;
            mRankingView_mc.addChild(icon);

            var rankingNo_mc = AsMovieClip(mRankingView_mc, "Ranking");

            mRankingBitmap = BitmapFontDisplayFactory.Create(NumberStyle.GOLD164, mRanking.ToString(), 1.0f);
            // Rankings above 100 are placed at x 0 instead of at the placeholder's x. For example,
            // 150 goes to 0, while 100 uses the placeholder's x.
            mRankingBitmap.x = mRanking > 100 ? 0 : rankingNo_mc.x;
            mRankingBitmap.y = rankingNo_mc.y;
            mRankingView_mc.addChild(mRankingBitmap);

            mRankingView_mc.alpha = 0f;
        }

        /// <summary>
        /// 順位表示の削除
        /// </summary>
        private void RemoveRankingView()
        {
            if (mRankingBitmap != null)
            {
                mRankingBitmap.Destroy();
                mRankingBitmap = null;
            }
        }

        BitmapFontDisplay mPointBitmap;

        /// <summary>
        /// ポイント表示の追加
        /// </summary>
        private void AddPoint()
        {
            // For example, a point value of 1200 is shown as "1200P".
            mPointBitmap = BitmapFontDisplayFactory.Create(NumberStyle.SILVER164, mPoint.ToString() + "P", 1.0f);
            mPointBitmap.Size = 100f;
            // The bitmap is added straight to the asset. Layout later positions it using the
            // "Point" placeholder.
            mAsset_mc.addChild(mPointBitmap);
            mPointBitmap.alpha = 0f;
        }

        /// <summary>
        /// ポイント表示の削除
        /// </summary>
        private void RemovePoint()
        {
            if (mPointBitmap != null)
            {
                mPointBitmap.Destroy();
                mPointBitmap = null;
            }
        }

        BackgroundView mLight_mc;
        /// <summary>
        /// 背景光の追加
        /// </summary>
        private void AddBrightnessLight()
        {
            // Removing first means a repeated call replaces the light instead of adding a second
            // one.
            RemoveBrightnessLight();

            mLight_mc = new BackgroundView(BackgroundStyle.WHITE, 1.0f);
            addChild(mLight_mc);
            mLight_mc.visible = false;
        }

        /// <summary>
        /// 背景光の削除
        /// </summary>
        private void RemoveBrightnessLight()
        {
            if (mLight_mc != null)
            {
                mLight_mc.Destroy();
                mLight_mc = null;
            }
        }

        UnityEngine.GameObject mEffect_go;

        /// <summary>
        /// エフェクトの追加
        /// </summary>
        private void AddEffect()
        {
            // The sound plays on every call. The old particle object is removed before a new one
            // is created, so at most one exists.
            AudioManager.PlayAudioEvent("sfx_sys035");

            RemoveEffect();

            mEffect_go = ParticleFactory.CreateCardRarity(RarityType.A, CameraHelper.Front3DLayer, CameraHelper.Back3DLayer);
        }

        /// <summary>
        /// エフェクトを削除
        /// </summary>
        private void RemoveEffect()
        {
            if (mEffect_go != null)
            {
                UnityEngine.Object.Destroy(mEffect_go);
                mEffect_go = null;
            }
        }
        #endregion

        /// <summary>
        /// フレームの開始
        /// </summary>
        private void StartAnimation()
        {
            // All the tweens are scheduled at once with delays: the title at 0, the subtitle at
            // 0.2, the class view at 0.9 and the points at 1.7 seconds. The serial routine runs
            // alongside them.
            ShowTitles();
            ShowClassViewWithEffect();
            ShowPoints();

            // The steps run in order: the light fade, then the close button, then the wait, then
            // Close. Automatic closing therefore comes about five seconds after the light fade
            // finishes.
            mAnimationTask = Routine2.Serial(
                ShowBrightnessLight(),
                Routine2.Func(InitCloseButton),
                Routine2.Wait(DISPLAY_INTERVAL_SECONDS),
                Routine2.Func(Close)
            );

            UnityUtils.StartCoroutine(mAnimationTask);
        }

        /// <summary>
        /// 閉じるボタンの初期化
        /// </summary>
        private void InitCloseButton()
        {
            // The button is built on this container, and pressing it calls Close before the wait
            // ends.
            mCloseButton = new UIButton(this, (sender) => Close());
            mCloseButton.PressedColor = UnityEngine.Color.white;
        }

        /// <summary>
        /// 閉じるボタンの破棄
        /// </summary>
        private void DestroyCloseButton()
        {
            if (mCloseButton != null)
            {
                mCloseButton.Destroy();
                mCloseButton = null;
            }
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        private void Close()
        {
            Activate(false);

            base.visible = false;
            RemoveEffect();

            // Stopping the routine here keeps the pending wait from calling Close a second time
            // after a tap.
            UnityUtils.StopCoroutine(mAnimationTask);

            // The callback is cleared after it runs, so it fires at most once however many times
            // Close is called.
            if (mCompleteCallback != null)
            {
                mCompleteCallback();
                mCompleteCallback = null;
            }
        }

        /// <summary>
        /// 有効情報
        /// </summary>
        /// <param name="isActive"></param>
        private void Activate(bool isActive)
        {
            // Passing true turns the 3D and back 2D cameras on, hides the main background and
            // hides the UI layer. Passing false reverses all four.
            CameraHelper.Activate3Ds(isActive);
            CameraHelper.ActivateBack2D(isActive);
            MainScene.Instance.HiddenBackground = isActive;
            CameraHelper.UILayer.visible = !isActive;
        }

        /// <summary>
        /// 背景光演出
        /// </summary>
        /// <returns></returns>
        private IEnumerator ShowBrightnessLight()
        {
            //点滅
            var animating = true;
            // The light is created on first use. The loop below yields once per frame until the
            // fade's completion callback clears the flag.
            if(mLight_mc == null)
            {
                AddBrightnessLight();
            }
            FadeOut(mLight_mc, 0.3f, 0f).OnComplete(() =>
            {
                animating = false;
            });
            while (animating)
            {
                yield return null;
            }

            // Once the fade has finished, the light is reset to alpha 0 and made visible.
            mLight_mc.alpha = 0;
            mLight_mc.visible = true;
        }

        /// <summary>
        /// タイトル類演出
        /// </summary>
        private void ShowTitles()
        {
            var delay = 0f;
            var time = 0.4f;
            var timing = "easeInOutExpo";

            // The title starts at twice its scale and shrinks back over 0.4 seconds. The season
            // view fades in with it, and the title's own fade starts 0.1 seconds later.
            var defaultScaleX = mTitle_mc.scaleX;
            Scale(mTitle_mc, defaultScaleX * 2);
            ScaleTo(mTitle_mc, defaultScaleX, time, delay, false, timing)
                .OnStart(() =>
                {
                    if (mSeasonView_mc != null)
                    {
                        FadeIn(mSeasonView_mc, time, 0, false, timing);
                    }
                    FadeIn(mTitle_mc, time, 0.1f, false, timing);
                });

            if (mSubTitle_mc != null)
            {
                // The subtitle repeats this 0.2 seconds later, using the title's scale as its
                // target.
                delay = 0.2f;
                Scale(mSubTitle_mc, defaultScaleX * 2);
                ScaleTo(mSubTitle_mc, defaultScaleX, time, delay, false, timing)
                    .OnStart(() =>
                    {
                        FadeIn(mSubTitle_mc, time, 0, false, timing);
                    });
            }
        }

        /// <summary>
        /// クラス表示演出
        /// </summary>
        private void ShowClassViewWithEffect()
        {
            // After 0.9 seconds, the class view grows from 30% of its scale over 0.5 seconds. When
            // that tween starts, it fades in over 0.2 seconds and the particle effect and sound
            // begin.
            var delay = 0.9f;
            var time = 0.5f;
            var timing = "easeOutExpo";

            var defaultScaleX = mClassView_mc.scaleX;
            Scale(mClassView_mc, defaultScaleX * 0.3f);
            ScaleTo(mClassView_mc, defaultScaleX, time, delay, false, timing)
                .OnStart(() =>
                {
                    FadeIn(mClassView_mc, 0.2f, 0, false, timing);
                    AddEffect();
                });
        }

        /// <summary>
        /// ポイント演出
        /// </summary>
        private void ShowPoints()
        {
            // All these pieces fade in over 0.2 seconds after 1.7 seconds. mPointBitmap needs no
            // null check because every result type adds it.
            var delay = 1.7f;

            if (mRankingView_mc != null)
            {
                FadeIn(mRankingView_mc, 0.2f, delay, false, "linear");
            }
            FadeIn(mPointBitmap, 0.2f, delay, false, "linear");

            if (mStart_mc != null)
            {
                FadeIn(mStart_mc, 0.2f, delay, false, "linear");
            }
        }
    }
}
