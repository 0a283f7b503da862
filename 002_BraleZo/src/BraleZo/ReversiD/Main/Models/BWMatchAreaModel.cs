/*
 * Builds a BWMatch event area from a server JSON node. It adds the match id and name, number,
 * schedule list, win streak, today's rewards and team-bound deck rules on top of the event-area
 * fields. The constructor parses once more after the base constructors, then sets the event types
 * to BWMATCH and BW and picks the current schedule window. SetTeam later replaces the parsed team
 * and pushes the chosen deck master into the DeckRuleModel.
 */
using System;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// BWマッチのエリア情報
    /// </summary>
    public class BWMatchAreaModel : EventAreaModel
    {
        /// <summary>
        /// コンストラクタ（匿名ユーザを含むサーバーで管理してるユーザ）
        /// </summary>
        /// <param name="node"></param>
        public BWMatchAreaModel(SimpleJSON.JSONNode node) : base(node)
        {
            // Parse is virtual, so the base constructors have already run this override. This pass
            // runs after all of them. Each pass rebuilds the schedule, rewards and deck rule from
            // the same node.
            Parse(node);

            // These are set after Parse because EventAreaModel.Parse writes EventType from the
            // node's event_type, and these assignments override it.
            EventAreaType = BattleEventAreaType.BWMATCH;
            EventType = Common.EventBattleType.BW;

            // This must follow Parse, because it reads the ScheduleList that this class's Parse
            // builds.
            UpdateSchedule();
        }

        /// <summary>
        /// ユーザが選択したチーム
        /// </summary>
        public BWMatchTeam Team { get; private set; }

        /// <summary>
        /// ユーザが選択したチームをセットする
        /// </summary>
        /// <param name="entryTeam">エントリーしてるチーム</param>
        /// <param name="deckMaster">エントリーデッキの先生</param>
        public void SetTeam( BWMatchTeam entryTeam, Common.DeckMaster deckMaster )
        {
            Team = entryTeam;
            // The guard means a missing rule model only skips the deck master; Team is still
            // updated.
            if( DeckRuleModel != null )
            {
                DeckRuleModel.SetTargetDecKMaster( deckMaster );
            }
        }

        #region override

        protected override void Parse(JSONNode node)
        {
            base.Parse(node);

            Id = ParseJSONValue(node, "bwmatch_id", string.Empty);
            Name = ParseJSONValue(node, "bwmatch_name", string.Empty);
            Num = ParseJSONValue( node, "num", 0 );

            ScheduleList = new ImmutableBattleScheduleListModel(node[ "schedule" ] );
            ContinuousWinCount = ParseJSONValue(node, "continuous_win_cnt", 0L);

            ParseRewards(node, "today_reward");

            Team = ParseEnum<BWMatchTeam>(node, "team");
            // A known team binds the rule to that team's deck master. The key is the enum name
            // lowercased plus _deck_type, so it only finds a value when the name lines up with the
            // w and b prefixes read below.
            if( Team != BWMatchTeam.UNKNOWN )
            {
                //選択したパーティーの先生
                var key = Team.ToString().ToLower() + "_deck_type";
                var deckMasterType = ParseEnum<Common.DeckMaster>(node, key );
                DeckRuleModel.SetTargetDecKMaster( deckMasterType );
            }
            else
            {
                // With no team chosen, the rule only records whether either side has a deck
                // master. DeckRuleModel ignores this flag if deck_master already named a target.
                var deckType = ParseEnum<Common.DeckMaster>(node, "w_deck_type" );
                var deckType2 = ParseEnum<Common.DeckMaster>(node, "b_deck_type" );

                DeckRuleModel.SetIsExistAnyDeckMasterState( (deckType != Common.DeckMaster.UNKNOWN) || (deckType2 != Common.DeckMaster.UNKNOWN) );
            }

            // Replaces the regulation that the base parse read from regulation with this node's
            // deck_regulation.
            Regulation = ParseJSONValue(node, "deck_regulation", string.Empty);
        }

        #endregion override
    }
}
