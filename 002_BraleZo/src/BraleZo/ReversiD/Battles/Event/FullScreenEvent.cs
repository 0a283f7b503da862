using System;
using BraleZo.ReversiD.Utils;
using pumpkin.events;
using TouchScript.Layers;

namespace BraleZo.ReversiD.Battles.Event
{
    /// <summary>
    /// Full screen event.
    /// </summary>
    public class FullScreenEvent : IColleague
    {
        /// <summary>
        /// Undefined means no forwarding: a touch on the layer then only turns the layer off again.
        /// </summary>
        private BattleUIEvent _touchEvent;          //touch event

        /// <summary>
        /// Initializes a new instance of the <see cref="T:BraleZo.ReversiD.Battles.Event.FullScreenEvent"/> class.
        /// </summary>
        public FullScreenEvent()
        {
            // Registers itself on construction, so building a FullScreenEvent is enough to receive
            // touch messages.
            TouchEventMediator.Instance.AddColleague(this);
            BattleMain.FullscreenLayer.TouchBegan += TouchBeganListener;
            SetEvent();
        }

        /// <summary>
        /// send message.
        /// </summary>
        /// <param name="message">message.</param>
        public void SendMessage(ITouchMessage message)
        {
            TouchEventMediator.Instance.Listen(message);
        }

        /// <summary>
        /// receive message.
        /// </summary>
        /// <param name="message">message.</param>
        public void Receive(ITouchMessage message)
        {
            // Events that close a panel turn the full-screen layer on and store the event to send
            // when the next tap lands; the cases that call SetEvent() turn it off and clear the
            // stored event.
            switch (message.TouchEvent)
            {
                //invalid touch event
                case BattleUIEvent.GoToPSpotMatchScene:
                case BattleUIEvent.SelfStatusIcon:
                    SetEvent();
                    break;

                //defined destroyed
                case BattleUIEvent.Destroy:
                    DestroyColleague();
                    break;

                //call back
                case BattleUIEvent.CallBackStatusDetail:
                case BattleUIEvent.CallBackCharaDetail:
                case BattleUIEvent.CallBackSkillDetailFromChara:
                case BattleUIEvent.CallBackSkillDetailFromStatus:
                case BattleUIEvent.CallBackSkillDetailCommon:
                case BattleUIEvent.CallBackChatEmotionWindow:
                case BattleUIEvent.CallBackBoardDetail:
                case BattleUIEvent.TouchScriptDummyEvent:
                    break;

                //close status detail
                case BattleUIEvent.ClosingStatusDetail:
                    // After the status detail closes, the next tap on the layer is forwarded as
                    // ClosingChatPallet.
                    SetEvent(true, BattleUIEvent.ClosingChatPallet);
                    break;

                //stand by open or close
                case BattleUIEvent.OpeningQuestStandingWindow:
                case BattleUIEvent.ClosingQuestStandingWindow:
                    SetEvent();
                    break;

                //stand by not open or close
                case BattleUIEvent.NotOpeningQuestStandingWindow:
                case BattleUIEvent.NotClosingQuestStandingWindow:
                    break;

                //close user profile
                case BattleUIEvent.ClosingUserProfile:
                    SetEvent(true, BattleUIEvent.ClosingChatPallet);
                    break;

                //close chara detail
                case BattleUIEvent.CloseCharaDetail:
                    // The layer is armed only while the UniSWF stage still has a mouse-down
                    // listener; otherwise nothing changes.
                    if (UniSWFUtils.StageRef.hasEventListener(MouseEvent.MOUSE_DOWN))
                        SetEvent(true, BattleUIEvent.CloseCharaDetail);
                    break;

                //close chara detail and start change color
                case BattleUIEvent.CloseCharaDetailColorStart:
                    break;

                //close chara detail and start change skill
                case BattleUIEvent.CloseCharaDetailSkillStart:
                    break;

                //send chat message
                case BattleUIEvent.SendChatMessage:
                    break;

                //send player message
                case BattleUIEvent.SendPlayerMessage:
                    SetEvent();
                    break;

                //send emotion button
                case BattleUIEvent.SendEmotionButton:
                    break;

                //close pop menu
                case BattleUIEvent.ClosingPopMenu:
                    break;

                //close chat panel
                case BattleUIEvent.ClosingChatPallet:
                    break;

                //skip event
                case BattleUIEvent.SkipEvent:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// destroy.
        /// </summary>
        public void DestroyColleague()
        {
            // Unhooks from both the mediator and the layer, then turns the layer off so no
            // forwarded tap can follow.
            TouchEventMediator.Instance.RemoveColleague(this);
            BattleMain.FullscreenLayer.TouchBegan -= TouchBeganListener;
            SetEvent();
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:BraleZo.ReversiD.Battles.Event.FullScreenEvent"/> receivable.
        /// </summary>
        /// <value><c>true</c> if receivable; otherwise, <c>false</c>.</value>
        public bool Receivable
        {
            get { return true; }
        }

        /// <summary>
        /// Sets the event.
        /// </summary>
        /// <param name="value">If set to <c>true</c> value.</param>
        /// <param name="touchEvent">Touch event.</param>
        private void SetEvent(bool value = false, BattleUIEvent touchEvent = BattleUIEvent.Undefined)
        {
            // The stored event is set even when the layer is null, so state stays the same either
            // way.
            if (BattleMain.FullscreenLayer != null)
                BattleMain.FullscreenLayer.enabled = value;
            _touchEvent = touchEvent;
        }

        /// <summary>
        /// Defaults allow calling this with no arguments.
        /// </summary>
        private void TouchBeganListener(object sender = null, EventArgs e = null)
        {
            if (_touchEvent == BattleUIEvent.Undefined)
                SetEvent();
            else
                SendMessage(new TouchScriptMessage(_touchEvent, this, sender, e));
        }
    }
}
