/*
 * Builds the backing art for a piece from its rarity. Each plain rank and its "plus" rank share
 * one art clip. Create returns the blinking PieceBack_S subclass for S and S_plus and the plain
 * class for every other rank.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class PieceBack : AppDisplayObjectContainer
	{
		public RarityType RarityType
		{
			get;
			private set;
		}

		public PieceBack(RarityType type)
		{
			RarityType = type;
			// Runs before any subclass constructor body, so mAsset_mc already holds the art when
			// PieceBack_S adds its blinking layers.
			AddChildren();
		}

		public static PieceBack Create(RarityType type)
		{
			if (type == RarityType.S || type == RarityType.S_plus) {
				return new PieceBack_S(type);
			}
			return new PieceBack(type);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		private void AddChildren()
		{
			string linkageName = null;
			// A RarityType not listed here leaves linkageName null when it reaches
			// CreateMovieClip.
			switch (RarityType) {
			case RarityType.A:
			case RarityType.A_plus:
				linkageName = "PieceBack_A";
				break;

			case RarityType.B:
			case RarityType.B_plus:
				linkageName = "PieceBack_B";
				break;

			case RarityType.C:
			case RarityType.C_plus:
				linkageName = "PieceBack_C";
				break;

			case RarityType.S:
			case RarityType.S_plus:
				linkageName = "PieceBack_S";
				break;
			}

			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, linkageName));
		}
	}
}
