namespace BraleZo.ReversiD.Utils
{
	/// <summary>
	/// ログ・レベル
	/// 
	/// NONE
	/// LOG	  	= PF.LogOutput.UNITY(0x01)
	/// WARNING = PF.LogOutput.AKAHANA(0x10)
	/// ERROR 	= PF.LogOutput.SOCKET(0x100)
	/// </summary>
	public enum LogLevel
	{
		/// <summary>
		/// Levels rise in severity from LOG through ERROR.
		/// </summary>
		LOG,
		WARNING,
		ERROR
	};	
}
