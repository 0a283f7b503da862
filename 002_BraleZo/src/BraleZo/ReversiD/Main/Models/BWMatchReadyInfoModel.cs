/*
 * Builds team-match ready info from a battle area, copying its bonus list and first battle-term
 * start time; if that lookup throws, the time stays 0.
 */
namespace BraleZo.ReversiD.Main.Models
{
	public class BWMatchReadyInfoModel : AbstractPvPReadyInfoModel
	{
		public BWMatchReadyInfoModel(BWMatchTeam team, BattleAreaModel battleArea)
		{
			this.BWMatchTeam = team;
			this.TargetBattleArea = battleArea;
			this.BonusList = this.TargetBattleArea.BonusList;
			try
			{
				this.BattleTermFromTime = this.TargetBattleArea.ScheduleList.GetFirstBattleTerm().FromTime;
			}
			catch
			{
			}
		}
	}
}
