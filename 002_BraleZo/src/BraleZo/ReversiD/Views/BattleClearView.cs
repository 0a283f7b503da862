/*
 * Builds and runs the end-of-battle popup for a win or a loss. The constructor wires the child
 * views (header, exp, rank-up, rewards, buttons, retry-prohibited label) out of one SWF clip. It
 * hides the popup and defers every position that needs stage coordinates to ADDED_TO_STAGE
 * handlers. Show then returns one serial routine chosen by three cases: a loss with retry
 * prohibited, a max-rank player, or the normal exp and rank-up flow. CLEAR is folded into WIN at
 * the start, so every later check only distinguishes WIN from other results.
 */
namespace BraleZo.ReversiD.Views
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using Common;
    using Meta;
    using Assets;
    using Utils;
    using pumpkin.swf;
    using pumpkin.events;
    using pumpkin.display;
    using pumpkin.text;
    using UnityEngine;
    #pragma warning disable 618

    /// <summary>
    /// バトルクリアした時のポップアップ
    /// </summary>
    public class BattleClearView : DisplayObjectContainer, IDisplay
    {
        /// <summary>
        /// ランクアップビュー
        /// </summary>
        private readonly Rankup rankupView;
        
        /// <summary>
        /// Gets ランクアップ情報
        /// </summary>
        private readonly RankUpInfo RankUpInfo;
        
        /// <summary>
        /// 経験値ビュー
        /// </summary>
        private ExpView expView;        
        
        /// <summary>
        /// 報酬ビュー
        /// </summary>
        private RewardView rewardView;
        
        /// <summary>
        /// 結果
        /// </summary>
        private BattleResult Result;
        
        /// <summary>
        /// ボタンコンポーネント
        /// </summary>
        private ClearButtons btns;
        
        /// <summary>
        /// 表示ルーチン
        /// </summary>
        private Routine2 showRoutine;
        
        /// <summary>
        /// 各オブジェクトの配置可能領域
        /// </summary>
        private Rect range;

        /// <summary>
        /// リトライを許可 or 禁止
        /// </summary>
        private bool IsRetryEnable;

        /// <summary>
        /// 初回プレイかどうか
        /// </summary>
        private bool IsFirstPlay;
        
        /// <summary>
        /// リトライ禁止ラベル
        /// </summary>
        private MovieClip ExhibitRetryLabel;

        /// <summary>
        /// BattleClearView のインスタンスを初期化します。
        /// </summary>
        /// <param name="asset">UniSWFオブジェクト</param>
        /// <param name="result">バトル結果</param>
        /// <param name="isRetryEnable">リトライを許可 or 禁止</param>
        /// <param name="isEvent">イベント:true or クエスト:false</param>
        /// <param name="rewards">報酬リスト</param>
        /// <param name="fstTmRewards">報酬リスト</param>
        /// <param name="rankup">ランクアップ情報</param>
        /// <param name="headerLabel">ヘッダー文言</param>
        public BattleClearView(MovieClip asset, BattleResult result, bool isFirstPlay, bool isRetryEnable, bool isEvent, List<Reward> rewards, List<Reward> fstTmRewards, RankUpInfo rankup, string headerLabel)
        {
            // Clear は Win として扱う
            result = result == BattleResult.CLEAR ? BattleResult.WIN : result;

            asset.mouseEnabled = false;
            this.addChild(asset);

            // Result and IsRetryEnable must be stored before IsProhibitedRetry is read below for
            // the buttons and the retry label, because that property reads both fields.
            this.Result = result;
            this.RankUpInfo = rankup;
            this.IsFirstPlay = isFirstPlay;
            this.IsRetryEnable = isRetryEnable;
            
            // The design width is 1024, so a 2048-pixel-wide screen gives scale 2 and a 768-pixel
            // one gives 0.75.
            var scale = Screen.width / 1024f;
            
            // ウィンドウのデザイン
            var bg = asset.getChildByName<MovieClip>("bg");
            // The background is stretched to the raw screen size rather than scaled by scale, so
            // it always covers the whole screen.
            bg.width = Screen.width;
            bg.height = Screen.height;
            bg.mouseEnabled = false;

            // ヘッダー部分は常に同じとし、中身を変える方式
            var header = asset.getChildByName<MovieClip>("header");
            // The header frame is picked by the integer value of result after the CLEAR-to-WIN
            // mapping, so CLEAR and WIN show the same frame.
            header.gotoAndStop((int)result);
            header.scaleX = header.scaleY = scale;
            header.x = Screen.width / 2;
            header.mouseEnabled = false;

            // header内の文字
            var header_label = ReversidText.CreateShadowText(
                FontFace.MODEMIN,
                36,
                result != BattleResult.WIN ? ReversidColor.FACEMODAL : ReversidColor.ARTICLE_TITLE,
                ReversidColor.PURE_BLACK,
                headerLabel,
                TextFieldAlign.CENTER,
                3);
            // The label's y is in the header's own coordinates, so it moves and scales with the
            // header.
            header_label.y = 325;
            header.addChild(header_label);

            // 経験値部分
            this.expView = new ExpView(asset.getChildByName<MovieClip>("exp"));
            // The exp view is centred between the header's bottom edge and the screen's bottom
            // edge. For example, a header bottom at 300 and a local screen bottom at 1000 give y =
            // 300 + 700 / 2 = 650. This needs globalToLocal, which only makes sense once the popup
            // is on stage.
            this.addEventListener(CEvent.ADDED_TO_STAGE, e =>
            {
                this.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                
                // 経験値ビューをヘッダー下端と画面下端の中間に配置するため、画面下端のローカル座標を計算
                var global = new Vector2(0, Screen.height);
                global = this.globalToLocal(global);
                
                var g = header.y + header.height;
                this.expView.y = g + (global.y - g) / 2;
            });

            // ランクアップ
            this.rankupView = new Rankup(asset.getChildByName<MovieClip>("rankup"));

            // 各ボタン
            this.btns = new ClearButtons(asset.getChildByName<MovieClip>("btn"), this.IsProhibitedRetry ? BattleResult.WIN : result, isEvent);
            // The buttons above are built with WIN in place of the real result when retry is
            // prohibited after a loss, so they show the win set of buttons.
            this.ScaleAndCenter(this.btns, scale);

            // 報酬一覧
            this.rewardView = new RewardView(asset.getChildByName<MovieClip>("cont"), result, isFirstPlay, rewards, fstTmRewards);
            this.ScaleAndCenter(this.rewardView, scale);

            // Layout runs first because GuideY is read right after it. The reward area spans from
            // the header guide's global y down to the buttons' guide, inset 40 * fluidScale on
            // each side. With a width of 1080 and fluidScale 1, it starts at x 40 and is 1000
            // wide.
            this.addEventListener(CEvent.ADDED_TO_STAGE, e =>
            {
                this.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                
                this.btns.Layout();
                
                // 各部位の境界線の間に起き収める
                var guide = header.getChildByName("guide");
                var guideY = header.localToGlobal(new Vector2(0, guide.y)).y;
                var btnY = this.btns.GuideY.y;
                this.range = new Rect(40 * UniSWFUtils.fluidScale, guideY, Screen.width - 80 * UniSWFUtils.fluidScale, btnY - guideY);
                UniSWFUtils.FitToRange(this.range, this.rewardView, FitType.AUTO);

                // The reward view is placed at the vertical middle of range, converted from global
                // to this container's local coordinates.
                this.rewardView.y = this.globalToLocal(new Vector2(0, this.range.height / 2 + guideY)).y;
            });

            // リトライ禁止ラベル
            ExhibitRetryLabel = asset.getChildByName<MovieClip>("prohibit_retry_label");
            // The label is hidden by default whenever the clip has one. It is shown only in the
            // prohibited-retry case below.
            if(ExhibitRetryLabel != null)
            {
                ExhibitRetryLabel.visible = false;
            }
            if (this.IsProhibitedRetry)
            {
                ExhibitRetryLabel.visible = true;
                this.addEventListener(CEvent.ADDED_TO_STAGE, e =>
                {
                    this.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                    
                    // 各部位の境界線の間に起き収める
                    var guide = header.getChildByName("guide");
                    // Here the guide y is converted by multiplying by fluidScale instead of
                    // localToGlobal. It is then raised by a buffer of -30 * fluidScale.
                    var guideY = guide.y * UniSWFUtils.fluidScale;
                    var btnY = this.btns.GuideY.y;
                    
                    var buffer = -30 * UniSWFUtils.fluidScale;
                    var labelRange = new Rect(0, guideY + buffer, Screen.width, btnY - guideY);
                    ExhibitRetryLabel.scaleX = ExhibitRetryLabel.scaleY = scale;
                    ExhibitRetryLabel.x = Screen.width / 2;
                    // The label sits at the middle of labelRange. With guideY 300, btnY 900 and
                    // fluidScale 1, y = 270 + 600 / 2 = 570.
                    ExhibitRetryLabel.y = labelRange.y + labelRange.height / 2;
                    
                    this.addChild(ExhibitRetryLabel);
                });
                
            }

            // Only a win, including a former CLEAR, keeps the exp and rank-up views. Any other
            // result takes them off the display list.
            if (result == BattleResult.WIN)
            {
                this.addChild(this.expView);
                this.ScaleAndCenter(this.expView, scale);
                this.addChild(this.rankupView);
                this.rankupView.addEventListener(CEvent.ADDED_TO_STAGE, e =>
                {
                    // The placement reads this.range, which is filled by the layout handler above,
                    // so it depends on that handler having already run.
                    this.rankupView.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                    // ランクアップの縮尺の計算
                    var rewardHeight = this.range.height;
                    var size = 820 * UniSWFUtils.fluidScale;
                    // With range height 600 and fluidScale 1, size is 820, so s = 600 / 820 ≈ 0.73
                    // and buffer = max(20, -110) = 20. With height 1000, s is 1 and buffer is 90.
                    // The view is then centred horizontally at range.y + buffer.
                    var s = rewardHeight < size ? rewardHeight / size : 1;
                    var buffer = Mathf.Max(20, (rewardHeight - size) / 2);
                    var guideY2 = this.range.y;
                    var sc2 = this.globalToLocal(new Vector2(Screen.width / 2, guideY2 + buffer));
                    this.rankupView.x = sc2.x;
                    this.rankupView.y = sc2.y;
                    this.rankupView.scaleX = this.rankupView.scaleY = s * scale;

                });
            }
            else
            {
                // Lose はランクアップを行わない
                UniSWFUtils.RemoveFromDisplayList(this.expView);
                UniSWFUtils.RemoveFromDisplayList(this.rankupView);
            }

            // The reward view and buttons are added after the other children, so they come later
            // in the child order.
            this.addChild(this.rewardView);
            this.addChild(this.btns);

            // 最初に表示しないように
            this.visible = false;
        }

        /// <summary>
        /// BattleClearView のインスタンスを生成します。
        /// </summary>
        /// <param name="result">バトル結果</param>
        /// <param name="isRetryEnable">リトライを許可 or 禁止</param>
        /// <param name="isEvent">イベント:true or クエスト:false</param>
        /// <param name="rewards">報酬リスト</param>
        /// <param name="fstTmRewards">初回クリア報酬リスト</param>
        /// <param name="rankup">ランクアップ情報</param>
        /// <param name="headerLabel">ヘッダー文言</param>
        /// <returns>BattleClearView のインスタンス</returns>
        public static BattleClearView Create(BattleResult result, bool isFirstPlay, bool isRetryEnable, bool isEvent, List<Reward> rewards, List<Reward> fstTmRewards, RankUpInfo rankup, string headerLabel)
        {
            // The popup is built from the linked SWF clip and put on the overlay layer right away.
            // It stays invisible until Show's fade starts.
            var view = new BattleClearView(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "battleClear"), result, isFirstPlay ,isRetryEnable, isEvent, rewards, fstTmRewards, rankup, headerLabel);
            UniSWFUtils.AddToDisplayList(view, false, Layer.OVERLAY);
            return view;
        }

        /// <summary>
        /// 破棄する
        /// </summary>
        public void Destroy()
        {
            // Only the buttons and reward view get their own Destroy. btns is nulled afterwards.
            UniSWFUtils.RemoveFromDisplayList(this);

            if (this.btns != null)
            {
                this.btns.Destroy();
            }

            this.btns = null;

            if (this.rewardView != null)
            {
                this.rewardView.Destroy();
            }
        }

        /// <summary>
        /// Gets 初回クリア報酬ラベルのグローバル座標を取得する
        /// </summary>
        public Vector2 FstTimeRewardLabelGlobalLoc
        {
            get
            {
                // Returns Vector2.zero when there is no reward view or no excellent clip.
                // Otherwise it converts that clip's position from reward-view coordinates to
                // global.
                if (this.rewardView == null)
                {
                    return Vector2.zero;
                }
                MovieClip o = this.rewardView.excellent;
                return o != null ? this.rewardView.localToGlobal(new Vector2(o.x, o.y)) : Vector2.zero;
            }
        }

        /// <summary>
        /// 拡大率を反映し、配置します。
        /// </summary>
        /// <param name="d">表示オブジェクト</param>
        /// <param name="s">拡大率</param>
        private void ScaleAndCenter(DisplayObject d, float s)
        {
            // Every child starts centred on the screen at the shared scale. Several are
            // repositioned later by the stage handlers.
            d.scaleX = d.scaleY = s;
            d.x = Screen.width / 2;
            d.y = Screen.height / 2;
        }

        /// <summary>
        /// 表示ルーチン
        /// </summary>
        /// <returns>Routine</returns>
        public IEnumerator Show()
        {
            // In the prohibited-retry case there are no exp, rank-up or reward animations: only
            // the fade, the label and the buttons.
            if (this.IsProhibitedRetry)
            {
                this.showRoutine = Routine2.Serial(
                    this.ShowContainer(),
                    this.ShowExhibitRetryLabel(),
                    this.btns.Show());
            }
            else if(this.RankUpInfo != null && this.RankUpInfo.IsMaxRank)
            {
                // 経験値表示
                this.removeChild(this.expView);

                // At max rank the exp view was just removed, and the exp and rank-up steps are
                // skipped. Lazy defers calling rewardView.Show until its turn, after Build has
                // finished.
                this.showRoutine = Routine2.Serial(
                    this.ShowContainer(),
                    this.rewardView.Build(),
                    Routine2.Lazy(this.rewardView.Show),
                    this.btns.Show());
            }
            else
            {
                // In the normal path, ShowExpView and ShowRankUpView return empty routines for
                // non-wins, so a loss goes straight from the fade to the rewards.
                this.showRoutine = Routine2.Serial(
                this.ShowContainer(),
                this.ShowExpView(),
                this.ShowRankUpView(),
                this.rewardView.Build(),
                Routine2.Lazy(this.rewardView.Show),
                this.btns.Show());
            }
            // The chosen routine is also kept in showRoutine.
            return this.showRoutine;
        }

        /// <summary>
        /// 非表示ルーチン
        /// </summary>
        /// <returns>Routine</returns>
        public IEnumerator Hide()
        {
            // Hiding does nothing but wait one frame.
            yield return null;
        }

        /// <summary>
        /// 全体コンテナAI表示処理
        /// </summary>
        /// <returns>Routine</returns>
        private IEnumerator ShowContainer()
        {
            // The fade goes from alpha 0 to 1 over 0.4 seconds. OnStart makes the popup visible,
            // since the constructor hid it, and zeroes alpha first so it does not flash at full
            // opacity.
            return Tween.Create(0, 1, .4f, 0, Easing.easeInOutExpo)
                .OnStart(() =>
                {
                    this.visible = true;
                    this.alpha = 0;
                })
                .OnUpdate(v => this.alpha = v)
                .ToRoutine();
        }

        /// <summary>
        /// 経験値UI表示処理
        /// </summary>
        /// <returns>Routine</returns>
        private IEnumerator ShowExpView()
        {
            // The exp animation is only for wins.
            if (this.Result != BattleResult.WIN)
            {
                return Routine2.Empty();
            }

            // The exp view is hidden at the end, so it is gone before the rank-up view plays.
            return Routine2.Serial(
                this.expView.Build(),
                this.expView.ExpTask(this.RankUpInfo, true),
                this.expView.Hide());
        }

        /// <summary>
        /// ランクアップ表示処理
        /// </summary>
        /// <returns>Routine</returns>
        private IEnumerator ShowRankUpView()
        {
            // The rank-up animation plays only for a win in which DidRankUp is set.
            if (this.Result != BattleResult.WIN || !this.RankUpInfo.DidRankUp)
            {
                return Routine2.Empty();
            }

            // Build takes RankUpInfo before Show. ExecTask runs between Show and Hide.
            return Routine2.Serial(
                this.rankupView.Build(this.RankUpInfo),
                this.rankupView.Show(),
                this.rankupView.ExecTask(true),
                this.rankupView.Hide());
        }

        /// <summary>
        /// リトライ禁止ラベル表示処理
        /// </summary>
        /// <returns>Routine</returns>
        private IEnumerator ShowExhibitRetryLabel()
        {
            // Wrapped as a routine so that showing the label becomes one step of the serial
            // sequence, between the fade and the buttons.
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    if(ExhibitRetryLabel != null)
                    {
                        ExhibitRetryLabel.visible = true;
                    }
                })
                );
        }

        /// <summary>
        /// Gets 敗北で且つリトライを禁止するかどうか
        /// </summary>
        private bool IsProhibitedRetry
        {
            get
            {
                // True only for a LOSE with retry disabled. A CLEAR has already become WIN, so it
                // never counts.
                return !this.IsRetryEnable && this.Result == BattleResult.LOSE;
            }
        }
    }
}
