/*
 * Captures a battle's starting facts: the battle number, the board id, who moves first, and the
 * host and guest user ids. It reads these from GameMaster and the PvP singleton. An NPC opponent
 * is recorded as the literal "NPC" instead of an id.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.PvPs;
using Newtonsoft.Json;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// 対戦開始時の状態のクラス
    /// </summary>
    public class BattleStartRecord
    {
        [JsonProperty("no")]
        public string BattleNo;

        [JsonProperty("bid")]
        public string BoardId;

        [JsonProperty("pre")]
        public string Preceding;
        
        [JsonProperty("guid")]
        public string GuestUserId;

        [JsonProperty("huid")]
        public string HostUserId;

        public BattleStartRecord(GameMaster gameMaster)
        {
            BattleNo = gameMaster.Battle.BattleNO;
            BoardId = gameMaster.BattleEnv.GetEnv(gameMaster.Battle.BattleID).BoardId;

            // The same opponentId fills both the first-mover field and the host or guest field, so
            // an NPC appears as "NPC" in both places.
            string opponentId = PvP.Instance.IsOpponentNPC ? "NPC" : PvP.Instance.OpponentID;
            if (gameMaster.HasPlayerInitiative)
            {
                Preceding = PvP.Instance.PlayerID;
            }
            else
            {
                Preceding = opponentId;
            }

            // The local player fills the host or guest slot according to IsHost, and the opponent
            // takes the other slot.
            if (PvP.Instance.IsHost)
            {
                HostUserId = PvP.Instance.PlayerID;
                GuestUserId = opponentId;
            }
            else
            {
                HostUserId = opponentId;
                GuestUserId = PvP.Instance.PlayerID;
            }
        }

    }

}
