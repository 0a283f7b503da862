namespace BraleZo.ReversiD.Campaign
{
	/// <summary>
	/// プロキシ系データの破棄を行う
	/// </summary>
	public class ProxyDisposer
	{
		/// <summary>
		/// 破棄する
		/// </summary>
		/// <param name="proxy">Proxy.</param>
		public static void Dispose (IProxy proxy)
		{
			// Each proxy decides how it is disposed; a null proxy throws here.
			proxy.Dispose ();
		}
	}
}
