namespace BraleZo.ReversiD.Campaign
{
	/// <summary>
	/// プロキシ系データ。ProxyDisposerが破棄する
	/// </summary>
	public interface IProxy
	{
		void Dispose ();
	}
}
