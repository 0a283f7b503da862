/*
 * Connecting screen for accepting a PvP invite; it sets its Content, and Appear, Disappear and
 * Destroy only forward to AbstractPvPConnectingViewController, which handles the connection and
 * the timeout.
 */
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
    public class PvPInviteAcceptViewController : AbstractPvPConnectingViewController
    {
        #region Constructor
        /// <summary>
        /// The timeout defaults to 30 seconds, the same default as the NPC and battle-info-skip
        /// connecting screens.
        /// </summary>
        public PvPInviteAcceptViewController(
                pumpkin.display.DisplayObjectContainer container,
                PvPReadyType readyType,
                int timeoutSeconds = 30) : base(container, readyType, timeoutSeconds)
        {
            Content = Content.PVP_INVITE_ACCEPT;
        }
        #endregion
        
        #region IViewController implements
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }
        
        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }
        
        public override void Destroy()
        {
            base.Destroy();
        }
        #endregion
    }
}
