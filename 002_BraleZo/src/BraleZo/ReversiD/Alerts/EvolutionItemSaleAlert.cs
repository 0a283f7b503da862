/*
 * Builds a confirmation dialog for selling an evolution material. It shows the item name in a
 * question, the unit price beside a gold icon, a numeric count field of up to three digits, a
 * close button and a sale button. The constructor stores the name and price, then InitBody wires
 * each part into the body clip. SaleCount reads or writes the count held by the input view. The
 * sale button starts disabled and is handed to SetUpInputField together with the input view.
 */
using pumpkin.display;
using pumpkin.swf;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Alerts
{
	/// <summary>
	/// Evolution item sale alert.
	/// </summary>
	public class EvolutionItemSaleAlert : AbstractAlert
	{
        //============================================================
		// Constant:
		//============================================================
        
		/// <summary>
		/// 入力可能桁数.
		/// </summary>
		private const int MAX_DIGITS = 3;
		
        //============================================================
		// Field:
		//============================================================
        
		/// <summary>
		/// アイテム名.
		/// </summary>
		private string mItemName;
		
		/// <summary>
		/// 進化素材の売却価格.
		/// </summary>
		private int mItemPrice;
		
		/// <summary>
		/// info_mc.
		/// </summary>
		private MovieClip mInfo_mc;
			
        /// <summary>
        /// 売却数入力コンポーネント.
        /// </summary>
		private InputNumberView mInput_mc;
		
		/// <summary>
		/// 価格表示.
		/// </summary>
		private MovieClip mPrice_mc;
		private UnityTTFBitmapTextField mPrice_txt;
		
		/// <summary>
		/// 売却ボタン.
		/// </summary>
		private AlertButton mSale_btn;

        //============================================================
		// Public:
		//============================================================
		
		/// <summary>
		/// Initializes a new instance of the <see cref="EvolutionItemSaleAlert"/> class.
		/// </summary>
		/// <param name="itemName">Item name.</param>
		/// <param name="price">Price.</param>
		/// <param name="callback">Callback.</param>
		public EvolutionItemSaleAlert(string itemName, int price, System.Action<IAlert, int> callback) : base(callback) 
        {
            // Name and price must be stored before InitBody, which reads both when it builds the
            // message and the price text.
            mItemName = itemName;
            mItemPrice = price;
            
            InitBody();
            
            //----------------------------------------
			// レイアウト:
			//----------------------------------------
            this.Layout();
		}
		
		public override void Destroy()
		{
		    base.Destroy();
		    
			// After this mInput_mc is null, so SaleCount must not be read or set once the alert is
			// destroyed.
			this.mInput_mc.Destroy();
			this.mInput_mc = null;
		}
		
		/// <summary>
		/// Gets or sets the the number of sale.
		/// </summary>
		public int SaleCount
		{
		    get
		    {
		        return mInput_mc.Number;
		    }
		    set
		    {
		        mInput_mc.Number = value;
		    }
		}

        protected override MovieClip CreateBody()
        {
			var body = this.Linkage("EvolutionItemSaleAlertView");
			var bodyInner = body.getChildByName<MovieClip>("body_mc");
			return bodyInner;
        }

		/// <summary>
		/// Reads mBody_mc, so the body clip must already exist when the constructor runs this.
		/// Buttons come before the input field because AddInputField passes mSale_btn on. SaleCount
		/// is set last because its setter goes through mInput_mc.
		/// </summary>
		private void InitBody()
		{
		    mInfo_mc = this.mBody_mc.AsMovieClip("info_mc");
		    
            //----------------------------------------
            // メッセージ:
            //----------------------------------------
		    AddMessage(mItemName + "を売却しますか？", 240);
		    // A question that wraps onto two lines is placed at y 222 instead of its default
		    // position.
		    if (mMessage_mc.NumOfLines == 2)
            {
                mMessage_mc.y = 222;
            }
            
            //----------------------------------------
            // ボタン:
            //----------------------------------------
			AddButtons();

            //----------------------------------------
            // 進化素材価格:
            //----------------------------------------
			this.addItemPrice();
			
            //----------------------------------------
            // 入力フィールド:
            //----------------------------------------
			this.AddInputField();
			
			//----------------------------------------
            // 売却数:
            //----------------------------------------
            this.SaleCount = 1;
		}
		
		/// <summary>
		/// ボタンを追加.
		/// </summary>
		private void AddButtons()
		{
			AddAlertButton(AbstractAlert.NEGATIVE_INDEX, AbstractAlert.CLOSE_LABEL, AlertButtonStyle.LIGHT_BROWN_2, this.mBody_mc.AsMovieClip("no_btn"));
            mSale_btn = AddAlertButton(AbstractAlert.POSITIVE_INDEX, "売却", AlertButtonStyle.DARK_BROWN_2, this.mBody_mc.AsMovieClip("yes_btn"));
            mSale_btn.Enabled = false;
		}

		/// <summary>
		/// 進化素材価格を追加.
		/// (LEFT アライメントに設定する必要があるので、ここに置いている.)
		/// </summary>
		private void addItemPrice()
		{
			this.mPrice_mc = this.mInfo_mc.AsMovieClip("gold_mc");

		    //価格:
		    pumpkin.text.TextFormat format = null;
		    format = Common.ReversidText.CreateFormat(Common.ReversidText.FONT_NUMBER, Common.ReversidText.COLOR_BROWN_DARK, 54, pumpkin.text.TextFieldAlign.LEFT, false, 1.2f);
		    mPrice_txt = Common.ReversidText.CreateField(format);
		    // The width of gold_mc is read before the text is added as its child, so it covers the
		    // icon alone; with a 60-wide icon the number starts at x 80.
		    mPrice_txt.x = mPrice_mc.width + 20;
		    this.mPrice_mc.addChild(mPrice_txt);
		    mPrice_txt.text = this.mItemPrice.ToString();
            mPrice_txt.width = 200;
		}

        /// <summary>
		/// 数値入力フィールドを追加.
		/// </summary>
		private void AddInputField()
		{
            mInput_mc = new InputNumberView(mInfo_mc.AsMovieClip("input_mc"), 68, MAX_DIGITS);
			this.mInfo_mc.addChild(mInput_mc);
            this.SetUpInputField(this.mInput_mc, this.mSale_btn, 1);
		}
	}
}
