/*
 * Builds class-match ready info from the match info and active bonus list, copying season, element
 * correction, date and board id as text.
 */
using BraleZo.ReversiD.Models;
namespace BraleZo.ReversiD.Main.Models
{
	public class ClassMatchReadyInfoModel : AbstractPvPReadyInfoModel
	{
		public ClassMatchReadyInfoModel(ImmutableClassMatchInfoModel info, ImmutableBonusListModel activeBonus)
		{
			this.TargetSeason = info.Status.SeasonReport.Season;
			this.ElementCorrection = info.ElementCorrection;
			this.TargetDate = info.Date;
			this.BoardId = info.BoardId.ToString();
			this.BonusList = activeBonus;
		}
	}
}
