/*
 * Connecting screen used when the battle info step is skipped and the deck is already chosen. On
 * Appear it hands the given deck to Ready. With no deck it shows an alert naming the ready type,
 * removes the connecting view and closes the ready flow. Disappear and Destroy only forward to the
 * base class.
 */
using pumpkin.display;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
    public class PvPBattleInfoSkipViewController : AbstractPvPConnectingViewController
    {
        /// <summary>
        /// The deck chosen before this screen; may be null, which Appear turns into an error alert
        /// instead of a battle start.
        /// </summary>
        private CardDeckModel mSelectedDeck;

        #region Constructor
        /// <summary>
        /// The timeout defaults to 30 seconds and is passed, with the ready type, to the base
        /// connecting controller.
        /// </summary>
        public PvPBattleInfoSkipViewController(
                DisplayObjectContainer container,
                PvPReadyType readyType,
                CardDeckModel selectedDeck,
                int timeoutSeconds = 30) : base(container, readyType, timeoutSeconds)
        {
            Content = Content.PVP_BATTLE_INFO_SKIP;
            mSelectedDeck = selectedDeck;
        }
        #endregion
        
        #region IViewController implements
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            
            if (mSelectedDeck != null)
            {
                Ready.SetOwnDeck(mSelectedDeck);
            }
            else
            {
                Alert.Create(CameraHelper.AlertLayer,
                        "バトル準備",
                        "デッキが未決定のため\n" +
                        "バトルを開始できません。\n\n" +
                        "[Type: " + ReadyType + "]",
                        null,
                        "閉じる",
                        "sfx_sys005");
                
                // The connecting view is removed before CloseReady(true); the alert has no
                // callback, so neither step waits for it.
                RemoveConnectingView();
                CloseReady(true);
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
