/*
 * Deck-editing footer built on AbstractFooterView, where the "EditDeckViewFooter" clip holds
 * complete and rule buttons that call the matching callbacks.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
    public class EditDeckViewFooter : AbstractFooterView
    {
        Action mCompleteCallback;
        Action mRuleCallback;

        UIShiftDownButton mCompleteButton;
        UIShiftDownButton mRuleButton;

        public EditDeckViewFooter (Action completeCallback, Action ruleCallback)
        {
            mCompleteCallback = completeCallback;
            mRuleCallback = ruleCallback;

            // Callbacks are stored first, then AddChildren builds the buttons and Layout
            // bottom-aligns the footer.
            AddChildren ();
            Layout ();
        }

        public override void Destroy ()
        {
            // Each button is destroyed before the base container is torn down.
            mCompleteButton.Destroy ();
            mRuleButton.Destroy ();
            base.Destroy ();
        }

        protected override void Layout ()
        {
            base.Layout();
        }

        protected override MovieClip CreateAsset ()
        {
            return LinkageSWF.CreateMovieClip (LinkageSWF.PVP_READY, "EditDeckViewFooter");
        }

        protected override void AddChildren ()
        {
            // The base call creates the asset and finds base_mc, so the buttons can be looked up
            // inside mAsset_mc only after it.
            base.AddChildren ();
            var btn_mc = AsMovieClip (mAsset_mc, "complete_btn");
            mCompleteButton = new UIShiftDownButton (btn_mc, (sender) => {
                mCompleteCallback ();
            });

            var ruleBtn_mc = AsMovieClip (mAsset_mc, "rule_btn");
            mRuleButton = new UIShiftDownButton (ruleBtn_mc, (sender) => {
                mRuleCallback ();
            });
        }
    }
}
