/*
 * Extends BonusResultStageEffect for the class-match result screen. BuildResult calls the base
 * Build and hides two clips. It raises the point label and the underbar by 140. It then adds bonus
 * containers to detailView: the win bonus always, the streak bonus only on a win, and on any other
 * result a first-loss panel, but only when the class match's FirstLoseOffset is non-zero. The
 * total bonus is added last. Each container starts at alpha 0 and keeps its number display in a
 * field, so a later routine such as ShowFirstLoseContainer can fade it in and update its number.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.text;

using System.Collections;
using System.Collections.Generic;

using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Views
{
    /// <summary>
    /// バトル結果画面にクラス対抗戦用のリザルトを表示する時に使用する.
    /// </summary>
    public class ClassMatchBonusResultStageEffect : BonusResultStageEffect
    {

        /// <summary> 中継不利補正表示用のフォントディスプレイ </summary>
        protected BitmapFontDisplay firstLoseBonusNumberDisplay;
        /// <summary> 中継不利補正表示用の表示オブジェクトコンテナ </summary>
        protected DisplayObjectContainer fistLoseBonusContainer;

        /// <summary>
        /// Passes the result to the base class. BuildResult checks its own parameter, while
        /// CreateWinBonusContainer reads the base Result.
        /// </summary>
        public ClassMatchBonusResultStageEffect(BattleResult result) : base(result) { }

        /// <summary>
        /// Build(result) runs before anything else. All the steps after it read children of Asset
        /// and add containers to detailView.
        /// </summary>
        public virtual DetailView BuildResult(BattleResult result)
        {
            //----------------
            //親のメソッド呼出
            //----------------
            Build(result);

            //------------------------------------
            //ボーナス勝利/敗北を表示する
            //------------------------------------

            //未使用の"opponentLabel"クリップを非表示にする
            Asset.getChildByName<MovieClip>("diffBonus").visible = false;
            Asset.getChildByName<MovieClip>("opponentLabel").visible = false;

            //位置補正
            MovieClip getPointLabel = Asset.getChildByName<MovieClip>("getPointLabel");
            // The label and the underbar move up by the same 140, so they stay aligned. The shift
            // is relative to their current y, so a second call to BuildResult would move them up
            // 280 in total.
            getPointLabel.y -= 140;

            MovieClip underbar = Asset.getChildByName<MovieClip>("underbar");
            underbar.y -= 140;

            //--------------
            //window.addBonus部分
            //--------------

            //「○pts」を緑色の数値に置き換え、各値を調整する
            CreateWinBonusContainer();

            // Only WIN takes the streak branch. Every other BattleResult value hides the streak
            // clips and may show the first-loss panel.
            if (result == BattleResult.WIN)
            {

                //連勝数ボーナス
                CreateContinuousWinBonusContainer();
            }
            else
            {

                //連勝数ボーナスクリップを非表示にする
                Asset.getChildByName<MovieClip>("continuousWinBonus").visible = false;

                //信長/秀吉クリップを非表示にする
                Asset.getChildByName<MovieClip>("streakChara").visible = false;

                //初戦敗北時のボーナス表示用コンテナ作成
                if (PvP.Instance.ClassMatchRegistProxy.ClassMatch.FirstLoseOffset != 0)
                {
                    //表示
                    MovieClip firstLoseMovieClip = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR,
                                                                              "ClassMatchBonus");
                    // The first-loss clip is made fresh from the BATTLE_CLEAR linkage. Its number
                    // is put at (320, 160), the same place the streak number uses. The streak
                    // container is only built on a win, so the two never appear together.
                    detailView.addChild(firstLoseMovieClip);
                    firstLoseMovieClip.x = -197.5f;
                    firstLoseMovieClip.y = 151;
                    //フォント作成
                    CreateFirstLoseBonusContainer();
                }
            }

            //バトルボーナス
            CreateTotalBonusContainer();

            // The containers are returned still at alpha 0; later routines fade them in.
            return detailView;
        }

        /// <summary>
        /// 勝利ボーナス表示用のコンテナ作成
        /// </summary>
        protected virtual void CreateWinBonusContainer()
        {
            //領域
            winContainer = new DisplayObjectContainer();
            // Starts at alpha 0, so nothing shows until a later tween raises it.
            winContainer.alpha = 0;

            BitmapFontDisplay numberDisplay;
            //ビットマップフォントランク
            DisplayObjectContainer scoreContainer = BuildRank(out numberDisplay, Align.RIGHT);
            winContainer.addChild(scoreContainer);
            scoreContainer.x = 320;
            scoreContainer.y = 20;
            //結果キャラクラブ
            MovieClip resultCharMc = Asset.getChildByName<MovieClip>("resultChar");
            // Frame 1 is used for a WIN and frame 2 for any other result.
            resultCharMc.gotoAndStop((Result == BattleResult.WIN) ? 1 : 2);
            // resultChar is moved from Asset into winContainer, so it fades together with the
            // container.
            winContainer.addChild(resultCharMc);

            winBonusNumberDisplay = numberDisplay;

            //表示
            detailView.addChild(winContainer);
        }

        /// <summary>
        /// 連勝数ボーナス表示用コンテナ作成.
        /// </summary>
        protected void CreateContinuousWinBonusContainer()
        {

            //領域
            continuousWinContainer = new DisplayObjectContainer();
            continuousWinContainer.alpha = 0;

            BitmapFontDisplay numberDisplay;
            DisplayObjectContainer numberContainer = BuildRank(out numberDisplay);
            continuousWinContainer.addChild(numberContainer);
            numberContainer.x = 320;
            numberContainer.y = 160;

            //連勝アニキャラ
            MovieClip streakCharaMc = Asset.getChildByName<MovieClip>("streakChara");
            if (streakCharaMc != null)
            {
                // The streak count is applied only when the asset has a streakChara clip. The
                // number container is built either way.
                ContinuousWin(MainBattleBridge.ContinuousWinCount(), continuousWinContainer, streakCharaMc, 0.5f);
            }

            continuousWinBonusNumberDisplay = numberDisplay;

            //表示
            detailView.addChild(continuousWinContainer);
        }

        /// <summary>
        /// バトルボーナス表示用コンテナ作成
        /// </summary>
        protected virtual void CreateTotalBonusContainer()
        {

            //領域
            totalBonusContainer = new DisplayObjectContainer();
            totalBonusContainer.alpha = 0;

            BitmapFontDisplay numberDisplay;
            // Only this bonus uses scale 0.8 and sits lower, at (300, 360). The other numbers use
            // the default scale.
            DisplayObjectContainer numberContainer = BuildRank(out numberDisplay, scale:0.8f);
            totalBonusContainer.addChild(numberContainer);
            numberContainer.x = 300;
            numberContainer.y = 360;
            totalBonusNumberDisplay = numberDisplay;

            //表示
            detailView.addChild(totalBonusContainer);
        }

        /// <summary>
        /// クラス対抗戦では初戦敗北時のボーナス表示用コンテナ作成.
        /// </summary>
        protected void CreateFirstLoseBonusContainer()
        {
            //領域
            fistLoseBonusContainer = new DisplayObjectContainer();
            fistLoseBonusContainer.alpha = 0;

            BitmapFontDisplay numberDisplay;
            // Uses the same (320, 160) offset as the streak number, which is not built when this
            // container is.
            DisplayObjectContainer numberContainer = BuildRank(out numberDisplay);
            fistLoseBonusContainer.addChild(numberContainer);
            numberContainer.x = 320;
            numberContainer.y = 160;
            firstLoseBonusNumberDisplay = numberDisplay;

            //表示
            detailView.addChild(fistLoseBonusContainer);
        }

        /// <summary>
        /// クラス対抗戦では初戦敗北時のボーナス表示用コンテナ表示
        /// </summary>
        /// <returns>The first lose container.</returns>
        /// <param name="bonus">Bonus.</param>
        public IEnumerator ShowFirstLoseContainer(int bonus)
        {
            // Requires CreateFirstLoseBonusContainer to have run, which only happens on a non-win
            // with a non-zero FirstLoseOffset. It fades the container in with easeOutBack while
            // UpdatePoint updates its number to the bonus, both at the same time.
            return Routine2.Parallel(
                    Tween.Create(0, 1, 0.3f, 0, Easing.easeOutBack)
                    .OnStart(() => { fistLoseBonusContainer.visible = true; })
                    .OnUpdate((v) => { fistLoseBonusContainer.alpha = v; })
                    .ToRoutine(),
                    UpdatePoint(firstLoseBonusNumberDisplay, bonus));
        }
    }
}
