namespace BraleZo.ReversiD.Views
{
    using pumpkin.display;
    using pumpkin.events;

    #pragma warning disable 618
    
    /// <summary>
    /// ON OFF ボタン
    /// </summary>
    public class ToggleBtn : MovieClip
    {
        /// <summary>
        /// ビューの本体
        /// </summary>
        protected readonly MovieClip mc;

        /// <summary>
        /// ToggleBtn のインスタンスを初期化する
        /// </summary>
        /// <param name="asset">ビューの本体</param>
        public ToggleBtn(MovieClip asset)
        {
            this.addChild(asset);
            this.mc = asset;
            this.mouseChildrenEnabled = false;
            this.Value = false;
        }

        /// <summary>
        /// Gets or sets ON OFF 情報
        /// </summary>
        public bool Value
        {
            get
            {
                // Frame 2 means ON and frame 1 means OFF; the asset timeline must follow this
                // layout.
                return this.mc.currentFrame == 2;
            }

            set
            {
                this.mc.gotoAndStop(value == false ? 1 : 2);
            }
        }
        
        /// <summary>
        /// 初期化する
        /// </summary>
        public void Initialize()
        {
            this.addEventListener(MouseEvent.MOUSE_DOWN, e =>
            {
                // Toggles on mouse down rather than on release.
                this.Value = !this.Value;
            });
        }

        /// <summary>
        /// リセットする
        /// </summary>
        public virtual void Reset()
        {
            // Removes every MOUSE_DOWN listener on this button, including any added from outside.
            this.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
        }
    }
}
