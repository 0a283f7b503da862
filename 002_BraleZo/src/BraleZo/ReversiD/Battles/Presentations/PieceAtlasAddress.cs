/*
 * Immutable pair of an atlas name and a cell index inside that atlas, used as the Address of a
 * piece's atlas cell info.
 */
namespace BraleZo.ReversiD.Battles.Presentations{
    public struct PieceAtlasAddress{
		public PieceAtlasAddress (AtlasName atlasName, int atlasCellIndex)
		{
			AtlasName = atlasName;
			AtlasCellIndex = atlasCellIndex;
		}

		public AtlasName AtlasName { get; private set;}

		public int AtlasCellIndex { get; private set;}

		public override string ToString ()
		{
			return string.Format ("PieceAtlasAddress:{0}/{1}", AtlasName, AtlasCellIndex);
		}

    }
}
