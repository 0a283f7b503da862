using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// エボリューション判定ヘルパー
    /// </summary>
    public static class EvolutionValidation
    {
        /// <summary>
        /// エボリューション可能かを返す
        /// </summary>
        public static CardDisableReason ValidateEvolution(ImmutableCardModel card)
        {
            // 現在解放されていないので何でもOK
            return CardDisableReason.OK;
        }
    }
}
