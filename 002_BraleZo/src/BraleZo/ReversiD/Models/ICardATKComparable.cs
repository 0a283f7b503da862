/*
 * Pairs a card with its ATK times a buff, rounded to an int (ATK 120 with buff 1.5 gives 180), and
 * orders pairs by that value alone, lowest first when sorted.
 */
namespace BraleZo.ReversiD.Models
{
    public struct ICardATKComparable : System.IComparable<ICardATKComparable>
    {
        public int Value { get; private set; }
        public ICard Card { get; private set; }

        public ICardATKComparable(ICard card, float buff)
        {
            this.Card = card;
            this.Value = UnityEngine.Mathf.RoundToInt(card.ATK * buff);
        }

        public int CompareTo(ICardATKComparable other)
        {
            return this.Value.CompareTo(other.Value);
        }
    }
}
