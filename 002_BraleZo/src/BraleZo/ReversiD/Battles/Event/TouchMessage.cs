using BraleZo.ReversiD.Battles.Models;
using pumpkin.events;

namespace BraleZo.ReversiD.Battles.Event
{
    /// <summary>
    /// Touch message.
    /// </summary>
    public class TouchMessage : ITouchMessage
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
        /// Gets or sets the game master.
        /// </summary>
        /// <value>The game master.</value>
        public GameMaster GameMaster { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:BraleZo.ReversiD.Battles.Event.TouchMessage"/> class.
        /// </summary>
        /// <param name="touchEvent">Touch event.</param>
        public TouchMessage(BattleUIEvent touchEvent)
        {
            // Colleague stays null here; the mediator fills GameMaster when it sends the message.
            TouchEvent = touchEvent;
        }
    }
}
