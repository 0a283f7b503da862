/*
 * Compares cards by Id alone, so two different card objects with the same Id count as one key, as
 * in a Dictionary; null equals only null.
 */
using System.Collections.Generic;

namespace BraleZo.ReversiD.Models
{
	/// <summary>
	/// カードIDで同一と判断するコンペアラ
	/// </summary>
	/// <remarks>*対象のデータをDictionaryのキーにして使うことを想定しています*</remarks>
	public class CardIdComparer : IEqualityComparer<ICard>
	{
		public CardIdComparer()
		{
		}

		#region IEqualityComparer<ICard>

		public bool Equals(ICard x, ICard y)
		{
			if (object.ReferenceEquals(x, y))
				return true;

			if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
				return false;

			return x.Id == y.Id;
		}

		public int GetHashCode(ICard card)
		{
			// A null card hashes to 0, and equal Ids give equal hashes, which keeps this in step
			// with Equals.
			return !object.ReferenceEquals(card, null) ? card.Id.GetHashCode() : 0;
		}

		#endregion
	}
}
