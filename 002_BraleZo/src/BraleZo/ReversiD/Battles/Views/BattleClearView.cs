/*
 * Builds and plays the battle result screen from a SWF movie clip. The constructor attaches the
 * header, experience, rank-up, reward and button views and scales them to the screen width. It
 * defers the layout that needs global coordinates to ADDED_TO_STAGE handlers, which run once
 * Create adds the view to the overlay layer. The view starts hidden. Show then returns one serial
 * routine whose steps depend on whether retry is prohibited and whether the player is at the
 * maximum rank. Destroy releases the bridge-created background and navigation bar and the child
 * views.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Meta;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

namespace BraleZo.ReversiD.Battles.Views
{
    public class BattleClearView : DisplayObjectContainer, IDisplay
    {
        private readonly Rankup rankupView;
        private readonly RankUpInfo RankUpInfo;

        ExpView expView;
        RewardView rewardView;
        readonly BattleResult Result;
        ClearButtons btns;
        Routine2 showRoutine;
        Rect range;

        public BattleClearView(MovieClip asset, BattleResult result, bool isFirstPlay, bool isRetryEnable, bool isEvent, List<Reward> rewards, List<Reward> fstTmRewards, RankUpInfo rankup, string headerLabel)
        {
            // A CLEAR result is folded into WIN. From here on, the header frame, the WIN checks
            // and IsProhibitedRetry all treat a clear as a win.
            result = result == BattleResult.CLEAR ? BattleResult.WIN : result;

            asset.mouseEnabled = false;
            this.addChild(asset);

            // Result and IsRetryEnable must be set before the buttons are built below, because
            // IsProhibitedRetry reads both.
            this.Result = result;
            RankUpInfo = rankup;
            IsRetryEnable = isRetryEnable;

            // Scales against a 1024-pixel-wide layout. A 2048-pixel screen gives 2, and 768 gives
            // 0.75.
            var scale = Screen.width/1024f;

            nav = MainBattleBridge.CreateQuestNavigationBar("対戦結果",isEvent);
            asset.addChildAt(nav, 0);

            bg = MainBattleBridge.CreateCommonBG(false);
            asset.addChildAt(bg, 0);

            var header = asset.getChildByName<MovieClip>("header");
            // The header frame is chosen by the integer value of the result.
            header.gotoAndStop((int)result);
            header.scaleY = header.scaleX = scale;
            header.x = Screen.width / 2;
            header.mouseEnabled = false;

            var label = ReversidText.CreateShadowText(FontFace.MODEMIN, 36,
                                                      result == BattleResult.WIN ? ReversidColor.WIN_WHITE : ReversidColor.WIN_WHITE,
                                                      ReversidColor.PURE_BLACK,
                headerLabel, TextFieldAlign.CENTER, 3, 0.8f, 2);

            label.y = 325f;
            header.addChild(label);

            expView = new ExpView(asset.getChildByName<MovieClip>("exp"));
            // Unregisters ADDED_TO_STAGE listeners before laying out, so a later re-add does not
            // run the layout again.
            addEventListener(CEvent.ADDED_TO_STAGE, e => {
                removeAllEventListeners(CEvent.ADDED_TO_STAGE);

                var under = new Vector2(0, Screen.height);
                under = globalToLocal(under);
                var guideY = header.y + header.height;

                // Centres the experience view between the header's bottom edge and the screen
                // bottom in local coordinates. For example, a guideY of 400 and an under.y of 1000
                // give 700.
                expView.y = guideY + (under.y - guideY) / 2;
            });


            rankupView = new Rankup(asset.getChildByName<MovieClip>("rankup"));

            //　ボタンサイズ
            btns = new ClearButtons(asset.getChildByName<MovieClip>("btn"), IsProhibitedRetry ? BattleResult.WIN : result, isEvent);

            ScaleAndCenter(btns, scale);

            //　報酬
            rewardView = new RewardView(asset.getChildByName<MovieClip>("cont"), result, isFirstPlay, rewards, fstTmRewards);
            ScaleAndCenter(rewardView, scale);

            addEventListener(CEvent.ADDED_TO_STAGE, e => {
                removeAllEventListeners(CEvent.ADDED_TO_STAGE);

                // 報酬領域は guide ~ btns の guideとする
                btns.Layout();

                var lineGlobalY = header.localToGlobal(new Vector2(0, header.getChildByName("guide").y)).y;
                var btnsGlobalY = btns.GuideY.y;
                var top = lineGlobalY;
                var bottom = btnsGlobalY;
                // The reward area runs from the header's guide line down to the buttons' guide, in
                // global coordinates, with a 40×fluidScale margin on each side. btns.Layout() runs
                // first so that GuideY is already positioned.
                range = new Rect(40 * UniSWFUtils.fluidScale, top, Screen.width - 80 * UniSWFUtils.fluidScale, bottom - top);
                UniSWFUtils.FitToRange(range, rewardView, FitType.AUTO);
                // Centres the reward view vertically within range, converting the global midpoint
                // to local coordinates.
                rewardView.y = this.globalToLocal(new Vector2(0, range.height / 2f + top)).y;
            });


            ExhibitRetryLabel = asset.getChildByName<MovieClip>("prohibit_retry_label");
            if (ExhibitRetryLabel != null)
                ExhibitRetryLabel.visible = false;

            if (IsProhibitedRetry) {
                ExhibitRetryLabel.visible = true;

                addEventListener(CEvent.ADDED_TO_STAGE, e => {
                    removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                    var top = header.getChildByName("guide").y * UniSWFUtils.fluidScale;
                    var bottom = btns.GuideY.y;
                    var offset = -30 * UniSWFUtils.fluidScale;
                    // The retry-prohibited label is centred in the band from the header guide,
                    // raised by 30×fluidScale, down to the button guide. It is then re-added so it
                    // draws above the children added earlier.
                    Rect r = new Rect(0, top + offset, Screen.width, bottom - top);

                    ExhibitRetryLabel.scaleY = ExhibitRetryLabel.scaleX = scale;
                    ExhibitRetryLabel.x = Screen.width / 2;
                    ExhibitRetryLabel.y = r.y + r.height / 2;
                    addChild(ExhibitRetryLabel);
                });
            }

            if (result == BattleResult.WIN) {
                this.addChild(expView);
                ScaleAndCenter(expView, scale);
                this.addChild(rankupView);

                // Sizes the rank-up view to fit range. That means it depends on range already
                // having been set by the reward layout handler above.
                rankupView.addEventListener(CEvent.ADDED_TO_STAGE, (CEvent e) => {
                    rankupView.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                    var availableHeight = range.height;
                    var requireHeight = 820f * UniSWFUtils.fluidScale;
                    // Shrinks the view only when space is short. For example, 410 available
                    // against 820 required gives s = 0.5. A larger area keeps s = 1.
                    var s = availableHeight < requireHeight ? availableHeight / requireHeight : 1;
                    var offset = Mathf.Max(20, (availableHeight - requireHeight) / 2);
                    var top = range.y;

                    var rows = rankupView.SetRankUpItemCount(RankUpInfo);
                    // The upward shift grows with the number of rank-up rows. With 2 rows, s = 1
                    // and scale = 1, it is 52.5×2 + 87.5 = 192.5.
                    var erza = (52.5f * rows + 87.5f) * s * scale;

                    rankupView.scaleY = rankupView.scaleX = s * scale;
                    var y = (Screen.height + top - rankupView.height) / 2 - erza;

                    var pos = this.globalToLocal(new Vector2(Screen.width / 2, y));

                    rankupView.x = pos.x;
                    rankupView.y = pos.y;
                });
            }
            else {
                // The experience and rank-up views are only used on a win.
                UniSWFUtils.RemoveFromDisplayList(expView);
                UniSWFUtils.RemoveFromDisplayList(rankupView);
            }

            this.addChild(rewardView);
            this.addChild(btns);

            // Stays invisible until ShowContainer fades it in.
            this.visible = false;
        }

        static public BattleClearView Create(BattleResult result, bool isFirstPlay, bool isRetryEnable, bool isEvent, List<Reward> rewards, List<Reward> fstTmRewards, RankUpInfo rankup, string headerLabel)
        {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "battleClear");
            var v = new BattleClearView(asset, result, isFirstPlay, isRetryEnable, isEvent, rewards, fstTmRewards, rankup, headerLabel);

            // Adding the view to the overlay layer is what fires the ADDED_TO_STAGE layout
            // handlers registered in the constructor.
            UniSWFUtils.AddToDisplayList(v, false, BraleZo.ReversiD.Utils.Layer.OVERLAY);
            return v;
        }

        public void Destroy()
        {
            UniSWFUtils.RemoveFromDisplayList(this);

            // bg, nav and btns are set to null after release, so a second Destroy call skips them.
            if (bg != null)
            {
                MainBattleBridge.DestroyAppDisplayObjectContainer(bg);
            }
            bg = null;

            if (nav != null)
            {
                MainBattleBridge.DestroyAppDisplayObjectContainer(nav);
            }
            nav = null;

            if (btns != null) btns.Destroy();
            btns = null;

            if (rewardView != null) rewardView.Destroy();
        }

        /// <summary>
        /// The global position of the reward view's excellent element. It is Vector2.zero when the
        /// reward view or that element is absent.
        /// </summary>
        public Vector2 FstTimeRewardLabelGlobalLoc => rewardView != null && rewardView.excellent != null ? rewardView.localToGlobal(new Vector2(rewardView.excellent.x, rewardView.excellent.y)) : Vector2.zero;

        /// <summary>
        /// Applies a uniform scale and places the object at the screen centre. The stage handlers
        /// later override y for the experience and reward views.
        /// </summary>
        private void ScaleAndCenter(DisplayObject d, float s)
        {
            d.scaleX = d.scaleY = s;
            d.x = Screen.width / 2;
            d.y = Screen.height / 2;
        }

        public IEnumerator Show()
        {
            // With retry prohibited, no experience, rank-up or reward steps play: only the
            // fade-in, the label and the buttons.
            if (IsProhibitedRetry) {
                showRoutine = Routine2.Serial(
                    ShowContainer(),
                    ShowExhibitRetryLabel(),
                    btns.Show()
                    );
            }
            else if (RankUpInfo != null && RankUpInfo.IsMaxRank) {
                // At maximum rank, the experience view is removed and the experience and rank-up
                // steps are skipped.
                removeChild(expView);
                showRoutine = Routine2.Serial(
                    ShowContainer(),
                    rewardView.Build(),
                    Routine2.Lazy(rewardView.Show),
                    btns.Show()
                    );
            }
            else {
                showRoutine = Routine2.Serial(
                    ShowContainer(),
                    ShowExpView(),
                    ShowRankUpView(),
                    rewardView.Build(),
                    Routine2.Lazy(rewardView.Show),
                    btns.Show()
                    );
            }

            return showRoutine;
        }

        public IEnumerator Hide()
        {
            // Yields a single frame and does nothing else.
            yield return null;
        }

        IEnumerator ShowContainer()
        {
            // Fades alpha from 0 to 1 over 0.4 seconds. OnStart makes the view visible with alpha
            // 0 first, so nothing flashes at full opacity.
            return Tween.Create(0, 1, 0.4f, 0, Easing.easeInOutExpo)
                .OnStart(() => {
                    visible = true;
                    alpha = 0;
                })
                .OnUpdate(v => {
                    alpha = v;
                })
                .ToRoutine();
        }

        IEnumerator ShowExpView()
        {
            // A non-win result gets an empty routine, so the serial sequence in Show still
            // advances.
            if (Result != BattleResult.WIN) return Routine2.Empty();

            return Routine2.Serial(
                expView.Build(),
                expView.ExpTask(RankUpInfo, true),
                expView.Hide()
                );
        }

        IEnumerator ShowRankUpView()
        {
            // Plays only for a win that actually ranked up.
            if (Result != BattleResult.WIN || !RankUpInfo.DidRankUp) return Routine2.Empty();

            return Routine2.Serial(
                rankupView.Build(RankUpInfo),
                rankupView.Show(),
                rankupView.ExecTask(true),
                rankupView.Hide()
                );
        }

        IEnumerator ShowExhibitRetryLabel()
        {
            return Routine2.Serial(
                Routine2.Func(() => { if (ExhibitRetryLabel != null) ExhibitRetryLabel.visible = true; })
                );
        }

        bool IsRetryEnable;
        /// <summary>
        /// Retry is prohibited only for a LOSE with retry disabled. A win, including a converted
        /// CLEAR, never prohibits it.
        /// </summary>
        bool IsProhibitedRetry => !IsRetryEnable && Result == BattleResult.LOSE;
        MovieClip ExhibitRetryLabel;

        DisplayObjectContainer bg;
        DisplayObjectContainer nav;
    }
}
