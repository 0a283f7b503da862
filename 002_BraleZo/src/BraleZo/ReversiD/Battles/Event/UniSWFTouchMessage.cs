using BraleZo.ReversiD.Battles.Models;
using pumpkin.events;

namespace BraleZo.ReversiD.Battles.Event
{
    /// <summary>
    /// Uni s wf touch message.
    /// </summary>
    public class UniSWFTouchMessage : ITouchMessage
    {
        /// <summary>
        /// Gets the touch event.
        /// </summary>
        /// <value>The touch event.</value>
        public BattleUIEvent TouchEvent { get; private set; }

        /// <summary>
        /// Gets the colleague.
        /// </summary>
        /// <value>The colleague.</value>
        public IColleague Colleague { get; private set; }

        /// <summary>
        /// Gets the event.
        /// </summary>
        /// <value>The event.</value>
        public CEvent Event { get; private set; }

        /// <summary>
        /// Gets or sets the game master.
        /// </summary>
        /// <value>The game master.</value>
        public GameMaster GameMaster { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:BraleZo.ReversiD.Battles.Event.UniSWFTouchMessage"/> class.
        /// </summary>
        /// <param name="touchEvent">Touch event.</param>
        /// <param name="colleague">Colleague.</param>
        /// <param name="cevent">Cevent.</param>
        public UniSWFTouchMessage(BattleUIEvent touchEvent, IColleague colleague, CEvent cevent)
        {
            // All three values are fixed at construction; only GameMaster is set later, by the
            // mediator when it sends.
            TouchEvent = touchEvent;
            Colleague = colleague;
            Event = cevent;
        }

        /// <summary>
        /// Lists every field in one line for logging; null fields show as empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[UniSWFTouchMessage: Colleague={0},TouchEvent={1}, Event={2}, GameMaster={3}]",
                Colleague, TouchEvent, Event, GameMaster);
        }
    }
}
