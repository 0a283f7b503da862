namespace BraleZo.ReversiD.Main.Views.Tutorial
{
	/// <summary>
	/// チュートリアルのビュー (AbstractTutorialView)
	/// </summary>
	public interface ITutorialView
	{
	}
}
