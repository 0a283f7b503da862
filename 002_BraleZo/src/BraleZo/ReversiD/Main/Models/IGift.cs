/*
 * A gift with an id, title, reward, new flag and times for receipt, opening and expiry, plus a
 * check on whether it is open.
 */
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public interface IGift
    {
        int Id { get; }
        string Title { get; }
        /// <summary>
        /// 付与日時
        /// </summary>
        double ReceiveTime { get; }
        double OpenTime { get; }
        double ExpireTime { get; }
        ImmutableRewardModel Reward { get; }
        bool IsNew { get; }
        bool IsOpen();
    }
}
