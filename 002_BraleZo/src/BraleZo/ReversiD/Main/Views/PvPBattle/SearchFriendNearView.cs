/*
 * Shows the waiting screen while looking for a nearby friend. It reuses ConnectingView with this
 * class's name as the asset name and passes the timeout and cancel callbacks through, and every
 * override only defers to the base class.
 */
namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
    using System;

    public class SearchFriendNearView : ConnectingView
    {
        public SearchFriendNearView(Action timeoutCallback, Action cancelCallback)
            : base(timeoutCallback, cancelCallback, typeof(SearchFriendNearView).Name) 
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
