/*
 * Abstract base for a list cell that shows one battle stage: number, stamina cost, battle count,
 * clear mark and an environment frame. Subclasses assign the display fields and call InitButton,
 * because IsTooShortStamina and Destroy both use the button. Update copies values from an
 * ImmutableBattleStageModel and keeps that model in Stage for whoever handles the selection.
 */
using System;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public abstract class AbstractStageCell : AbstractCell
    {
        public AbstractStageCell(Action<ITableCell> selectCallback)
            : base(selectCallback)
        {
        }

        protected bool mTooShortStamina;
        /// <summary>
        /// Setting this tints the name clip with the button's disabled colour when true, and with
        /// white when false. If the name clip does not exist yet, only the flag is stored and no
        /// tint is applied.
        /// </summary>
        public bool IsTooShortStamina 
        {
            get
            { 
                return mTooShortStamina;
            }
            set
            {
                mTooShortStamina = value;

                if (mName_mc == null)
                {
                    return;
                }

                mName_mc.colorTransform = mTooShortStamina ? mButton.DisabledColor : Color.white;
            }
        }

        public override void Destroy()
        {
            mButton.Destroy();
            mStageNo_mc.Destroy();

            base.Destroy();
        }

        public ImmutableBattleStageModel Stage { get; private set; }

        /// <summary>
        /// Numbers are turned into text by appending string.Empty. The base clip's frame is the Env
        /// enum cast to int, so the enum values must match the clip's frame numbers.
        /// </summary>
        public virtual void Update(ImmutableBattleStageModel stage, int requiredStamina)
        {
            Stage = stage;

            mStageNo_mc.Text = stage.No + string.Empty;

            mStamina_txt.Text = requiredStamina + string.Empty;
            mBattleCount_txt.Text = stage.Battle + string.Empty;
            mClear_mc.visible = stage.IsClear;
            mBase_mc.gotoAndStop((int)stage.Env);
        }


        /// <summary>
        /// Forwards to the button. It reads as null, and writes are dropped, until InitButton has
        /// run.
        /// </summary>
        public string SeClickEnabled {
            get {
                return mButton != null 
                    ? mButton.SeClickEnabled
                    : null;
            }
            set { 
                if (mButton != null) {
                    mButton.SeClickEnabled = value;
                }
            }
        }
        
        /// <summary>
        /// Clicking anywhere on the asset counts as a positive selection. The button's frame
        /// switching is turned off.
        /// </summary>
        protected void InitButton()
        {
            mButton = new UIShiftDownButton(mAsset_mc, (sender) =>
            {
                SelectPositive();
            });
            mButton.EnabledFrame = false;
        }

        protected BitmapText mStageNo_mc;
        protected DisplayObjectContainer mName_mc;
        protected BitmapText mStamina_txt;
        protected BitmapText mBattleCount_txt;
        protected MovieClip mClear_mc;
        protected MovieClip mBase_mc;

        protected UIShiftDownButton mButton;
    }
}
