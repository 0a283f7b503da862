/*
 * Value describing one piece's atlas cell: its unique and card ids, tribe, player type and the
 * atlas address where its image sits.
 */
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Presentations{
    public struct PieceAtlasCellInfo{
		public PieceAtlasCellInfo (string uniqueId, string cardId, Tribe tribe, PlayerType type, PieceAtlasAddress address)
		{
			UniqueID = uniqueId;
			CardID = cardId;
			Tribe = tribe;
			Type = type;
			Address = address;
		}

		public string UniqueID { get; private set; }
		public string CardID { get; private set; }
		public PlayerType Type { get; private set; }
		public Tribe Tribe { get; private set; }
		public PieceAtlasAddress Address { get; private set; }

		public override string ToString ()
		{
            return string.Format("[PieceAtlasCellInfo: UniqueID={0}, CardID={1}, Type={2}, Tribe={3}, Address={4}]", UniqueID, CardID, Type, Tribe, Address);
		}

		public override bool Equals (object obj)
		{
			return (obj is PieceAtlasCellInfo) && Equals ((PieceAtlasCellInfo)obj);
		}

		// 比較メソッド
		public bool Equals (PieceAtlasCellInfo targetClass)
		{
			// Equality checks the two ids, tribe and type but ignores Address, so two infos that
			// differ only in address compare equal.
			return targetClass.UniqueID.Equals (UniqueID) && targetClass.CardID.Equals (CardID) && targetClass.Tribe.Equals (Tribe) && targetClass.Type.Equals (Type);
		}

		// ハッシュコード生成メソッド
		public override int GetHashCode ()
		{
			// Hashing only UniqueID stays consistent with Equals, because equal values always
			// share a UniqueID.
			return UniqueID.GetHashCode ();
		}
   }
}
