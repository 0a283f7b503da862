/*
 * Enables or disables piece interaction according to a PieceMessage.
 */
namespace BraleZo.ReversiD.Presentations.Pieces
{
    public interface IPieceInteraction
    {
        void SetEnabled(PieceMessage message);
    }
}
