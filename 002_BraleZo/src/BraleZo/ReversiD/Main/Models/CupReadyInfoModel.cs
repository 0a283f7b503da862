/*
 * Builds cup ready info from a battle area and its bonus list.
 */
using BraleZo.ReversiD.Common;
namespace BraleZo.ReversiD.Main.Models
{
	public class CupReadyInfoModel : AbstractPvPReadyInfoModel
	{
		public CupReadyInfoModel(BattleAreaModel battleArea)
		{
			this.TargetBattleArea = battleArea;
			this.BonusList = this.TargetBattleArea.BonusList;
		}
	}
}
