/*
 * Lays out the power-up status cell for a material card, in a smaller form than the main cell.
 * Each text override calls the base to create its field, then gives it a 36-point size and a fixed
 * position. The card thumbnail is built here and scaled to 0.74. A tap on it calls the stored
 * callback with no arguments, so the listener gets neither the cell nor a long-touch flag. The
 * constructor keeps the callback, attaches the given clip, then adds the children.
 */
using System;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using pumpkin.display;
using pumpkin.events;

namespace BraleZo.ReversiD.Main.Views
{
    public class PowerUpStatusMaterialCellBody : AbstractPowerUpStatusCellBody
    {
        #region fields

        /// <summary>
        /// Takes no arguments. If it is null, taps on the thumbnail are ignored.
        /// </summary>
        private System.Action mCardCallback = null;

        #endregion

        #region ctor

        public PowerUpStatusMaterialCellBody (MovieClip asset, System.Action cardCallback)
        {
            mCardCallback = cardCallback;
            AddAsset (asset);
            AddChildren ();
        }
        #endregion

        #region private

        protected override void AddObtainExp ()
        {
            // The base call creates mObtainExp_txt, so the size and position can only be set after
            // it.
            base.AddObtainExp ();
            mObtainExp_txt.Size = 36f;
            mObtainExp_txt.x = 660f;
            mObtainExp_txt.y = -40f;
        }

        protected override void AddNextLevelExp ()
        {
            base.AddNextLevelExp ();
            mNextLevelExp_txt.Size = 36f;
            mNextLevelExp_txt.x = 450;
            mNextLevelExp_txt.y = 1f;
        }

        protected override void AddNextLevel ()
        {
            base.AddNextLevel ();
            mNextLevel_txt.Size = 36f;
            mNextLevel_txt.x = 450;
            mNextLevel_txt.y = 5f;
        }

        protected override void AddRequiredGold ()
        {
            base.AddRequiredGold ();
            mRequiredGold_txt.Size = 36f;
            mRequiredGold_txt.x = 660;
            mRequiredGold_txt.y = 130f;
        }

        protected override void AddSkillLevelUp ()
        {
            base.AddSkillLevelUp ();
            mSkillLvUp_txt.Size = 36f;
            mSkillLvUp_txt.x = 447;
            mSkillLvUp_txt.y = 52f;
        }

        protected override void AddComboSkillLevelUp ()
        {
            base.AddComboSkillLevelUp ();
            mComboSkillLvUp_txt.Size = 36f;
            mComboSkillLvUp_txt.x = 447;
            mComboSkillLvUp_txt.y = 90f;
        }

        protected override void AddHPPlus ()
        {
            base.AddHPPlus ();
            mHPPlus_txt.Size = 36f;
            mHPPlus_txt.x = 660;
            mHPPlus_txt.y = 52f;
        }

        protected override void AddATKPlus ()
        {
            base.AddATKPlus ();
            mATKPlus_txt.Size = 36f;
            mATKPlus_txt.x = 660;
            mATKPlus_txt.y = 90f;
        }

        protected override void AddCardThumbnail()
        {
            // The null check runs on every tap, so the callback field is read when the touch
            // happens.
            mThumb_mc = CardThumbnail.Create (delegate(CardThumbnail sender) {
                if (mCardCallback != null){
                    mCardCallback();
                }
            },true,false);
            mThumb_mc.x = 49f;
            mThumb_mc.y = -50f;
            // A scale of 0.74 shrinks the thumbnail to about three quarters of its size, to fit
            // this smaller layout.
            Scale(mThumb_mc, 0.74f);
            mAsset_mc.addChild (mThumb_mc);
        }
        #endregion
    }
}
