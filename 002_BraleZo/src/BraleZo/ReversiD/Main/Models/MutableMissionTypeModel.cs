/*
 * Keeps one mission type's full mission list, the subset shown to the player, the current group
 * and the badge count, and updates them as missions change. Each change path ends in
 * UpdateAvailableMissions, which rebuilds the shown subset from mAllMissions using the last time
 * it was given and then sorts it. ReceiveReward drives the claim sequence: mark the mission
 * complete, swap in any replacement from the server, then move to the next group when the current
 * one is done. Badge moves as missions enter or leave ACHIEVE or become COMPLETE.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Models
{
    public class MutableMissionTypeModel : ImmutableMissionTypeModel
    {
        /// <summary>
        /// Holds the last time passed to UpdateAvailableMissions, which later refreshes reuse, so
        /// it stays at the default 0 until the first call.
        /// </summary>
        private double mNow;

        public MutableMissionTypeModel(MissionType type, JSONNode node) 
            : base (type, node) { }

        public void UpdateAvailableMissions(double now)
        {
            mNow = now;

            AvailableDisplayMissions.Clear();

            foreach (IMission mission in mAllMissions)
            {
                // With groups in use, missions in a later group than the current one are hidden.
                // For example, a current group value of 2 hides a mission with group value 3 but
                // keeps values 1 and 2.
                if (HasGroup() && (int)mission.Group - (int)Group > 0)
                {
                    continue;
                }

                // 表示可能なミッション(sessionで括って取り出す)
                if ( mission.IsInSession(mNow) )
                {
                    AvailableDisplayMissions.Add(mission);
                }
            }
            Sort();
        }

        public void ChangeStatus(int id, MissionStatus status )
        {
            foreach (IMission mission in mAllMissions)
            {
                if (mission.Id == id)
                {
                    (mission as MutableMissionModel).ChangeStatus(status);
                    // Only a change to COMPLETE lowers the badge, and the loop stops at the first
                    // mission with the id.
                    if (status == MissionStatus.COMPLETE)
                    {
                        Badge--;
                    }
                    UpdateAvailableMissions(mNow);

                    break;
                }
            }
        }

        // 全部既読にする
        public void ReadMissions()
        {
            AvailableDisplayMissions.ForEach((mission) =>
            {
                // Only missions of the current group lose the new flag, and other shown missions
                // keep theirs.
                if(Group == mission.Group)
                {
                    (mission as MutableMissionModel).ChangeNew(false);
                }
            });
        }

        public void ChangeMission(IMission targetMission, MutableMissionModel newMission)
        {
            // Changeable is cleared before the search, so a second call before it is set true
            // again only logs an error and changes nothing.
            if (!Changeable) { Debug.LogError("ロジックエラー. changeable is " + Changeable); return; }
            Changeable = false;

            foreach (IMission mission in mAllMissions)
            {
                if (mission.Id == targetMission.Id)
                {
                    mAllMissions.Remove(targetMission);
                    mAllMissions.Add(newMission);

                    UpdateAvailableMissions(mNow);

                    // The break right after Remove and Add is required, because continuing a
                    // foreach over a List<T> that was changed throws InvalidOperationException.
                    break;
                }
            }
        }
        
        public void SwapNewTotalMission(IMission oldMission, MutableMissionModel newMission)
        {
            mAllMissions.Remove(oldMission);
            mAllMissions.Add(newMission);

            // Only the incoming mission's state is checked here, and a new mission already in
            // ACHIEVE adds one to the badge.
            if (newMission.Status == MissionStatus.ACHIEVE)
            {
                ChangeBadge(Badge + 1);
            }

            UpdateAvailableMissions(mNow);
        }

        public void UpdateMission(MutableMissionModel updatedMission)
        {
            foreach (IMission mission in mAllMissions)
            {
                if (mission.Id == updatedMission.Id)
                {
                    mAllMissions.Remove(mission);

                    // Badge is adjusted for both sides. Old ACHIEVE with new COMPLETE lowers it by
                    // one, both ACHIEVE leave it unchanged, and old COMPLETE with new ACHIEVE
                    // raises it by one.
                    if (mission.Status == MissionStatus.ACHIEVE)
                    {
                        ChangeBadge(Badge - 1);
                    }

                    mAllMissions.Add(updatedMission);

                    if (updatedMission.Status == MissionStatus.ACHIEVE)
                    {
                        ChangeBadge(Badge + 1);
                    }

                    UpdateAvailableMissions(mNow);
                    // Stops right after changing mAllMissions, for the same reason as in
                    // ChangeMission.
                    break;
                }
            }
        }

        public bool ReceiveReward(IMission source, ImmutableReceiveMissionRewardModel result)
        {
            // 受取処理 //
            ChangeStatus(source.Id, MissionStatus.COMPLETE);

            // ChangeStatus has already marked the source COMPLETE and refreshed the shown list
            // before any replacement is applied.
            if (result.NewTotalMission != null )
            {   // TOTAL Typeの場合は、AvailableDisplayMissionsのさし替えが必要です。
                SwapNewTotalMission(source, result.NewTotalMission);
            }

            if ( result.NewCompleteMission != null)
            {
                UpdateMission(result.NewCompleteMission);
            }

            // Returns true only when the group moved up, and in that case the shown list already
            // holds the next group's missions.
            return ProgressGroupIfRequired();
        }

        protected override IMission CreateMission(MissionType type, MissionGroup group, JSONNode node)
        {
            return new MutableMissionModel(type, group, node);
        }

        // グループ進行判定。
        private bool ProgressGroupIfRequired()
        {
            if (!HasGroup()) { return false; }

            if (Group == MissionGroup.COMPLETE) { return false; }

            // Group + 1 relies on the next enum value being the next group, and the refresh that
            // follows reveals that group's missions.
            if (IsAllMissionsCompletedPerGroup())
            {  
                // グループを上げる
                Group = Group+1;

                // 該当グループの要素表示
                UpdateAvailableMissions(mNow);

                return true;
            }

            return false;
        }

        private void Sort()
        {
            AvailableDisplayMissions = Sort(AvailableDisplayMissions);
        }

        private List<IMission> Sort(List<IMission> target)
        {
            // A null list is passed through as null.
            if (target == null) { return null; }

            // The keys apply in this order. First comes the group. Next is a status key that maps
            // every non-COMPLETE status to UNKNOWN, so only COMPLETE missions separate out, on the
            // side their enum values give. Then missions whose IsCompleteMission is false come
            // first, and ascending Id breaks the remaining ties.
            IOrderedEnumerable<IMission> list = target
                .OrderBy(mission => mission.Group)
                .ThenBy(mission => mission.Status != MissionStatus.COMPLETE ? MissionStatus.UNKNOWN : mission.Status)
                .ThenBy(mission => !mission.IsCompleteMission ? -1 : 1)
                .ThenBy(mission => mission.Id );

            return list.ToList<IMission>();
        }

        private void ChangeBadge(int newBadge)
        {
            this.Badge = newBadge;
        }
    }
}
