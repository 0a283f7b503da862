/*
 * Describes one item for sale: goods id and price with their current values, a sale window held as
 * doubles, stock count, and class-match purchase limits. It also declares calls to record a
 * purchase, test purchasability at a given unixtime, and refresh sale data.
 */
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	public interface IShopItem
	{
		/// 商品名
		string Name { get; }
		/// 商品ID (GoodsList)
		int GoodsId { get; }
		/// 現在の商品ID
		int CurrentGoodsId { get; }
		/// 価格（Gold）
		int Price { get; }
		/// 現在の価格
		int CurrentPrice { get; }
		/// 売り出し期間（開始）
		double FromTime { get; }
		/// 売り出し期間（終了）
		double ToTime { get; }
		/// 売り出し終了時間（到達時にUpdateSaleInfo()をコール）
		double CurrentToTime { get; }
		/// 在庫数（-1：無制限）
		int RemainCount { get; }

		/// <summary>
		/// These four sale flags are read-only, so only the implementation decides how the open and
		/// close transitions are reported.
		/// </summary>
		bool IsSaleState { get; }
		bool IsSaleNow { get; }
		bool IsSaleCloseFromOpenState { get; }
		bool IsSaleOpenFromCloseState { get; }

		/// クラスポイントの必要値
		int NeedClassPoint { get; }

		/// クラスIDの必要値
		ClassMatchId NeedClassId { get; }

		/// 必要なクラスの名前
		string NeedClassName { get; }

		/// クラスマッチにより、この商品の購入が制限されているかどうか
		bool ExistClassRestricted { get; }

		void Purchased();

		bool Purchasable(double unixtime);

		void UpdateSaleInfo();
	}
}
