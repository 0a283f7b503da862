/*
 * Value type that holds a card's cost, attack and HP together.
 */
namespace BraleZo.ReversiD.Main.Models
{
    internal struct BackUpCard
    {
        public int Cost;
        public int ATK;
        public int HP;
    }
}
