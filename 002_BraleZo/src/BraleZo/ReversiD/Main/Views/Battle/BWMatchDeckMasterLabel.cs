/*
 * Label that shows a deck master's icon at 0.8 scale and its name with the 限定 suffix. It builds
 * nothing when the deck master is NONE, so that value gives an empty label. Destroy removes the
 * icon before the base class teardown.
 */
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Helpers;


namespace BraleZo.ReversiD.Main.Views.Battle
{
    public class BWMatchDeckMasterLabel : BWMatchLabel
    {
        private DeckMaster mDeckMaster = DeckMaster.NONE;
        private DisplayObject mIcon_mc = null;

        public BWMatchDeckMasterLabel(DeckMaster deckMaster, BWMatchTeam team)
            : base(team)
        {
            mDeckMaster = deckMaster;
            // Returning before AddChildren leaves the asset, icon and name uncreated.
            if (mDeckMaster == DeckMaster.NONE) return;//初期値の場合は何も表示しない
            AddChildren();
        }
        public override void Destroy()
        {
            // mIcon_mc stays null for NONE, so RemoveIcon does nothing then.
            RemoveIcon();
            base.Destroy();
        }
        
        private void AddChildren()
        {
            AddAsset();
            AddIcon();
            AddName();
        }
        
        private void AddIcon()
        {
            mIcon_mc = SelectMenuIconFactory.DeckMasterAt(mDeckMaster);
            // Both axes are set to 0.8 together to keep the icon's proportions.
            mIcon_mc.scaleX = mIcon_mc.scaleY = 0.8f;
            mAsset_mc.addChild(mIcon_mc);
        }
        
        private void AddName()
        {
            // mName_txt is inherited from BWMatchLabel, and the label goes onto the same asset as
            // the icon.
            mName_txt = CreateNameLabel (67, 7, 330);
			// Appends the 限定 suffix to the name DeckMasterHelper returns for this deck master.
			mName_txt.text = string.Format ("{0}限定", DeckMasterHelper.GetName(mDeckMaster));
            mAsset_mc.addChild(mName_txt);
        }
        
        private void RemoveIcon()
        {
            if (mIcon_mc != null)
            {
                mAsset_mc.removeChild(mIcon_mc);
                mIcon_mc = null;
            }
        }
    }
}
