/*
 * Lays out the power-up status cell for the main card. Each text override first lets the base
 * class create its field, then gives that field a 38-point size and a fixed position. The card
 * thumbnail is built here instead, and a tap on it is passed to the stored callback along with
 * whether the touch was a long press. The constructor stores the callback, attaches the given
 * movie clip, then adds the children.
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
    public class PowerUpStatusCellBody : AbstractPowerUpStatusCellBody
    {
        #region fields

        /// <summary>
        /// Receives this cell and the long-touch flag. It may be null, in which case taps on the
        /// thumbnail do nothing.
        /// </summary>
        private System.Action<ITableCell, bool> mCardCallback = null;

        #endregion

        #region ctor

        public PowerUpStatusCellBody (MovieClip asset, System.Action<ITableCell, bool> cardCallback)
        {
            mCardCallback = cardCallback;
            AddAsset (asset);
            AddChildren ();
        }
        #endregion

        #region private

        protected override void AddObtainExp ()
        {
            base.AddObtainExp ();
            // The base call must come first, since it creates the field that these lines then size
            // and move.
            mObtainExp_txt.Size = 38f;
            mObtainExp_txt.x = 914f;
            mObtainExp_txt.y = 31f;
        }

        protected override void AddNextLevelExp ()
        {
            base.AddNextLevelExp ();
            mNextLevelExp_txt.Size = 38f;
            mNextLevelExp_txt.x = 668;
            mNextLevelExp_txt.y = -4f;
        }

        protected override void AddNextLevel ()
        {
            base.AddNextLevel ();
            mNextLevel_txt.Size = 38f;
            mNextLevel_txt.x = 668;
            mNextLevel_txt.y = -4f;
        }

        protected override void AddRequiredGold ()
        {
            base.AddRequiredGold ();
            mRequiredGold_txt.Size = 38f;
            mRequiredGold_txt.x = 914;
            mRequiredGold_txt.y = 227f;
        }

        protected override void AddSkillLevelUp ()
        {
            base.AddSkillLevelUp ();
            mSkillLvUp_txt.Size = 38f;
            mSkillLvUp_txt.x = 592;
            mSkillLvUp_txt.y = 143f;
        }

        protected override void AddComboSkillLevelUp ()
        {
            base.AddComboSkillLevelUp ();
            mComboSkillLvUp_txt.Size = 38f;
            mComboSkillLvUp_txt.x = 592;
            mComboSkillLvUp_txt.y = 183f;
        }

        protected override void AddHPPlus ()
        {
            base.AddHPPlus ();
            mHPPlus_txt.Size = 38f;
            mHPPlus_txt.x = 914;
            mHPPlus_txt.y = 143f;
        }

        protected override void AddATKPlus ()
        {
            base.AddATKPlus ();
            mATKPlus_txt.Size = 38f;
            mATKPlus_txt.x = 914;
            mATKPlus_txt.y = 183f;
        }
            
        protected override void AddCardThumbnail ()
        {
            // The callback field is read and null-checked on each tap, not once when the thumbnail
            // is created.
            mThumb_mc = CardThumbnail.Create (delegate(CardThumbnail sender) {
                if (mCardCallback != null){
                    mCardCallback(this, sender.IsLongTouch);
                }
            },true,false);
            // Placed at (36, 6) inside the asset clip, to the left of the text fields, which all
            // start at x = 592 or more.
            mThumb_mc.x = 36f;
            mThumb_mc.y = 6f;
            mAsset_mc.addChild (mThumb_mc);
        }
        #endregion
    }
}
