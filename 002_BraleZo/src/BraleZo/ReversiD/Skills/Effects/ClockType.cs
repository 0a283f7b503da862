namespace BraleZo.ReversiD.Skills.Effects
{
	/// クロックカウンターの種別
	public enum ClockType{
		/// <summary>
		/// Zero is unknown; CLOCKBOMB values stay at zero or above.
		/// </summary>
		UNKNOWN = 0,
		LIFETIME,		//LifeTimeの数値部分と等値
		CLOCKBOMB,		//芝刈り等の周期見かえし前に表示する数値 (原則0以下の値にはならない)
		CONTENT,		//上期ふたつ以外のなんらかの数値
	}
}
