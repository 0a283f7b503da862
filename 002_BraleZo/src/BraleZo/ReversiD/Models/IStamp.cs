namespace BraleZo.ReversiD.Models
{
	public interface IStamp
	{
		/// <summary>
		/// ID(Constants.ConstDefine.StampList.csで使用している名前に統一)
		/// </summary>
		string Id { get;}
		
		/// <summary>
		/// アタッチした時の盤面上でのindex
		/// </summary>
		int[] SetIndex { get;}
	}
}
