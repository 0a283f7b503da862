namespace BraleZo.ReversiD.Main.Controllers
{
	/// <summary>
	/// リリアナビの画面 (AbstractLiliaNavPanelViewController)
	/// </summary>
	public interface ILiliaNavViewController
	{
	}
}
