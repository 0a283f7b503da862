/*
 * Three ordered presentation parts, Part1 to Part3.
 */
namespace BraleZo.ReversiD.Presentations
{
    public enum PresentationPart
    {
        Part1,
        Part2,
        Part3
    }
}
