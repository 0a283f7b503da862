/*
 * Shows a player's class-match standing on one plate: class icon, class-specific base and stars
 * frame, class name, won/total record, up to six stars and four progress labels. The constructor
 * uses the given movie clip or creates one from the linked SWF. It wraps that clip in an inner
 * container, builds the child views, turns off mouse input and centers the clip on the container.
 * SetPlate fills everything from a model and the battle counts. SetStatuses can also be called on
 * its own to refresh only the four labels. Stars are found by the name star_<n>_mc inside the
 * stars_mc clip.
 */
using UnityEngine;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
    public class ClassMatchPlate : AppDisplayObjectContainer
    {
        protected pumpkin.display.DisplayObjectContainer mContainer_mc;
        protected ClassMatchIconView mClassMatchIcon_mc;
        protected ClassMatchIconView mBase_mc;
        protected ClassMatchIconView mStarsContainer_mc;
        protected BattleHistoryLabel mHistoryLabel_mc;
        protected ClassMatchMasterStatusLabel mAllStatus_mc;
        protected ClassMatchMasterStatusLabel mGodStatus_mc;
        protected ClassMatchMasterStatusLabel mDemonStatus_mc;
        protected ClassMatchMasterStatusLabel mDragonStatus_mc;
        protected ClassNameText mClassName_txt;
        protected pumpkin.display.MovieClip mStars_mc;

        public ClassMatchPlate(pumpkin.display.MovieClip asset = null) :
            base(asset == null ? CreateLinkagedPlate() : asset)
        {
            // AddChildren must run before Layout, which positions the container it creates.
            AddChildren();
            DisableMouse();
            Layout();
        }

        private static pumpkin.display.MovieClip CreateLinkagedPlate()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "ClassMatchPlate");
        }

        public override void Destroy()
        {
            // Only the four status labels and the name text are destroyed explicitly before the
            // base teardown.
            mAllStatus_mc.Destroy();
            mGodStatus_mc.Destroy();
            mDemonStatus_mc.Destroy();
            mDragonStatus_mc.Destroy();
            mClassName_txt.Destroy();
            base.Destroy();
        }

        public void SetPlate(int newWonCount, int newBattlCount, ImmutableClassMatchModel newClassMatch)
        {
            mClassMatchIcon_mc.Show(newClassMatch.ClassId);
            mBase_mc.Show(newClassMatch.ClassId);
            // The base_mc clip inside the base view's asset is stopped on the frame numbered by
            // MaxStar.
            var bases_mc = AsMovieClip(mBase_mc.Asset, "base_mc");
            bases_mc.gotoAndStop(newClassMatch.MaxStar);

            mStarsContainer_mc.Show(newClassMatch.ClassId);

            mClassName_txt.Text = newClassMatch.ClassName;

            mHistoryLabel_mc.Update(newWonCount, newBattlCount);
            // Right-aligns the record label so its right edge sits at x 920; a width of 200 gives
            // x = 720. This must follow Update because the width depends on the new text.
            mHistoryLabel_mc.x = 920f - mHistoryLabel_mc.width;
            // UpdateStars reads stars_mc again from the stars container, so it runs after that
            // container's Show.
            UpdateStars(newClassMatch.Star, newClassMatch.MaxStar);
            SetStatuses(newClassMatch);
        }

        public void SetStatuses(ImmutableClassMatchModel newClassMatch)
        {
            // Labels map in order: all to variety, god to combo, demon to control, dragon to beat
            // down; each shows a current and a max value.
            mAllStatus_mc.SetLabel(newClassMatch.CurrentVariety, newClassMatch.MaxVariety);
            mGodStatus_mc.SetLabel(newClassMatch.CurrentCombo, newClassMatch.MaxCombo);
            mDemonStatus_mc.SetLabel(newClassMatch.CurrentControl, newClassMatch.MaxControl);
            mDragonStatus_mc.SetLabel(newClassMatch.CurrentBeatDown, newClassMatch.MaxBeatDown);
        }

        protected override void Layout()
        {
            base.Layout();
            // The container moves to the asset's center and the asset moves back by the same
            // amount, so nothing shifts on screen but the container's origin becomes the plate's
            // center. For example, a 1000x600 asset puts the container at (500,300) and the asset
            // at (-500,-300).
            mContainer_mc.x = mAsset_mc.width * 0.5f;
            mContainer_mc.y = mAsset_mc.height * 0.5f;
            mAsset_mc.x = mContainer_mc.x * -1f;
            mAsset_mc.y = mContainer_mc.y * -1f;
        }

        protected void UpdateStars(int star, int maxStar)
        {
            mStars_mc = AsMovieClip(mStarsContainer_mc.Asset, "stars_mc");
            // There are always six slots. Slots up to maxStar are visible and slots up to star are
            // lit; star 2 of max 4 shows slots 1-4, lights 1-2 and hides 5-6. The light layer is
            // always hidden.
            for(int i=1; i <= 6; i++)
            {
                var star_mc = GetStarAt(i);
                var active_mc = AsMovieClip(star_mc, "active_mc");
                var light_mc = AsMovieClip(star_mc, "light_mc");
                light_mc.visible = false;
                if (i <= maxStar)
                {
                    star_mc.visible = true;
                    active_mc.visible = i <= star;
                }
                else
                {
                    star_mc.visible = false;
                }
            }
        }

        private void AddChildren()
        {
            // The container sits between this object and the asset so Layout can center the asset
            // on it.
            mContainer_mc = new pumpkin.display.DisplayObjectContainer();
            addChild(mContainer_mc);
            mContainer_mc.addChild(mAsset_mc);
            AddClassBase();
            AddClassIcon();
            AddStarsContainer();
            AddStatuses();
            AddClassName();
            AddHistoryLabel();
        }

        private void DisableMouse()
        {
            // Casts to MovieClip, which holds for both the linked clip and a passed-in clip.
            var asset = mAsset_mc as pumpkin.display.MovieClip;
            asset.mouseEnabled = false;
            asset.mouseChildrenEnabled = false;
        }

        private void AddClassBase()
        {
            var bases_mc = AsMovieClip(mAsset_mc, "bases_mc");
            mBase_mc = new ClassMatchIconView(bases_mc);
            // Inserted at index 0 so the class base draws behind every other piece of the plate.
            mAsset_mc.addChildAt(mBase_mc, 0);
        }

        private void AddClassIcon()
        {
            mClassMatchIcon_mc = ClassMatchIconView.CreateLarge(ClassMatchId.UNKNOWN);
            mClassMatchIcon_mc.x = 32f;
            mClassMatchIcon_mc.y = 22f;
            mClassMatchIcon_mc.width = 516f;
            // Width is fixed at 516 and scaleY copies scaleX, so the icon keeps its aspect ratio.
            mClassMatchIcon_mc.scaleY = mClassMatchIcon_mc.scaleX;
            mAsset_mc.addChild(mClassMatchIcon_mc);
        }

        private void AddStarsContainer()
        {
            var starsContainer_mc = AsMovieClip(mAsset_mc, "starsContainer_mc");
            mStarsContainer_mc = new ClassMatchIconView(starsContainer_mc);
            mAsset_mc.addChild(mStarsContainer_mc);
        }

        private void AddStatuses()
        {
            // The four labels form one column at x 680 with rows at y 25, 90, 154 and 215; they
            // start at 0/0 until SetStatuses runs.
            float toX = 680f;
            mAllStatus_mc = AddStatus(toX, 25f, Color.white);
            mGodStatus_mc = AddStatus(toX, 90f, ReversidText.COLOR_GOD);
            mDemonStatus_mc = AddStatus(toX, 154f, ReversidText.COLOR_DEMON);
            mDragonStatus_mc = AddStatus(toX, 215f, ReversidText.COLOR_DRAGON);
        }

        private ClassMatchMasterStatusLabel AddStatus(float toX, float toY, Color color)
        {
            ClassMatchMasterStatusLabel status = null;
            status = new ClassMatchMasterStatusLabel(0, 0, color);
            mAsset_mc.addChild(status);
            status.x = toX;
            status.y = toY;
            return status;
        }

        private void AddClassName()
        {
            // Passes this plate's width as measured at this point in AddChildren.
            mClassName_txt = new ClassNameText(this.width);
            mClassName_txt.x = 165;
            mClassName_txt.y = 485;
            mAsset_mc.addChild(mClassName_txt);
        }

        private void AddHistoryLabel()
        {
            mHistoryLabel_mc = new BattleHistoryLabel();
            mAsset_mc.addChild(mHistoryLabel_mc);
            mHistoryLabel_mc.y = 550f;
        }

        private void ShowStarAt(int count)
        {
            // Star slots begin at 1, so 0 does nothing; like HideStarAt, this needs mStars_mc set
            // by an earlier UpdateStars.
            if (count == 0)
            {
                return;
            }
            var star_mc = GetStarAt(count);
            var active_mc = AsMovieClip(star_mc, "active_mc");
            star_mc.visible = true;
            active_mc.visible = true;
        }

        private void HideStarAt(int count)
        {
            if (count == 0)
            {
                return;
            }
            var star_mc = GetStarAt(count);
            var light_mc = AsMovieClip(star_mc, "light_mc");
            light_mc.visible = false;
            star_mc.visible = false;
        }

        private pumpkin.display.MovieClip GetStarAt(int count)
        {
            // For example, count 3 looks up star_3_mc.
            return AsMovieClip(mStars_mc, "star_" + count + "_mc");
        }
    }
}
