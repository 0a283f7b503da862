/*
 * Holds a deck regulation read from a JSON node. It stores a cost limit, an official-rule flag and
 * a target deck master, plus a flag meaning some deck-master rule exists without a fixed target.
 * HasRule reports whether any of these is set. The two setters keep the target and the flag
 * exclusive: while a known target is set, the flag stays false.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// デッキのレギュレーション情報モデル
    /// </summary>
    public class DeckRuleModel : AppModel, IDeckRule, IBattleRule
    {
        public DeckRuleModel( JSONNode node )
        {
            Parse( node );
        }

        /// <summary>
        /// デッキコスト制限値
        /// </summary>
        public int DeckCost { get; private set; }

        /// <summary>
        /// 公式レギュレーション
        /// </summary>
        public bool IsOfficialRule{ get; private set; }

        /// <summary>
        /// 指定の先生
        /// </summary>
        public DeckMaster TargetDeckMaster{ get; private set; }

        /// <summary>
        /// 先生指定ルールがあるかどうか
        /// </summary>
        public bool IsExistAnyDeckMasterState{ get; private set; }

        public const int OFFICIAL_RULE_MAX_COST = 180;

        /// <summary>
        /// 何かしらの設定があるかどうか
        /// </summary>
        public bool HasRule
        {
            get 
            {
                // Any one of the four settings counts as a rule. For example, cost 0, no official
                // rule and an UNKNOWN master still return true when the flag is set.
                if (DeckCost > 0)
                {
                    return true;
                }
                if (IsOfficialRule)
                {
                    return true;
                }
                if (TargetDeckMaster != Common.DeckMaster.UNKNOWN)
                {
                    return true;
                }
                if (IsExistAnyDeckMasterState)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// ターゲットとする先生をセットする
        /// </summary>
        /// <param name="deckMaster"></param>
        public void SetTargetDecKMaster( DeckMaster deckMaster )
        {
            TargetDeckMaster = deckMaster;
            // Setting UNKNOWN leaves the flag as it was; only a known master clears it.
            if( TargetDeckMaster != Common.DeckMaster.UNKNOWN )
            {
                IsExistAnyDeckMasterState = false;
            }
        }

        /// <summary>
        /// 先生指定のルールがあるかどうかをセットする
        /// </summary>
        /// <param name="exist"></param>
        public void SetIsExistAnyDeckMasterState( bool exist )
        {
            // A known target takes precedence: the flag is forced false and the argument is
            // ignored.
            if( TargetDeckMaster != Common.DeckMaster.UNKNOWN ) 
            {
                IsExistAnyDeckMasterState = false;
                return;
            }

            IsExistAnyDeckMasterState = exist;
        }

        #region private methods

        /// <summary>
        /// The flag is not read from the node; it changes only through the setters.
        /// </summary>
        private void Parse( JSONNode node )
        {
            DeckCost = ParseJSONValue( node, "deck_cost", 0 );
            IsOfficialRule = ParseJSONValue( node, "official_rule", false);
            TargetDeckMaster = ParseEnum<DeckMaster>(node, "deck_master");
        }
        #endregion private methods
    }
}
