/*
 * Builds the pause menu shown during a battle: effect, BGM and SE toggles, an optional stamp-mute
 * toggle, and give-up and close buttons. The content frame depends on whether the match is PvE,
 * ordinary PvP or class match. Create centres and sizes the menu. Then BuildAsPvP or BuildAsQuest
 * sets the toggle states and adds the caption text. Show attaches the toggles' tap listeners and
 * puts the menu on the stage layer. Close, and Destroy through it, detach those listeners and
 * remove the menu. Show and Close are meant to be called in pairs.
 */
namespace BraleZo.ReversiD.Views
{
    using Assets;
    using Common;
    using Utils;
    using pumpkin.swf;
    using pumpkin.display;
    using pumpkin.text;
    using System;
    using pumpkin.events;
    using UnityEngine;

    #pragma warning disable 618

    /// <summary>
    /// バトル中ポップアップ
    /// </summary>
    public class BattleMenu : MovieClip
    {
        /// <summary>
        /// presenter アニメーション
        /// </summary>
        private readonly ToggleBtn effect;
        
        /// <summary>
        /// BGM 切り替えボタン
        /// </summary>
        private readonly ToggleBtn bgm;

        /// <summary>
        /// SE 切り替えボタン
        /// </summary>
        private readonly ToggleBtn se;

        /// <summary>
        /// Gets スタンプミュートボタン
        /// </summary>
        private readonly ToggleBtnColleague stamp;
        
        /// <summary>
        /// 進捗テキストフィールド
        /// </summary>
        private UnityTTFBitmapTextField progress;

        /// <summary>
        /// BattleMenu のインスタンスを生成します。
        /// </summary>
        /// <param name="asset">表示オブジェクト</param>
        /// <param name="isPvP">対人か?</param>
        /// <param name="pvpType">対戦タイプ</param>
        public BattleMenu(MovieClip asset, bool isPvP, PvPType pvpType)
        {
            asset.mouseEnabled = false;
            this.addChild(asset);

            // folder を指定
            MovieClip f = asset.getChildByName<MovieClip>("cont");
            // Frame 1 is for non-PvP, 3 is for class match, and 2 is for every other PvP type.
            f.gotoAndStop(!isPvP ? 1 : (pvpType != PvPType.CLASS_MATCH ? 2 : 3));

            // effect
            this.effect = new ToggleBtn(f.getChildByName<MovieClip>("btn0"));
            // Each control gets a name so it can be told apart among this menu's children. No tap
            // handler is attached to giveup or close here.
            this.effect.name = "effect";
            this.addChild(this.effect);

            // BGM
            this.bgm = new ToggleBtn(f.getChildByName<MovieClip>("btn1"));
            this.bgm.name = "bgm";
            this.addChild(this.bgm);

            // SE
            this.se = new ToggleBtn(f.getChildByName<MovieClip>("btn2"));
            this.se.name = "se";
            this.addChild(this.se);

            // スタンプミュートボタン
            var stampBtn = f.getChildByName<MovieClip>("toggle_stamp");
            // Not every frame has a stamp toggle. When it is absent, stamp stays null, and every
            // later use checks for that.
            if (stampBtn != null)
            {
                this.stamp = new ToggleBtnColleague(stampBtn);
                this.stamp.name = "stamp";
                this.addChild(this.stamp);
            }

            // 降参
            var giveup = new Btn(f.getChildByName<MovieClip>("giveup"));
            giveup.name = "giveup";
            this.addChild(giveup);

            // 閉じる
            var close = new Btn(f.getChildByName<MovieClip>("close"));
            close.name = "close";
            this.addChild(close);
        }

        /// <summary>
        /// BattleMenu のインスタンスを初期化する
        /// </summary>
        /// <param name="isPvP">対戦ゲーム?</param>
        /// <param name="pvpType">対戦タイプ</param>
        /// <returns>BattleMenu のインスタンス</returns>
        public static BattleMenu Create(bool isPvP, PvPType pvpType)
        {
            var view = new BattleMenu(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_MENU, "battleMenu"), isPvP, pvpType);

            // 位置を中央に設定
            view.x = Screen.width / 2;
            view.y = Screen.height / 2;
            
            // 配置ズレ・サイズ調整
            var s = 1f / (view.height / Screen.height);
            // The scale makes the menu's height 80% of the screen's. For example, a 1500-high menu
            // on a 1200-high screen gives s = 0.8, a final scale of 0.64, and a height of 960. The
            // height is measured at this point, so text added later by the Build methods is not
            // counted.
            view.scaleX = s * 0.8f;
            view.scaleY = s * 0.8f;

            return view;
        }
        
        /// <summary>
        /// 対戦ビューとして初期化する
        /// </summary>
        /// <param name="opponentName">対戦相手の名前</param>
        /// <param name="withEffect">presenter ADの有無</param>
        /// <param name="enabledBGM">BGM再生の有無</param>
        /// <param name="enabledSE">SE再生の有無</param>
        public void BuildAsPvP(string opponentName, bool withEffect, bool enabledBGM, bool enabledSE, bool isMuteStamp, string pvpType = null)
        {
            // These set the toggle frames directly. Value reads back true when a clip is on frame
            // 2.
            this.effect.Value = withEffect;
            this.bgm.Value = enabledBGM;
            this.se.Value = enabledSE;
            if (this.stamp != null)
            {
                //スタンプミュートは有効/無効と逆で考えないとならない
                this.stamp.Value = !isMuteStamp;
            }

            // 対戦相手の名前
            UnityTTFBitmapTextField tfDeffico = ReversidText.CreateTF(FontFace.MODEMIN, 60, ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER);
                // A width of 800 with x at -400 centres the name on the menu's origin, which
                // Create placed at the screen centre.
                tfDeffico.width = 800;
                tfDeffico.height = 120;
                tfDeffico.x = -tfDeffico.width / 2;
                tfDeffico.y = -385;
                tfDeffico.text = opponentName;
                this.addChild(tfDeffico);

                // The match type line is added only for a non-empty string, and it sits above the
                // name at y -555.
                if (!string.IsNullOrEmpty(pvpType))
                {
                    // 対戦タイプ
                    UnityTTFBitmapTextField tfType = ReversidText.CreateTF(FontFace.MODEMIN, 35, ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER, 1.2f, 0f);
                    tfType.width = 800;
                    tfType.height = 100;
                    tfType.x = -tfType.width / 2;
                    tfType.y = -555;
                    tfType.text = pvpType;
                    this.addChild(tfType);
                }
        }

        /// <summary>
        /// クエストビューとして初期化する
        /// </summary>
        /// <param name="enabledBGM">BGM再生の有無</param>
        /// <param name="enabledSE">SE再生の有無</param>
        /// <param name="reqEffect"> presenter ADの有無 </param>
        /// <param name="areaName">エリア名</param>
        /// <param name="stageName">ステージ名</param>
        /// <param name="env">環境種別</param>
        /// <param name="areaID">エリアID</param>
        /// <param name="stageID">ステージID</param>
        public void BuildAsQuest(bool enabledBGM, bool enabledSE, bool reqEffect, string areaName, string stageName, Env env, int areaID, string stageID)
        {
            // Captions are stacked above the centre: area at -558, stage at -496, stage number at
            // -392 and progress at -320, all 800 wide and centred.
            this.bgm.Value = enabledBGM;
            this.se.Value = enabledSE;
            this.effect.Value = reqEffect;

            // エリア名
            UnityTTFBitmapTextField tfArea = ReversidText.CreateTF(FontFace.MODEMIN, 36, ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER);
            tfArea.width = 800;
            tfArea.height = 60;
            tfArea.x = -tfArea.width / 2;
            tfArea.y = -558;
            tfArea.text = areaName;
            this.addChild(tfArea);

            // ステージ名
            UnityTTFBitmapTextField tfStage = ReversidText.CreateTF(FontFace.MODEMIN, 58, ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER, 1.2f, 0f);
            tfStage.width = 800;
            tfStage.height = 100;
            tfStage.x = -tfStage.width / 2;
            tfStage.y = -496;
            tfStage.text = stageName;
            this.addChild(tfStage);
            
            // エリアID・ステージID
            UnityTTFBitmapTextField tfStageNumber = ReversidText.CreateTF(FontFace.MARVERICK, 30, ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER);
            tfStageNumber.width = 800;
            tfStageNumber.height = 400;
            tfStageNumber.x = -tfStage.width / 2;
            tfStageNumber.y = -392;
            // Outside events the text reads, for example, "<env name>  AREA3  STAGE5" for areaID 3
            // and stageID "5", with env printed by its enum name.
            tfStageNumber.text = env == Env.EVENT ? "EVENT STAGE" : String.Format("{0}  AREA{1}  STAGE{2}", env, areaID, stageID);
            this.addChild(tfStageNumber);
            
            // 進捗
            progress = ReversidText.CreateTF(FontFace.MARVERICK, 72, ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER);
            // The progress field is created empty here and is the only place it is assigned.
            // Initialize(int, int) therefore needs BuildAsQuest to have run first.
            progress.width = 800;
            progress.height = 100;
            progress.x = -tfStage.width / 2;
            progress.y = -320;
            this.addChild(progress);
        }


        /// <summary>
        /// 初期化する
        /// </summary>
        public void Initialize()
        {

        }

        /// <summary>
        /// 初期化する
        /// // バトル制限として使うための、バトルIDとTotalのセットでの呼び出し
        /// </summary>
        public void Initialize(int battleId , int battleTotal )
        {

            // For example, battleId 2 and battleTotal 5 show "BATTLE 2/5".
            progress.text = string.Format("BATTLE {0}/{1}" ,battleId ,battleTotal );
            Initialize();
        }

        /// <summary>
        /// 表示する
        /// </summary>
        public void Show()
        {
            // Each Show adds a tap listener to every toggle. The stamp toggle also registers with
            // the touch mediator, so each Show needs a matching Close.
            this.effect.Initialize();
            this.bgm.Initialize();
            this.se.Initialize();
            if (this.stamp != null)
            {
                this.stamp.Initialize();
            }

            // The menu goes onto the STAGE layer through Overlay2DCamera. Close takes it off
            // through UniSWFUtils.
            Overlay2DCamera.AddToDisplayList(this, false, Layer.STAGE);
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        public void Close()
        {
            // Reset drops the toggles' tap listeners, so a later Show does not stack a second
            // handler. For the stamp toggle, Reset also unregisters it from the mediator.
            this.effect.Reset();
            this.bgm.Reset();
            this.se.Reset();

            if (this.stamp != null)
            {
                this.stamp.Reset();
            }

            UniSWFUtils.RemoveFromDisplayList(this);
        }

        /// <summary>
        /// 破棄する
        /// </summary>
        public void Destroy()
        {
            // Destroy is the same as Close. The toggle frames are left as they are.
            this.Close();
        }
    }
}
