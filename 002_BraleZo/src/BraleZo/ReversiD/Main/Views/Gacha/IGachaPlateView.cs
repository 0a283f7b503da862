namespace BraleZo.ReversiD.Main.Views.Gacha
{
	/// <summary>
	/// ガチャのプレート (AbstractGachaPlateView)
	/// </summary>
	public interface IGachaPlateView
	{
	}
}
