namespace BraleZo.ReversiD.Views
{
    using pumpkin.display;
    using pumpkin.events;

    #pragma warning disable 618

    /// <summary>
    /// ボタン基底クラス
    /// </summary>
    public class Btn : MovieClip
    {
        /// <summary>
        /// Btn のインスタンスを初期化します。
        /// </summary>
        /// <param name="asset">UniSWF オブジェクト</param>
        public Btn(MovieClip asset)
        {
            this.addChild(asset);
            // The whole button is the hit target; child clips never receive mouse events
            // themselves.
            this.mouseChildrenEnabled = false;
        }
    }
}
