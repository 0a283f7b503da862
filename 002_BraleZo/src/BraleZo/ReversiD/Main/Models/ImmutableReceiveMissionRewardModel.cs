/*
 * Holds the server's answer to claiming a mission reward, tied to the mission that was claimed.
 * The target is stored before Parse runs because Parse reads its Type and Group to decide which
 * replacement mission, if any, to build.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableReceiveMissionRewardModel : AppModel
    {
        public ImmutableReceiveMissionRewardModel(IMission target, JSONNode node)
        {
            TargetMission = target;
            Parse(node);
        }

        public ImmutableDistRewardsModel DistRewards { get; private set; }
        public MutableMissionModel NewTotalMission { get; private set; }
        public MutableMissionModel NewCompleteMission { get; private set; }
        public IMission TargetMission { get; private set; }

        private void Parse(JSONNode node)
        {
            DistRewards = new ImmutableDistRewardsModel(node);

            if ( node["mission"] != null )
            {
                // 該当結果はMission最終要求定義が変化する場合にのみ実行される
                if (TargetMission.Type == MissionType.TOTAL)
                {   // TOTALは上位表示、進行リストに乗り変えます
                    // The TOTAL replacement is flagged as new. At most one of NewTotalMission and
                    // NewCompleteMission is set, and both stay null when there is no mission key.
                    NewTotalMission = new MutableMissionModel(TargetMission.Type, TargetMission.Group, node["mission"]);
                    NewTotalMission.ChangeNew(true);
                }
                else
                {
                    NewCompleteMission = new MutableMissionModel(TargetMission.Type, TargetMission.Group, node["mission"]);
                }
            }
        }
    }
}
