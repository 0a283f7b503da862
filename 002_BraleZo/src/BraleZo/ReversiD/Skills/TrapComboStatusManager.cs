/*
 * Records, per skill unique id, whether a trap skill is still set, has fired, or was avoided.
 * Register marks trap skills TRAPPING, and InvokeTrap or AvoidTrap later move primary trap skills
 * to FIRED or PRIMARY_IS_NO_TRAP. Queries treat unknown ids as PRIMARY_IS_NO_TRAP. The dictionary
 * is the only state and is serialized through the JsonProperty field and the JsonConstructor.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Skills
{
    public class TrapComboStatusManager
    {
        public enum TrapComboStatus
        {
            PRIMARY_IS_NO_TRAP,
            TRAPPING,
            FIRED,
        }

        [Newtonsoft.Json.JsonProperty]
        private readonly Dictionary<string, TrapComboStatus> _trapStatus = new Dictionary<string, TrapComboStatus>();

        public TrapComboStatusManager()
        {

        }

        [Newtonsoft.Json.JsonConstructor]
        public TrapComboStatusManager(Dictionary<string, TrapComboStatus> trapStatus)
        {
            // The dictionary passed in is kept as is. Clone passes a fresh copy, so the clone and
            // the original never share statuses.
            _trapStatus = trapStatus;
        }

        public TrapComboStatusManager Clone()
        {
            return new TrapComboStatusManager(new Dictionary<string, TrapComboStatus>(_trapStatus));
        }

        public bool IsComboActive(ISkill primaryOrSecondary)
        {
            // Every status except TRAPPING counts as active, so fired, avoided and unregistered
            // ids all return true.
            return TrapComboStatus.TRAPPING != GetComboStatus(primaryOrSecondary);
        }

        public bool IsActiveTrap(ISkill primaryOrSecondary)
        {
            return TrapComboStatus.TRAPPING == GetComboStatus(primaryOrSecondary);
        }

        public void Register(ISkill primary)
        {
            if (!primary.IsTrap) { return; }

            // A repeat registration logs and keeps the current status, even FIRED.
            if (_trapStatus.ContainsKey(primary.UqId))
            {
                UnityEngine.Debug.LogError($"{primary.UqId}'s already registerd in TrapComboStatusManager");
                return;
            }

            _trapStatus.Add(primary.UqId, TrapComboStatus.TRAPPING);
        }

        private TrapComboStatus GetComboStatus(ISkill primaryOrSecondary)
        {
            var id = primaryOrSecondary.UqId;
            return _trapStatus.ContainsKey(id)
                ? _trapStatus[id]
                : TrapComboStatus.PRIMARY_IS_NO_TRAP;
        }

        public void InvokeTrap(ISkill primaryOrSecondary)
        {
            if (!primaryOrSecondary.IsTrap) { return; }
            if (!primaryOrSecondary.IsPrimary) { return; }
            var id = primaryOrSecondary.UqId;
            // Remove then Add sets the status whether or not the id was registered, so an
            // unregistered primary trap ends up FIRED. Secondary skills are left untouched.
            _trapStatus.Remove(id);
            _trapStatus.Add(id, TrapComboStatus.FIRED);
        }

        public void AvoidTrap(ISkill primaryOrSecondary)
        {
            if (!primaryOrSecondary.IsTrap) { return; }
            if (!primaryOrSecondary.IsPrimary) { return; }
            var id = primaryOrSecondary.UqId;
            _trapStatus.Remove(id);
            _trapStatus.Add(id, TrapComboStatus.PRIMARY_IS_NO_TRAP);
        }
    }
}
