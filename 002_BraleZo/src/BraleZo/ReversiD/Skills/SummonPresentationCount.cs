using System.Collections;

namespace BraleZo.ReversiD.Skills
{
    /// <summary>
    /// マルチキャラ召喚の演出が全て完了した時に、処理を再開するためのカウンタ
    /// </summary>
    public class SummonPresentationCount
    {
        /// <summary>
        /// 召喚演出の総数
        /// </summary>
        public int presentationCount = 0;

        /// <summary>
        /// 終了した召喚演出の数
        /// </summary>
        public int finishedPresentationCount = 0;

        /// <summary>
        /// 呼ばれた回数 = 終了した召喚演出の数が、召喚演出の総数に到達しているかどうか。
        /// </summary>
        public bool IsFinished { get { return presentationCount == finishedPresentationCount; } }

        /// <summary>
        /// 召喚演出が終わるまで待つ
        /// </summary>
        public IEnumerator WaitSummonPresentation()
        {
            // Yields once per frame until every presentation has reported finishing.
            while (!IsFinished)
            {
                yield return null;
            }
        }
    }
}
