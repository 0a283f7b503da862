/*
 * A popup panel that shows a card's flavour text and starts hidden; its close button hides it
 * again. The text field comes from TTFCache the first time Show runs, is reused on later calls,
 * and goes back to the cache on Destroy. Each Show slides the panel up from 60 below its resting y
 * while it fades in.
 */
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
    public class CardDetailViewFlavorText : AppDisplayObjectContainer
    {
        private UIShiftDownButton mCloseButton;
        private UnityTTFBitmapTextField mFlavorText;

        private float mDefaultPositionY;

        public CardDetailViewFlavorText(MovieClip asset) : base(asset)
        {
            Hide();
            AddChildren();
            Layout();

            // The resting y is recorded after Layout and is the fixed base for every show
            // animation.
            mDefaultPositionY = mAsset_mc.y;
        }

        public bool IsVisible { get { return mAsset_mc.visible; } }

        public override void Destroy()
        {
            TTFCache.Cache(mFlavorText);
            mCloseButton.Destroy();
            base.Destroy();
        }

        public void Show(string text)
        {
            // While the panel is open, further Show calls are ignored and the displayed text stays
            // as it is.
            if (IsVisible) return;

            SetFlavorText(text);
            mAsset_mc.visible = true;
            ShowAnimation();
        }

        public void Hide()
        {
            mAsset_mc.visible = false;
        }

        private void AddChildren()
        {
            AddCloseButton();
        }

        private void AddCloseButton()
        {
            MovieClip button_mc = AsMovieClip(mAsset_mc, "flavor_close_btn");

            mCloseButton = new UIShiftDownButton(button_mc, (UIButton sender) =>
            {
                Hide();
            }, null);
        }

        private void SetFlavorText(string text)
        {
            TextFormat format = ReversidText.CreateFormat_JP(FMT.MODEMIN_BLACK_40);
            format.swfTTFLineMultiplier = 1.5f;

            // Size and x are set only when the field is created. Format, y and text are reset on
            // every call.
            if (mFlavorText == null)
            {
                mFlavorText = TTFCache.Get(TTFCacheKey.CARD_DETAIL_FLAVOR_TEXT, format);
                mFlavorText.textFormat = format;
                mFlavorText.x = 78f;
                mFlavorText.width = 850;
                mFlavorText.height = 850;
                mAsset_mc.addChild(mFlavorText);
            }

            mFlavorText.textFormat = format;
            mFlavorText.y = 78f;
            mFlavorText.text = text;
        }

        private void ShowAnimation()
        {
            // For example, with a resting y of 100 the panel starts at 160 and eases back to 100
            // over 0.3 seconds, while the fade finishes in 0.1 seconds.
            mAsset_mc.y = mDefaultPositionY + 60;
            FadeIn(mAsset_mc, 0.1f, 0, false, "linear");
            MoveTo(mAsset_mc, 0f, mDefaultPositionY, 0.3f, 0, false, "easeOutExpo");
        }
    }
}
