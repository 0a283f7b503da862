/*
 * A list row for one battle stage, showing its name, number, stamina cost, battle count,
 * background and battle flag. The constructor picks the quest or event asset, adds each element,
 * then wraps the asset in a button that triggers selection. The stage name is a drop-shadow text
 * view taken from a static pool shared by every instance; Destroy returns it to that pool instead
 * of destroying it. Update fills the row from the stage and its area. IsTooShortStamina tints the
 * name with the button's disabled colour.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.text;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    /// <summary>
    /// バトルステージのセルです。
    /// 列挙型「BattleAreaType」の値により、イベントまたはクエストのバトルステージセルを生成できます。
    /// 
    /// 説明
    /// mAsset_mc/mName_mc/mStageNo_mc/mStamina_txt/mBattleCount_txt
    /// 
    /// 名称の付け方
    /// _mc は動画クリップ
    /// _txt はテキストフィールド
    /// </summary>
	public class BattleStageCell : AbstractCell
    {
        // 属性
        private bool mTooShortStamina;  // スタミナが足りない場合は、プレイボタンがグレーアウトする

        // 表示
        private UIShiftDownButton mButton;
        private DisplayObjectContainer mName_mc;
        private BitmapText mStageNo_mc;
        private BitmapFontDisplay mStamina_txt;
        private BitmapFontDisplay mBattleCount_txt;
        private MovieClip mBase_mc;
        private BattleFlagIconView mBattleFlagIconView;

        // イベントステージ用のCell

        public BattleStageCell() : this(BattleAreaType.EVENT, null)
        {
        }

        public BattleStageCell(BattleAreaType battleAreaType, Action<ITableCell> selectCallback)
            : base(selectCallback)
        {
            AddChildren(battleAreaType);
            InitButton();
        }

        /// <summary>
        /// スタミナが足りない場合はプレイボタンをグレーアウトさせる
        /// </summary>

        public bool IsTooShortStamina
        {
            get { return mTooShortStamina; }
            set
            {
                mTooShortStamina = value;

                if (mName_mc != null)
                {
                    // The setter reads mButton, so it must not be called during construction
                    // before InitButton has run.
                    mName_mc.colorTransform = (mTooShortStamina) ? mButton.DisabledColor : Color.white;
                }
            }
        }

        /// <summary>
        /// SEを指定
        /// </summary>

        public string SeClickEnabled { 
            get {
                // Both accessors are null-safe: without a button the getter returns null and the
                // setter does nothing.
                return (mButton != null) ? mButton.SeClickEnabled : null;
            }
            set {
                if (mButton != null)
                { 
                    mButton.SeClickEnabled = value;
                }
            }
        }

        // キャッシュ

        private static Queue<DropshadowTextView> mStageNameCachedQueue = new Queue<DropshadowTextView>();

        // ステージ名はBitmapFontじゃないので、キャッシュを作成して使います
        // テキスト領域指定サイズは、BattleStageCellとしては広い領域にとっている

        private static DropshadowTextView CreateStageNameTextView(float maxWidth, float maxHeight)
        {
            // A new view is built only when the pool is empty, and even then it is queued and
            // immediately dequeued, so both paths return from the queue. maxWidth and maxHeight
            // apply only to newly built views; reused ones keep the size they were created with.
            if (mStageNameCachedQueue.Count == 0)
            {
                TextFormat tfs = ReversidText.CreateFormat(
                    ReversidText.FONT_MINCYO,
                    ReversidText.COLOR_BROWN_ULTRA_LIGHT,
                    42,
                    TextFieldAlign.LEFT,
                    false,
                    1.2f);

                // テキスト表示はドロップシャドウする

                var dropshadowTextView = new DropshadowTextView(tfs, maxWidth, maxHeight, 0, 4);
                mStageNameCachedQueue.Enqueue(dropshadowTextView);
            }

            var text = mStageNameCachedQueue.Dequeue();
            return text;
        }

        /// <summary>
        /// 手動で破棄します。
        /// </summary>

        public override void Destroy()
        {
            mButton.Destroy();
            mStageNo_mc.Destroy();
            // The name view goes back into the shared pool so the next cell created can reuse it
            // instead of building new text.
            mStageNameCachedQueue.Enqueue(mName_mc as DropshadowTextView);
            mBattleFlagIconView.Destroy();
            base.Destroy();
        }

        /// <summary>
        /// 情報を指定して更新します。
        /// </summary>
        /// <param name="requiredStamina">プレイに必要なスタミナの数</param>
        /// <param name="area">戦闘エリア</param>
        /// <param name="stage">バトルステージ</param>

        public void Update(int requiredStamina, IBattleArea area, ImmutableBattleStageModel stage)
        {
            mStageNo_mc.Text = stage.No + string.Empty;
            mStamina_txt.String = requiredStamina + string.Empty;
            mBattleCount_txt.String = stage.Waves + string.Empty;
            // The background frame set from Env stays only if the area is neither a quest nor an
            // event, because the switch below overwrites it in those cases.
            mBase_mc.gotoAndStop((int)stage.Env);

            var dropshadowTextView = mName_mc as DropshadowTextView;
            dropshadowTextView.Text = stage.Name;

            // stage.Nameに"]"が含まれるときは先頭部分に色をつける
            int foundIndex = stage.Name.IndexOf("]");
            // The colours are cleared first because a pooled view may still carry colours from a
            // previous stage's name.
            dropshadowTextView.Label.clearCharColors();
            if (foundIndex >= 0)
            {
                // This colours the prefix ending at the first "]". For example, in "[Boss] Cave",
                // foundIndex is 5, so the coloured range starts at character 0 and ends at that
                // bracket.
                dropshadowTextView.Label.addCharColor(0, foundIndex, ReversidText.COLOR_YELLOW);
            }

            switch (area.AreaType)
            {
                case BattleAreaType.QUEST:
                    mBase_mc.gotoAndStop((int)area.AreaBossTribe);
                    break;

                case BattleAreaType.EVENT:
                    mBase_mc.gotoAndStop((int)area.EventType);
                    break;
            }

            mBattleFlagIconView.Update(stage.Flag);
        }

        /// <summary>
        /// 装飾であるバトルフラグの表示/非表示を変更します。
        /// </summary>
        /// <param name="state">trueである場合は表示されます</param>

        public void SetFlagIconVisibility(bool state)
        {
            if (mBattleFlagIconView != null)
            {
                mBattleFlagIconView.visible = state;
            }
        }

        // リリアのアイコンの表示位置を変更
        protected override void AddLiliaIcon()
        {
            base.AddLiliaIcon();
            mLiliaIcon_mc.x = mBase_mc.width - 60;
            mLiliaIcon_mc.y = 17;
        }

        // インスタンスを初期化して、プロパティを設定します

        private void InitButton()
        {
            mButton = new UIShiftDownButton(mAsset_mc, (UIButton sender) => SelectPositive());
            mButton.EnabledFrame = false;
        }

        // クエストかイベントかで異なるアセット動画クリップを生成します

        private void AddChildren(BattleAreaType battleAreaType)
        {
            string id;

            // QUEST uses the quest asset. EVENT and any other value fall back to the event asset.
            switch (battleAreaType)
            {
                case BattleAreaType.QUEST: id = "QuestStageCell"; break;
                case BattleAreaType.EVENT:
                default:
                    id = "EventStageCell_Ver_2"; break;
            }

            MovieClip asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, id);
            AddAsset(asset_mc);

            // アセット

            mBase_mc = mAsset_mc.AsMovieClip("base_mc");

            // ステージ名 | ドロップシャドウ表示されるのでDropshadowTextView

            AddName();

            // ステージ番号

            AddStageNo();

            // スタミナ

            AddStamina();

            // バトル数

            AddBattleCount();

            // バトルフラグ

            AddBattleFlagIcon();
        }

        private void AddName()
        {
            // The cell's size after AddAsset is passed as the maximum text area, but it only
            // affects a view created fresh when the pool is empty.
            mName_mc = CreateStageNameTextView(width, height);
            mName_mc.x = 25;
            mName_mc.y = 77;
            mAsset_mc.addChild(mName_mc);
        }

        private void AddStageNo()
        {
            mStageNo_mc = new BitmapText(BitmapTextType.STAGE_NO, TextAlignment.Left, TextBaseline.TOP);
            mStageNo_mc.x = 120;
            mStageNo_mc.y = 9;
            mAsset_mc.addChild(mStageNo_mc);
        }

        private void AddStamina()
        { 
            // Stamina and battle count share the same right-aligned x, so their numbers line up in
            // one column.
            mStamina_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.LIGHTGREEN100, Align.RIGHT);
            mStamina_txt.Size = 32f;
            mStamina_txt.x = 925;
            mStamina_txt.y = 60.666668f;
            mAsset_mc.addChild(mStamina_txt);
        }

        private void AddBattleCount()
        {
            mBattleCount_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT);
            mBattleCount_txt.Size = 32f;
            mBattleCount_txt.x = 925;
            mBattleCount_txt.y = 109.666664f;
            mAsset_mc.addChild(mBattleCount_txt);
        }

        // バトルフラグのアイコンを生成

        private void AddBattleFlagIcon()
        {
            mBattleFlagIconView = new BattleFlagIconView();
            mAsset_mc.addChild(mBattleFlagIconView);
            // The small "new" icon and the height offset are set after the icon is added to the
            // asset, before any Update.
            mBattleFlagIconView.IsSmallNewIcon = true;
            mBattleFlagIconView.ClearIconHeightOffset = 10;
            mBattleFlagIconView.x = 859;
            mBattleFlagIconView.y = -15;
        }
    }
}
