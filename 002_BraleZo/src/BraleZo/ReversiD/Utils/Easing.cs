namespace BraleZo.ReversiD.Utils
{
	/// <summary>
	/// 補完種別
	/// http://easings.net/ja
	/// </summary>
	public enum Easing
	{
		/// <summary>
		/// リニア
		/// </summary>
		linear,
		
		/// <summary>
		/// x^2
		/// </summary>
		easeInQuad,
		
		/// <summary>
		/// -x * (x - 2)
		/// </summary>
		easeOutQuad,
		
		/// <summary>
		/// x <= 0.5 なら 2x^2
		/// x >  0.5 なら (-2x + 4)x - 1
		/// </summary>
		easeInOutQuad,
		
		/// <summary>
		/// 2^(10x - 10)
		/// </summary>
		easeInExpo,
		
		/// <summary>
		/// 1 - 2^(-10x)
		/// </summary>
		easeOutExpo,
		

		/// <summary>
		/// x <= 0.5 なら √(1-(1-2x)^2) / 2
		/// x >  0.5 なら √(1-(-2x + 2)^2) / 2 + 0.5
		/// </summary>
		easeInOutExpo,

		/// <summary>
		/// 2.70158 *(x*x*x) - 1.70158 x*x
		/// </summary>		
		easeInBack,

		/// <summary>
		/// 1 + 2.70158 (x-1)(x-1)(x-1) + 1.70158 (x-1)(x-1)
		/// </summary>	
		easeOutBack,

		/// <summary>
		/// x <= 0.5 なら x^2(7.189819 * x - 2.5949095) / 2
		/// x > 0.5なら (x-1)^2(7.189819 (x - 1) + 2.5949095) / 2 + 1
		/// </summary>			
		easeInOutBack,

		/// <summary>
		/// x <= 0.5 なら (1 - √(1 - (2x) * (2x))) / 2
		/// x >  0.5 なら (√(1 - (-2x + 2)^2) + 1) / 2
		/// </summary>
		easeInOutCirc,

		/// <summary>
		/// These four have no formula note here.
		/// </summary>
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeOutBounce,

	}
}
