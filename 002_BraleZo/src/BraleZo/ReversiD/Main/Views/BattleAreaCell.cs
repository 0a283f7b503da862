/*
 * List cells that show a battle area, with a banner, a frame, rotating duration and bonus
 * messages, an optional bonus effect, a rule label and a battle flag icon. The constructor calls
 * the virtual AddChildren, so subclass overrides (asset, frame, icon positions, duration view y)
 * run before the subclass constructor body. It then calls AddButton, which makes the whole asset
 * clickable when a callback was given. Create picks the quest or event subclass. Update(area)
 * stores TargetArea and refreshes every element, then calls Layout. Destroy releases the button,
 * banner, effect, duration view, flag icon and rule label.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class BattleAreaCell : AbstractCell
    {
        /// <summary>
        /// The null callback means AddButton creates no button, so this cell does not respond to
        /// selection.
        /// </summary>
        public BattleAreaCell() : this(null)
        {
        }

        protected MovieClip mFrame_mc;
        protected BattleFlagIconView mBattleFlagIconView;

        private RuleLabelView mRuleLabelView;
        private UIShiftDownButton mButton;
        private MovieClip mBase_mc;
        private BannerEffectView mBannerEffect_mc;
        private EventBanner mBanner_mc;
        private RotationMessageDurationView mDurationView_mc;

        /// <summary>
        /// This flag gates every use of the duration view. A subclass clearing it in its
        /// constructor does so after AddChildren has already created the view, so the view still
        /// exists but is never updated or rotated.
        /// </summary>
        protected bool mDurationMessageEnabled = true;

        public BattleAreaCell(Action<ITableCell> selectedCallback) : base(selectedCallback)
        {
            // AddChildren must run first because the button wraps mAsset_mc, which AddChildren
            // creates through AddAsset.
            AddChildren();
            AddButton();
        }

        /// <summary>
        /// 指定したインスタンスに対応するCellを作成します。
        /// </summary>
        /// <param name="area">領域</param>
        /// <param name="callback">セル選択時に呼ばれるコールバック</param>
        /// <returns>領域に対応するセル</returns>

        public static BattleAreaCell Create(IBattleArea area, Action<ITableCell> callback)
        {
            // Only two results are possible: a quest area gives BattleAreaQuestCell, and anything
            // else gives BattleAreaEventCell. The high event cell and the base class are never
            // returned here.
            if (area.IsQuest)
            {
                return new BattleAreaQuestCell(callback);
            }

            return new BattleAreaEventCell(callback);
        }

        /// <summary>
        /// ターゲット変数
        /// </summary>

        public IBattleArea TargetArea { get; private set; }

        /// <summary>
        /// 手動で破棄します。
        /// </summary>

        public override void Destroy()
        {
            DestroyButton();
            RemoveBanner();
            RemoveBannerEffect();
            if (mDurationView_mc != null)
            {
                mDurationView_mc.Destroy();
                mDurationView_mc = null;
            }
            RemoveFlagIcon();
            RemoveRuleLabel();
            base.Destroy();
        }

        /// <summary>
        /// TargetArea is assigned first because GetBannerId, UpdateFrame, GetMessageColor and
        /// EffectRequired all read it rather than the argument.
        /// </summary>
        public virtual void Update(IBattleArea area)
        {
            TargetArea = area;
            mBanner_mc.Update(GetBannerId());
            UpdateFrame();

            if (mDurationMessageEnabled)
            {
                // The prefix is set before Update so that the rebuilt messages use it.
                mDurationView_mc.ToTimePrefix = BattleAreaHelper.GetBannerMessagePrefix(TargetArea);
                mDurationView_mc.Update(GetMessageColor(), TargetArea.ToTime, TargetArea.BonusList);
            }

            AnimateBannerEffectIfRequired();

            if (mRuleLabelView != null)
            {
                mRuleLabelView.Update(area.EntryRule, area.DeckRule);
            }

            if (mBattleFlagIconView != null)
            {
                mBattleFlagIconView.Update(area.Flag);
            }

            // Layout runs last so the rule label's x uses the width it has after its Update.
            Layout();
        }

        /// <summary>
        /// For cells with duration messages disabled, such as quest cells, this does nothing.
        /// </summary>
        public void StartAutoRotateMessageIfExists()
        {
            if (mDurationMessageEnabled)
            {
                mDurationView_mc.StartAutoRotation();
            }
        }

        public void AnimateNextMessageIfExists()
        {
            if (mDurationMessageEnabled)
            {
                mDurationView_mc.AnimateNextMessage();
            }
        }

        public void SetRuleLabelVisibility(bool state)
        {
            if (mRuleLabelView != null)
            {
                mRuleLabelView.visible = state;
            }
        }

        public void SetFlagIconVisibility(bool state)
        {
            if (mBattleFlagIconView != null)
            {
                mBattleFlagIconView.visible = state;
            }
        }

        protected virtual string GetBannerId()
        {
            return BattleAreaHelper.GetBannerBundleId(TargetArea);
        }

        /// <summary>
        /// The default hides the rule label. AddRuleLabel reads this during the base constructor,
        /// so an override must return a constant and not depend on subclass fields.
        /// </summary>
        protected virtual bool PreferredRuleLabelHidden { get { return true; }  }

        protected override void Layout()
        {
            base.Layout();

            if (mRuleLabelView != null)
            {
                // This right-aligns the label inside the frame with a 22 px margin. For example, a
                // frame 900 wide and a label 120 wide give x = 758.
                mRuleLabelView.x = mFrame_mc.width - mRuleLabelView.width - 22;
            }
        }

        protected override void AddLiliaIcon()
        {
            base.AddLiliaIcon();
            mLiliaIcon_mc.x = 320;
            mLiliaIcon_mc.y = 19;
        }

        protected virtual void AddBattleFlagIcon()
        {
            mBattleFlagIconView = new BattleFlagIconView();
            mAsset_mc.addChild(mBattleFlagIconView);
        }

        protected virtual void UpdateFrame()
        {
            // The base version just freezes the frame. Subclasses pick a frame from the area in
            // their own UpdateFrame.
            mFrame_mc.stop();
        }

        protected virtual MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON ,"EventCell");
        }

        protected virtual void AddChildren()
        {
            // Elements are created in a fixed order: asset, base and frame clips, banner, duration
            // view, flag icon, then rule label. Later elements are added to the asset after
            // earlier ones.
            AddAsset(CreateAsset());
            mBase_mc = mAsset_mc.AsMovieClip("base_mc");
            mBase_mc.stop();
            mFrame_mc = mAsset_mc.AsMovieClip("frame_mc");
            mFrame_mc.stop();
            AddBanner();
            mDurationView_mc = new RotationMessageDurationView(null, 0, 966);
            mDurationView_mc.y = GetDurationViewY();
            mAsset_mc.addChild(mDurationView_mc);
            AddBattleFlagIcon();
            AddRuleLabel();
        }

        /// <summary>
        /// The high event cell overrides this to 448 to suit its taller asset.
        /// </summary>
        protected virtual float GetDurationViewY()
        {
            return 230;
        }

        protected virtual bool EffectRequired()
        {
            // The banner effect is wanted only when the area has a bonus list.
            return TargetArea.BonusList.Exist;
        }

        /// <summary>
        /// The colour depends on the event type. CD, CT and CW share one colour unless the area is
        /// a cup colosseum, which uses the CP colour instead. Any unlisted type logs a warning and
        /// falls back to white.
        /// </summary>
        protected Color GetMessageColor()
        {
            Color result = Color.white;

            switch (TargetArea.EventType)
            {
                case EventBattleType.TERM:
                    result = ColorUtils.HexToColor(0xc84402);
                    break;
                case EventBattleType.TIME:
                    result = ColorUtils.HexToColor(0x3d91cb);
                    break;
                case EventBattleType.WEEK:
                    result = ColorUtils.HexToColor(0x1d9577);
                    break;
                case EventBattleType.CD:
                case EventBattleType.CT:
                case EventBattleType.CW:
                    if (TargetArea.IsCupColosseum)
                    {
                        result = ColorUtils.HexToColor(0xf1c044);
                    }else
                    {
                        result = ColorUtils.HexToColor(0xbc3966);
                    }
                    break;
                case EventBattleType.CP:
                    result = ColorUtils.HexToColor(0xf1c044);
                    break;
                case EventBattleType.STORE:
                    result = ColorUtils.HexToColor(0x1d9577);
                    break;
                case EventBattleType.PURCHASE:
                    result = ColorUtils.HexToColor(0x8bc761);
                    break;
                case EventBattleType.BW:
                    result = ColorUtils.HexToColor(0xcfcfcf);
                    break;
                default:
                    Debug.LogWarning("Invalid TargetArea.EventType: " + TargetArea.EventType);
                    break;
            }

            return result;
        }

        protected void AddButton()
        {
            // Without a selection callback no button is made, and DestroyButton then skips it.
            if (mPositiveCallback != null)
            {
                mButton = new UIShiftDownButton(
                    mAsset_mc, (UIButton sender) => SelectPositive());
                mButton.EnabledFrame = false;
            }
        }

        private void AddBanner()
        {
            mBanner_mc = new EventBanner();
            mBanner_mc.x = 15;
            mBanner_mc.y = 52;
            mAsset_mc.addChild(mBanner_mc);
        }

        private void AddRuleLabel()
        {
            if (PreferredRuleLabelHidden)
            {
                return;
            }

            mRuleLabelView = new RuleLabelView();
            mAsset_mc.addChild(mRuleLabelView);
        }

        private void RemoveBanner()
        {
            if (mBanner_mc != null)
            {
                mBanner_mc.Destroy();
                mAsset_mc.removeChild(mBanner_mc);
                mBanner_mc = null;
            }
        }

        private void DestroyButton()
        {
            if (mButton != null)
            {
                mButton.Destroy();
                mButton = null;
            }            
        }

        /// <summary>
        /// The effect view is created lazily, only the first time an update needs it. Later updates
        /// just toggle its visibility, so reusing the cell for an area without bonuses hides the
        /// effect rather than removing it.
        /// </summary>
        private void AnimateBannerEffectIfRequired()
        {
            var effectRequired = EffectRequired();

            if (effectRequired && mBannerEffect_mc == null)
            {
                mBannerEffect_mc = new BannerEffectView();
                mBannerEffect_mc.y = 52;
                mAsset_mc.addChild(mBannerEffect_mc);               
            }

            if (mBannerEffect_mc != null)
            {
                mBannerEffect_mc.visible = effectRequired;
            }
        }

        private void RemoveBannerEffect()
        {
            if (mBannerEffect_mc != null)
            {
                mBannerEffect_mc.Destroy();
                mBannerEffect_mc = null;
            }
        }

        private void RemoveRuleLabel()
        {
            if (mRuleLabelView != null)
            {
                // The label is detached from the asset before it is destroyed.
                mAsset_mc.removeChild(mRuleLabelView);
                mRuleLabelView.Destroy();
            }
        }

        private void RemoveFlagIcon()
        {
            // This has no null check; it relies on AddBattleFlagIcon having run in AddChildren.
            mBattleFlagIconView.Destroy();
            mBattleFlagIconView = null;
        }
    }
}
