/*
 * Screen shown once a match is made, for ready types that need a completion display. It keeps the
 * completion event arguments, adds a ReadyCompletedView while visible and removes it on Disappear
 * or Destroy. When the view reports completion, the arguments go to the navigation controller's
 * MoveToPvPBattle, which checks them again and starts the battle.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Main.Controllers.PvPBattle;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.PvP;


namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
    public class ReadyCompletedViewController : AbstractPvPReadyViewController
    {
        private ReadyCompletedView mCompleted_mc;
        private PvPReadyCompleteEventArgs mReadyCompleteArgs;

        /// <summary>
        /// Logs an error when built for a ready type that should skip this screen, but still
        /// builds.
        /// </summary>
        public ReadyCompletedViewController(pumpkin.display.DisplayObjectContainer container, PvPReadyCompleteEventArgs args) : base(container)
        {
            Content = Content.PVP_READY_COMPLETED;
            Title = "対戦成立";
            ReadyType = args.ReadyType;
            mReadyCompleteArgs = args;
            if (!PvPReadyHelper.RequiredReadyCompleteDisplay(ReadyType)) {
                UnityEngine.Debug.LogError("Logic error. PvPReadyType: " + ReadyType);
            }
        }

        /// <summary>
        /// The view is added after base.Appear so that it is placed on top of the base content.
        /// </summary>
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            AddCompletedView();
        }

        public override void Disappear(bool animated)
        {
            RemoveCompletedView();
            
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            RemoveCompletedView();

            base.Destroy();
        }

        #region プライベート関数
        private void AddCompletedView()
        {
            // Removing first keeps a single completed view when Appear runs again.
            RemoveCompletedView();

            mCompleted_mc = new ReadyCompletedView(()=>
                                                   {
                Complete() ;
            });
            mView_mc.addChild(mCompleted_mc);
        }

        private void RemoveCompletedView()
        {
            if (mCompleted_mc != null)
            {
                mView_mc.removeChild(mCompleted_mc);
                mCompleted_mc = null;
            }
        }
        #endregion

        #region イベント
        /// <summary>
        /// Without a controller it only logs, and the battle does not start.
        /// </summary>
        private void Complete()
        {
            if (Controller != null) {
                Controller.MoveToPvPBattle(mReadyCompleteArgs);   
            } else {
                UnityEngine.Debug.LogError("Controlelr is null");
            }
        }
        #endregion
    }
}
