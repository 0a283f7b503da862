using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Logger {
	public static class FoxLogger {

		/// <summary>
		/// コンバージョン
		/// </summary>
		public static void SendConversion(string browserAdTrackingURL) {
//			userInstall()だと取得できないため、sendConversionを使用する			
			FoxPlugin.sendConversion (browserAdTrackingURL, Ixdalor.Core.SDK.Platform.Instance.IDFA);
		}

		/// <summary>
		/// ブロンズ２クラスアップ
		/// </summary>
		public static void SendFirstClassUpBr2()
		{
			int id = 7639;
			SendLtv(id);
		}

		/// <summary>
		/// ブロンズ１クラスアップ
		/// </summary>
		public static void SendFirstClassUpBr1()
		{
			int id = 7640;
			SendLtv(id);
		}

		/// <summary>
		/// 課金計測
		/// </summary>
		public static void SendPurchase(int price ) {
//			購入した通貨のいずれか（USD / JPY）を指定
			FoxPlugin.addParameter ("_currency", "JPY");
//			商品の価格
			FoxPlugin.addParameter ("_price", price.ToString ());
			
			// Fixed LTV point id for purchases; the currency and price parameters above must be
			// added before this call so they are attached to it.
			FoxPlugin.sendLtv (10288);

			FoxPlugin.sendEventPurchase (
				"purchase",
				null,
				null,
				null,
				null,
				string.Empty,
				price,
				1,
				"JPY"
			);
		}

		/// <summary>
		/// セッション開始時間のカウント
		/// </summary>
		public static void SendStartSession()
		{
			FoxPlugin.sendStartSession();
		}


		
		/// <summary>
		/// LTV points are sent with the device IDFA from the Ixdalor platform.
		/// </summary>
		private static void SendLtv(int id) 
		{
			FoxPlugin.sendLtv (id, Ixdalor.Core.SDK.Platform.Instance.IDFA);
		}


		
	}	
	
}
