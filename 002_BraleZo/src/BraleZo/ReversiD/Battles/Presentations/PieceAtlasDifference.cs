/*
 * Tracks which atlas cell each card's image occupies, separately for the player's and the
 * opponent's cards, keyed by card unique ID. InitializeAtlasMap fills one side from a card list.
 * UpdateEnemyPieceAtlasList later hands the opponent's existing cells to a new card list, reusing
 * cells where it can. GetAtlasAddressByCardUqId looks an address up. GetAddressByTotalIndex turns
 * a flat index into an atlas name plus a cell from 0 to 15, with every 16 indices filling the next
 * atlas.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Battles.Presentations
{
    public class PieceAtlasDifference
    {
        /// <summary>
        /// Used when deserializing with Json.NET; the given dictionaries are stored directly, with
        /// no copy made here.
        /// </summary>
        [JsonConstructor]
        public PieceAtlasDifference(Dictionary<string, PieceAtlasCellInfo> playerAtlasTable, Dictionary<string, PieceAtlasCellInfo> enemyAtlasTable)
        {
            PlayerAtlasTable = playerAtlasTable;
            EnemyAtlasTable = enemyAtlasTable;
        }

        public PieceAtlasDifference()
        {
            PlayerAtlasTable = new Dictionary<string, PieceAtlasCellInfo>();
            EnemyAtlasTable = new Dictionary<string, PieceAtlasCellInfo>();
        }

        // 自分のカードアトラスの差分情報
        public Dictionary<string, PieceAtlasCellInfo> PlayerAtlasTable { get; private set; }

        // 相手のカードアトラスの差分情報
        public Dictionary<string, PieceAtlasCellInfo> EnemyAtlasTable { get; private set; }


        // プレイヤーと相手のカードに紐づくアトラスアドレスを管理する
        public Dictionary<string, PieceAtlasCellInfo> InitializeAtlasMap(PlayerType type, List<ICard> cards, bool firstPlay = false, bool isPvP = false)
        {
            // Opponent numbering starts at 16, or at 17 outside PvP, so its cells begin in the
            // second atlas. With firstPlay set, each card's own AtlasIndex is used instead (plus
            // 16 for the opponent). Otherwise the card's list position is added: an opponent card
            // at i = 2 outside PvP gets 19, which is EFFECT_BASE cell 3.
            var startIndex = type == PlayerType.PLAYER ? 0 : (isPvP ? 16 : 17);
            // ToDictionary throws if two cards share a unique ID.
            var result = cards
                .Select((card, i) =>
                new PieceAtlasCellInfo(card.UqId, card.Id, card.Tribe, type,
                GetAddressByTotalIndex(firstPlay ?
                (type == PlayerType.PLAYER ? card.AtlasIndex : card.AtlasIndex + 16) :
                (startIndex + i)))
                ).ToDictionary(u => u.UniqueID, u => u);

            // The stored table is a separate dictionary from the returned one, so later changes
            // the caller makes to the result don't reach the table.
            if (type == PlayerType.PLAYER)
            {
                PlayerAtlasTable = new Dictionary<string, PieceAtlasCellInfo>(result);
            }
            else
            {
                EnemyAtlasTable = new Dictionary<string, PieceAtlasCellInfo>(result);
            }

            return result;
        }

        // 相手の場に出しているカードのアトラス情報を更新する
        public Dictionary<string, PieceAtlasCellInfo> UpdateEnemyPieceAtlasList(List<ICard> enemyNewCards)
        {
            // The first pass gives each new card the cell of an old entry with the same card ID.
            // The second pass gives each remaining card the cell of the first old entry still
            // left. Only second-pass entries are returned, so the caller gets just the cards whose
            // cell now holds a different card.
            var reuseTable = new Dictionary<string, PieceAtlasCellInfo>();
            var newTable = new Dictionary<string, PieceAtlasCellInfo>();

            var tmpList = new List<ICard>();
            enemyNewCards.ForEach(newCard =>
            {
                // 前回と今回のバトルで同じカードがあれば取り出した座標をそのまま使い回す
                EnemyAtlasTable.Keys.ToList().ForEach(lastBattleUniqueID =>
                {
                    // 前回と今回でカードのIDが一緒で、差分情報にまだ格納されていない
                    if (newCard.Id == EnemyAtlasTable[lastBattleUniqueID].CardID && !reuseTable.ContainsKey(newCard.UqId))
                    {
                        // After a match, later old entries are skipped by the ContainsKey check,
                        // so each new card claims at most one old cell. Removing that entry stops
                        // another new card from claiming the same cell.
                        reuseTable.Add(newCard.UqId, new PieceAtlasCellInfo(newCard.UqId, newCard.Id, newCard.Tribe, PlayerType.OPPONENT, EnemyAtlasTable[lastBattleUniqueID].Address));
                        // 一致したら、古いカード一覧から除く
                        EnemyAtlasTable.Remove(lastBattleUniqueID);
                    }
                });
                // 使い回し対象じゃないカードは残しておいて後で新しく情報を作る
                if (!reuseTable.ContainsKey(newCard.UqId))
                {
                    tmpList.Add(newCard);
                }
            });
            // 残ったカードの情報を新しく作る
            tmpList.ForEach(remainCard =>
            {
                // The key list is taken anew for each remaining card, after earlier cards removed
                // their entries; if no old entries are left, the card gets no entry at all.
                EnemyAtlasTable.Keys.ToList().ForEach(lastBattleUniqueID =>
                {
                    // 古くなったカードの情報を取り出してあげて、新しいカードに詰め替えて返す
                    if (!newTable.ContainsKey(remainCard.UqId))
                    {
                        newTable.Add(remainCard.UqId, new PieceAtlasCellInfo(remainCard.UqId, remainCard.Id, remainCard.Tribe, PlayerType.OPPONENT, EnemyAtlasTable[lastBattleUniqueID].Address));
                        EnemyAtlasTable.Remove(lastBattleUniqueID);
                    }
                });
            });
            // Old entries that nobody claimed are kept here, so their cells stay available to
            // later battles.
            EnemyAtlasTable = reuseTable.Concat(newTable)
                .Concat(EnemyAtlasTable.Where(x => !reuseTable.ContainsKey(x.Key) && !newTable.ContainsKey(x.Key)))
                .ToDictionary(x => x.Key, x => x.Value);
            return newTable;
        }

        public static PieceAtlasAddress GetAddressByTotalIndex(int totalIndex)
        {
            AtlasName atlasName;

            // Example: 35 falls in 32–47, giving LIVES_COST cell 3; any index outside 0–47 goes to
            // MESSAGE.
            if (totalIndex >= 0 && totalIndex <= 15)
            {
                atlasName = AtlasName.CHARA;
            }
            else if (totalIndex >= 16 && totalIndex <= 31)
            {
                atlasName = AtlasName.EFFECT_BASE;
            }
            else if (totalIndex >= 32 && totalIndex <= 47)
            {
                atlasName = AtlasName.LIVES_COST;

            }
            else
            {
                atlasName = AtlasName.MESSAGE;
            }

            return new PieceAtlasAddress(atlasName, totalIndex % 16);
        }

        public PieceAtlasAddress GetAtlasAddressByCardUqId(string cardUqId)
        {
            if (PlayerAtlasTable.ContainsKey(cardUqId))
            {
                return PlayerAtlasTable[cardUqId].Address;
            }
            if (EnemyAtlasTable.ContainsKey(cardUqId))
            {
                return EnemyAtlasTable[cardUqId].Address;
            }
            // UNKNOWN with cell -1 marks a unique ID found in neither table; the player table is
            // checked first.
            return new PieceAtlasAddress(AtlasName.UNKNOWN, -1);
        }

    }
}
