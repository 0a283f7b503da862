/*
 * Adds write access on top of the mission models. MutableMissionModel lets the status and the new
 * flag change, and MutableMissionTypeListModel routes updates to the model for each mission type.
 * The list overrides CreateMissionType so the base builds MutableMissionTypeModel entries, which
 * lets GetMissionType cast them back. Each routing method drops null input or an unknown type and
 * otherwise delegates to the matching MutableMissionTypeModel.
 */
using System;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Models
{
    public class MutableMissionModel : ImmutableMissionModel
    {
        public MutableMissionModel(MissionType type, MissionGroup group, JSONNode node)
            : base(type, group, node) { }

        public void ChangeStatus(MissionStatus newStatus)
        {
            Status = newStatus;
        }

        public void ChangeNew(bool isNew)
        {
            IsNew = isNew;
        }
    }



    public class MutableMissionTypeListModel : ImmutableMissionTypeListModel 
    {
        public MutableMissionTypeListModel(JSONNode node) : base(node) { }

        public MutableMissionTypeModel GetMissionType(MissionType type)
        {
            ImmutableMissionTypeModel src = base.GetMissionType(type);
            if (src == null) { return null; }
            // The as cast yields null if the stored entry is not a MutableMissionTypeModel, so
            // callers get null in that case as well as when the type is missing.
            return base.GetMissionType(type) as MutableMissionTypeModel;
        }

        public void UpdateAvailableMissions(double now)
        {
            // CurrentTime is stored first, and then the same time is pushed to every type.
            CurrentTime = now;

            foreach (MissionType type in mMissionTypes.Keys)
            {
                MutableMissionTypeModel target = GetMissionType(type);
                target.UpdateAvailableMissions(CurrentTime);
            }
        }

        public bool ReceiveReward(IMission source, ImmutableReceiveMissionRewardModel result)
        {
            if (source == null || result == null) { return false; }

            MutableMissionTypeModel target = GetMissionType(source.Type);
            if (target == null) { return false; }

            // Returns false for null arguments or a type with no model, and otherwise returns the
            // type model's result, which is true when its group advanced.
            return target.ReceiveReward(source, result);
        }

        public void ChangeMission(IMission source, MutableMissionModel newMission)
        {
            if (source == null || newMission == null) { return; }

            MutableMissionTypeModel target = GetMissionType(source.Type);
            if (target == null) { return; }

            target.ChangeMission(source, newMission);
        }

        public void ClearMission(MutableMissionModel newMission)
        {
            if (newMission == null) { return; }

            MutableMissionTypeModel target = GetMissionType(newMission.Type);
            if (target == null) { return; }

            // Replaces the stored mission that has the same id through UpdateMission, which also
            // adjusts that type's badge.
            target.UpdateMission(newMission);
        }

        protected override ImmutableMissionTypeModel CreateMissionType(MissionType type, JSONNode node)
        {
            return new MutableMissionTypeModel(type, node);
        }
    }
}
