/*
 * Connecting screen that starts a battle against an NPC opponent. On Appear, after the base
 * connecting setup, it asks Ready to start the NPC battle with the board id from the base class.
 * With no opponent it shows an alert, closes the ready flow and removes the connecting view.
 * Disappear and Destroy only forward to the base class.
 */
using UnityEngine;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
    public class NPCReadyViewController : AbstractPvPConnectingViewController
    {
        /// <summary>
        /// May be null when the caller passes no opponent; Appear checks for this before starting
        /// the battle.
        /// </summary>
        private ImmutablePvPBattleOpponentModel mOpponent;
        
        #region Constructor
        /// <summary>
        /// The timeout defaults to 30 seconds and, like the ready type, is handed to the base
        /// connecting controller.
        /// </summary>
        public NPCReadyViewController(
                pumpkin.display.DisplayObjectContainer container,
                PvPReadyType readyType,
                ImmutablePvPBattleOpponentModel opponet,
                int timeoutSeconds = 30) : base(container, readyType, timeoutSeconds)
        {
            Content = Content.PVP_NPC_READY;
            mOpponent = opponet;
        }
        #endregion
        
        #region IViewController implements
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            
            if (mOpponent != null)
            {
                Ready.BattleToNPC(ReadyType, mOpponent, GetBoaradId());
            }
            else
            {
                // The alert has no callback, so the flow closes at once rather than waiting for
                // the player to dismiss it.
                Alert.Create(CameraHelper.AlertLayer,
                        "バトル準備",
                        "対戦相手が不明のため\n" +
                        "バトルを開始できません。\n\n" +
                        "[Type: " + ReadyType + "]",
                        null,
                        "閉じる",
                        "sfx_sys005");
                
                // CloseReady(true) runs before the connecting view is removed;
                // PvPBattleInfoSkipViewController uses the opposite order.
                CloseReady(true);
                RemoveConnectingView();
            }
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
