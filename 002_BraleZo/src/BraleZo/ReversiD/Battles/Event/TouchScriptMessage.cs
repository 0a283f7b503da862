using BraleZo.ReversiD.Battles.Models;
using System;

/// <summary>
/// Touch script message.
/// </summary>
namespace BraleZo.ReversiD.Battles.Event
{
    /// <summary>
    /// Message for a touch from the TouchScript layer; it carries the raw sender and args of the
    /// touch so receivers can look at them.
    /// </summary>
    public class TouchScriptMessage : ITouchMessage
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
        /// Gets the sender.
        /// </summary>
        /// <value>The sender.</value>
        public object Sender { get; private set; }

        /// <summary>
        /// Gets the args.
        /// </summary>
        /// <value>The args.</value>
        public EventArgs Args { get; private set; }

        /// <summary>
        /// Gets or sets the game master.
        /// </summary>
        /// <value>The game master.</value>
        public GameMaster GameMaster { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:BraleZo.ReversiD.Battles.Event.TouchScriptMessage"/> class.
        /// </summary>
        /// <param name="touchEvent">Touch event.</param>
        public TouchScriptMessage(BattleUIEvent touchEvent)
        {
            // With this constructor Colleague, Sender and Args stay null.
            TouchEvent = touchEvent;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:BraleZo.ReversiD.Battles.Event.TouchScriptMessage"/> class.
        /// </summary>
        /// <param name="touchEvent">Touch event.</param>
        /// <param name="colleague">Colleague.</param>
        public TouchScriptMessage(BattleUIEvent touchEvent, IColleague colleague, object sender, EventArgs args)
        {
            TouchEvent = touchEvent;
            Colleague = colleague;
            Sender = sender;
            Args = args;
        }

        /// <summary>
        /// Lists every field in one line for logging; null fields show as empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "[TouchScriptMessage: Colleague={0},TouchEvent={1}, Sender={2}, Args={3}, GameMaster={4}]",
                Colleague, TouchEvent, Sender, Args, GameMaster);
        }
    }
}
