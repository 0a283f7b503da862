/*
 * Battle area whose bonus list and time window can be recomputed after parsing. The base
 * constructor parses first, then UpdateSchedule runs; UpdateAll refreshes the bonus list and then
 * the schedule.
 */
namespace BraleZo.ReversiD.Main.Models
{
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Main.Helpers;
    using BraleZo.ReversiD.Models;
    using SimpleJSON;

    public class MutableBattleAreaModel : ImmutableBattleAreaModel
    {
        public MutableBattleAreaModel(BattleAreaType areaType, JSONNode node) : base(areaType, node)
        {
            this.UpdateSchedule();
        }

        public void UpdateAll()
        {
            this.UpdateBonusListInSession();
            this.UpdateSchedule();
        }

        public void UpdateBonusListInSession()
        {
            base.BonusList = base.BonusList.CreateNewList(APIClock.Instance.Now);
        }

        public void UpdateSchedule()
        {
            // Only cups have a ScheduleList, so for other areas the parsed from_time and to_time
            // stay.
            if (base.ScheduleList != null)
            {
                base.CurrentSchedule = base.ScheduleList.GetNow();
                if (base.CurrentSchedule != null)
                {
                    // During a TRUCE or BATTLE term, the window runs from the first battle term's
                    // start to the last battle term's end; any other current term uses its own
                    // from and to times.
                    if ((base.CurrentSchedule.Term == BattleScheduleTerm.TRUCE) || (base.CurrentSchedule.Term == BattleScheduleTerm.BATTLE))
                    {
                        ImmutableBattleScheduleModel firstBattleTerm = base.ScheduleList.GetFirstBattleTerm();
                        ImmutableBattleScheduleModel lastBattleTerm = base.ScheduleList.GetLastBattleTerm();
                        base.FromTime = firstBattleTerm.FromTime;
                        base.ToTime = lastBattleTerm.ToTime;
                    }
                    else
                    {
                        base.FromTime = base.CurrentSchedule.FromTime;
                        base.ToTime = base.CurrentSchedule.ToTime;
                    }
                }
                else if (base.ScheduleList.Count > 0)
                {
                    base.ToTime = 0.0;
                    base.FromTime = 0.0;
                }
            }
        }
    }
}
