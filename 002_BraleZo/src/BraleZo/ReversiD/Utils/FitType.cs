namespace BraleZo.ReversiD.Utils
{
	/// <summary>
	/// AUTO fits to the longer side of the screen.
	/// </summary>
	public enum FitType
	{
		AUTO = 0,	//画面の縦横が長い方に合わせる
		HEIGHT,		//縦の長さに合わせる
		WIDTH,		//横の長さに合わせる
	}
}
