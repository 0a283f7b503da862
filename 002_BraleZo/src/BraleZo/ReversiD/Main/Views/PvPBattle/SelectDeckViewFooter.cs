/*
 * Supplies the PvP deck selection footer, with a select deck button and a back button that each
 * invoke one of the constructor's callbacks. CreateAsset loads the asset from the PvP ready
 * library by this class's name, and both buttons are found inside it by name.
 */
namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
    using pumpkin.display;

    using System;

    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.UIControls;
    using BraleZo.ReversiD.Views;

    public class SelectDeckViewFooter : AbstractFooterView
    {
        public SelectDeckViewFooter(Action selectCallback, Action backCallback)
        {
            this.mSelectDeckCallback = selectCallback;
            this.mBackCallback = backCallback;
            this.AddChildren();
            this.Layout();
        }

        public override void Destroy()
        {
            this.mSelectDeckButton.Destroy();
            this.mBackButton.Destroy();
            base.Destroy();
        }

        /// <summary>
        /// Reads false and ignores writes whenever the select button is null, instead of throwing.
        /// </summary>
        public bool SelectButtonEnabled
        {
            get { return this.mSelectDeckButton != null ? this.mSelectDeckButton.Enabled : false; }
            set
            {
                if (this.mSelectDeckButton == null)
                {
                    return;
                }
                this.mSelectDeckButton.Enabled = value;
            }
        }

        /// <summary>
        /// Forwards the string to the select button. It returns null and ignores writes when the
        /// button is null.
        /// </summary>
        public string SeClickEnabled
        {
            get { return this.mSelectDeckButton != null ? this.mSelectDeckButton.SeClickEnabled : null; }
            set
            {
                if (this.mSelectDeckButton != null)
                {
                    this.mSelectDeckButton.SeClickEnabled = value;
                }
            }
        }

        protected override void Layout()
        {
            base.Layout();
        }

        protected override MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY, GetType().Name);
        }

        protected override void AddChildren()
        {
            // Base children are added first, then both buttons are looked up in mAsset_mc. Their
            // handlers call the stored callbacks with no null check.
            base.AddChildren();

            var selectDeck_mc = AsMovieClip(mAsset_mc, "selectDeck_btn");
            this.mSelectDeckButton = new UIShiftDownButton(selectDeck_mc, (UIButton sender) =>
            {
                this.mSelectDeckCallback();
            });

            var back_mc = AsMovieClip(mAsset_mc, "back_btn");
            this.mBackButton = new UIShiftDownButton(back_mc, (UIButton sender) =>
            {
                this.mBackCallback();
            });
        }

        private Action mSelectDeckCallback;
        private Action mBackCallback;

        private UIShiftDownButton mSelectDeckButton;
        private UIShiftDownButton mBackButton;
    }
}
