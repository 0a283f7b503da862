namespace BraleZo.ReversiD.Main.Controllers
{
	/// <summary>
	/// チュートリアルの画面 (AbstractTutorialController)
	/// </summary>
	public interface ITutorialController
	{
	}
}
