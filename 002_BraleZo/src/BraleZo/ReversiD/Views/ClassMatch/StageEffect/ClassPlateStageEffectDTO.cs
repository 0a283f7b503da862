/*
 * Holds the outcome of a class match for the plate effect: the class before and after, and whether
 * it went up, went down or changed, all read from a ClassMatchRegistProxy.
 */
using BraleZo.ReversiD.Battles.Models.ClassMatch;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Views.ClassMatch.StageEffect
{
    /// <summary>
    /// クラスマッチ終了に関わるデータ
    /// </summary>
    public class ClassPlateStageEffectDTO
    {
        /// <summary>
        /// Values are read once here and setters are private, so they cannot be changed afterwards.
        /// A null proxy, ClassMatch, before or after record throws here.
        /// </summary>
        public ClassPlateStageEffectDTO(ClassMatchRegistProxy proxy)
        {
            this.ClassMatchBeforeId = proxy.ClassMatch.ClassMatchRegistBefore.ClassID;
            this.ClassMatchAfterId = proxy.ClassMatch.ClassMatchRegistAfter.ClassID;
            this.IsClassUP = proxy.IsClassUp;
            this.IsClassDown = proxy.IsClassDown;
            this.IsClassChanged = proxy.IsClassChanged;
        }

        /// <summary>クラスマッチ開始時のクラス</summary>
        public ClassMatchId ClassMatchBeforeId { get; private set; }
        /// <summary>クラスマッチ終了時のクラス</summary>
        public ClassMatchId ClassMatchAfterId { get; private set; }
        /// <summary> クラスアップしたかどうか </summary>
        public bool IsClassUP { get; private set; }
        /// <summary> クラスダウンしたかどうか </summary>
        public bool IsClassDown { get; private set; }
        /// <summary> クラスが変更されたかどうか </summary>
        public bool IsClassChanged { get; private set; }
    }
}
