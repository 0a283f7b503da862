/*
 * Holds the single size constant MATCH_SCREEN, whose value is -1.
 */
namespace Ixdalor.Core.Base.Ui
{
    public class UiSize
    {
        /// <summary>
        /// マッチスクリーン
        /// </summary>
        public const int MATCH_SCREEN = -1;
    }
}
