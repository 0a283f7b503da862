/*
 * Pairs a path string with the location a piece is placed at and the locations it combos with. The
 * properties are set only in the constructor, but the list stays mutable through its reference.
 */
namespace BraleZo.ReversiD.Battles.Presentations
{
    using System.Collections.Generic;
    using BraleZo.ReversiD.Common;

    public class ComboablePair
    {
        public ComboablePair(string path, ILocation location, List<ILocation> comboLoc)
        {
            Path = path;
            PlacedLocation = location;
            ComboLoc = comboLoc;
        }

        public string Path { get; private set; }

        public ILocation PlacedLocation { get; private set; }

        public List<ILocation> ComboLoc { get; private set; }
    }
}
