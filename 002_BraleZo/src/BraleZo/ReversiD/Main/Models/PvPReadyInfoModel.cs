/*
 * Ready info whose properties all keep their default values after construction.
 */
namespace BraleZo.ReversiD.Main.Models
{
	public class PvPReadyInfoModel : AbstractPvPReadyInfoModel
	{
		public PvPReadyInfoModel()
		{
		}
	}
}
