/*
 * Shows a cup-title icon whose frame matches the integer value of a CupTitleId. Update can be
 * called again to switch the icon, and a value of zero hides it.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views
{
    public class CupTitleIdIconView : AppDisplayObjectContainer
    {
        private MovieClip mIcon_mc;
        public CupTitleId Id
        {
            get;
            private set;
        }

        public CupTitleIdIconView(CupTitleId id = CupTitleId.UNKNOWN)
        {
            mIcon_mc = IconFactory.CupTitleId(id);
            AddAsset(mIcon_mc);
            Update(id);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void Update(CupTitleId id)
        {
            Id = id;
            var intId = (int) Id;

            // A zero value hides the icon instead of selecting a frame; any other value is used
            // directly as the frame number.
            if (intId == 0)
            {
                mIcon_mc.visible = false;
            }
            else
            {
                mIcon_mc.visible = true;
                mIcon_mc.gotoAndStop(intId);
            }
        }
    }
}
