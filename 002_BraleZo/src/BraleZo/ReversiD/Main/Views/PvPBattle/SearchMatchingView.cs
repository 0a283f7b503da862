/*
 * Shows the waiting screen during matchmaking by reusing ConnectingView, which receives the
 * timeout and cancel callbacks unchanged. Each override only calls the base implementation.
 */
namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
    using System;

    public class SearchMatchingView : ConnectingView
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="timeoutCallback">タイムアウト時の処理</param>
        /// <param name="cancelCallback">キャンセルボタン押下時の処理</param>
        public SearchMatchingView(Action timeoutCallback, Action cancelCallback) : base(timeoutCallback, cancelCallback, "SearchClassMatchView") 
        {
            this.AddChildren();
            this.Layout();
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// レイアウト
        /// </summary>
        protected override void Layout()
        {
            base.Layout();
        }

        /// <summary>
        /// 子要素を追加する
        /// </summary>
        protected override void AddChildren()
        {
            base.AddChildren();
        }
    }
}
