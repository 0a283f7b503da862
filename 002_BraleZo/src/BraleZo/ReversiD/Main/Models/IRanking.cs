/*
 * A user's ranking place and points, on top of friend and user data.
 */
namespace BraleZo.ReversiD.Main.Models
{
    public interface IRanking : IFriend, IUser
    {
        long Ranking { get; }
        long Point { get; }
    }
}
