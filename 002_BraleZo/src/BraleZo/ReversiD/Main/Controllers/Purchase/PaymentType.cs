namespace BraleZo.ReversiD.Main.Controllers
{
	/// <summary>
	/// 商品ラベル: the label the store's products carry, by which a purchase screen asks for its list
	/// (the beginner pack's screen gives its label, 20, as it is; a sale pack asks by its sale's label).
	/// </summary>
	public static class PaymentType
	{
		public const int STAR_PIECE = 10;
		public const int SPECIAL = 30;
	}
}
