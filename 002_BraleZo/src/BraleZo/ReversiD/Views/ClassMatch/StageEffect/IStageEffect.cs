namespace BraleZo.ReversiD.Views.ClassMatch.StageEffect
{
	/// <summary>
	/// クラスマッチの演出で描画されるエフェクトインターフェース
	/// </summary>
	public interface IStageEffect
	{
		/// <summary>
		/// 破棄
		/// </summary>
		void Dispose();
	}
}
