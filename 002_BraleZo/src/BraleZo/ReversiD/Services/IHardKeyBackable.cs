#region Usage


#endregion

namespace BraleZo.ReversiD.Services
{
	/// <summary>
	/// ハードキーバック対応インターフェース
	/// </summary>
	public interface IHardKeyBackable
	{
		/// <summary>
		/// ハードキーバックボタンをタップ
		/// </summary>
		void OnTapHardKeyBackButton();
	}
}
