/*
 * Draws the title bar of a selection menu: the Header asset with centred 48-point drop-shadow text
 * on top, whose content is set through Title.
 */
namespace BraleZo.ReversiD.Main.Views
{
    using pumpkin.display;
    using pumpkin.text;
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Views;

    public class SelectMenuHeader : AppDisplayObjectContainer
    {
        public SelectMenuHeader()
        {
            this.AddChildren();
            this.Layout();
        }

        public string Title
        {
            get { return this.mDropShadowText_mc.Text; }
            // Assigning null shows a single dash instead.
            set { this.mDropShadowText_mc.Text = value ?? "-"; }
        }

        public override void Destroy()
        {
            if (this.mDropShadowText_mc != null)
            {
                this.mDropShadowText_mc.Destroy();
                this.mDropShadowText_mc = null;
            }
            
            base.Destroy();
        }

        private void AddChildren()
        {
            var asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "Header");
            AddAsset(asset_mc);

            var textFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 48, TextFieldAlign.CENTER);
            // The text view is sized from this container's width and height after the header asset
            // has been added, so it spans the asset. It is then placed 24 units down.
            this.mDropShadowText_mc = new DropshadowTextView(textFormat, this.width, this.height);
            this.addChild(this.mDropShadowText_mc);
            this.mDropShadowText_mc.y = 24f;
        }

        private DropshadowTextView mDropShadowText_mc;
    }
}
