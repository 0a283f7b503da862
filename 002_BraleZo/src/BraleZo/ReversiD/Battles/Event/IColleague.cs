/*
 * Battle UI messaging: colleagues send and receive touch messages, and each message carries its
 * event, the sending colleague and a settable game master.
 */
using BraleZo.ReversiD.Battles.Models;

namespace BraleZo.ReversiD.Battles.Event
{
    public interface IColleague
    {
        void SendMessage(ITouchMessage message = null);
        void Receive(ITouchMessage message);
        bool Receivable { get; }
        void DestroyColleague();
    }

    public interface ITouchMessage
    {
        BattleUIEvent TouchEvent { get; }
        IColleague Colleague { get; }
        GameMaster GameMaster { get; set; }
    }
}
