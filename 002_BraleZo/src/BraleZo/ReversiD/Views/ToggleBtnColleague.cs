/*
 * A toggle button that takes part in the touch mediator. A press does not flip the toggle itself;
 * it sends a TapStampToggleButton message to the shared TouchEventMediator. Incoming messages set
 * the state, or unregister the button on a Destroy message. Initialize must run to register with
 * the mediator and attach the press listener. Reset, or a Destroy message, undoes both. Initialize
 * hides the base method rather than overriding it, so callers must hold this type for it to run,
 * while the virtual Reset runs either way.
 */
namespace BraleZo.ReversiD.Views
{
    using pumpkin.display;
    using BraleZo.ReversiD.Battles.Event;
    using pumpkin.events;

    #pragma warning disable 618
    /// <summary>
    /// ON OFF ボタン
    /// ReceiveができるToggleBtn
    /// </summary>
    public class ToggleBtnColleague : ToggleBtn, IColleague
    {
        /// <summary>
        ///  ToggleBtnColleague のインスタンスを初期化する
        /// </summary>
        /// <param name="asset">ビューの本体</param>
        public ToggleBtnColleague(MovieClip asset) : base(asset)
        {
            
        }

        /// <summary>
        /// 初期化する
        /// </summary>
        public new void Initialize()
        {
            //UICleanupCommandでDestoryMessageを受け取るために登録する
            TouchEventMediator.Instance.AddColleague(this);

            // Unlike the base handler, this one does not change Value; it only forwards the press.
            this.addEventListener(MouseEvent.MOUSE_DOWN, e =>
            {
                OnMouseDownHandler(e);
            });
        }

        /// <summary>
        /// リセットする
        /// </summary>
        public override void Reset()
        {
            // The base call removes the MOUSE_DOWN listeners, and DestroyColleague then
            // unregisters from the mediator.
            base.Reset();

            DestroyColleague();
        }

        /// <summary>
        /// Buttonが押されたらMediatorに送る
        /// </summary>
        /// <param name="e"></param>
        private void OnMouseDownHandler(CEvent e)
        {
            //送るだけ
            SendMessage(new UniSWFTouchMessage(BattleUIEvent.TapStampToggleButton, this, e));
        }

        /// <summary>
        /// ITouchEventMessageを送る
        /// </summary>
        /// <param name="message">メッセージ</param>
        public void SendMessage(ITouchMessage message = null)
        {
            // Every outgoing message goes through the single mediator instance.
            TouchEventMediator.Instance.Listen(message);
        }

        /// <summary>
        /// ITouchEventMessageを受け取る
        /// </summary>
        /// <param name="message">メッセージ</param>
        public void Receive(ITouchMessage message)
        {
            // A tap message sets this button to the opposite of the sender's current Value. A
            // Destroy message unregisters it. Other events are ignored.
            if (message.TouchEvent == BattleUIEvent.TapStampToggleButton)
            {
                //送信元のトグル状態を反転して反映
                this.Value = !((ToggleBtn)message.Colleague).Value;
            }
            else if (message.TouchEvent == BattleUIEvent.Destroy)
            {
                DestroyColleague();
            }
        }

        /// <summary>
        /// 受信可能ならtrue
        /// </summary>
        public bool Receivable
        {
            get
            {
                // Always accepts messages.
                return true;
            }
        }

        /// <summary>
        /// 破棄する
        /// </summary>
        public void DestroyColleague()
        {
            // Unregisters and drops press listeners. Running it again after Reset does no more
            // than repeat the removal.
            TouchEventMediator.Instance.RemoveColleague(this);
            this.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
        }
    }
}
