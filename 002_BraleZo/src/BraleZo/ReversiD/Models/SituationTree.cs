/*
 * Builds a look-ahead game tree for the AI. Create resets the static node list, stores the two
 * decks and builds the root from the current board. The root then recursively adds one child for
 * every puttable cell paired with every card of the side to move, stopping at buildDepth or a
 * battle end. Even depths expand the opponent's region and cards, odd depths the player's. Each
 * child's score comes from the IAIStrategy and is scaled when the line ends the battle, and nodes
 * can be found again by their dash-joined id path.
 */
using BraleZo.ReversiD.Common;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Models
{
    /*
     * 先読み用のデータ構造
     */
    internal class SituationTree
    {
        /// <summary>
        /// Every node adds itself here in its constructor; Create replaces the list, so GetTreeByID
        /// only searches the latest tree.
        /// </summary>
        internal static List<SituationTree> allNodes = new List<SituationTree>();
        internal List<SituationTree> children = new List<SituationTree>();
        /// <summary>
        /// Set by Create and cloned by every constructor, so each node starts from the decks given
        /// to Create, not from its parent's decks.
        /// </summary>
        private static MutableDeckModel temp_playerDeck;
        private static MutableDeckModel temp_opponentDeck;

        private static int turn;


        internal SituationTree parent;

        internal ICard placed;
        internal float score;
        internal float ValScore;

        private GameBoardModel gameBoard;
        private int id;
        internal int Depth;
        private int buildDepth;
        private List<ICard> entries_opponent;
        private List<ICard> entries_player;
        private MutableDeckModel opponent;
        private MutableDeckModel player;
        private IAIStrategy strategy;
        private BattleEndReason debug_inttertpt_reason;

        private SituationTree(
            GameBoardModel gameBoard,
            List<ICard> entries_opponent,
            List<ICard> entries_player,
            IAIStrategy strategy,
            int buildDepth)
        {
            this.gameBoard = gameBoard.Clone() as GameBoardModel;
            // The card lists are new List copies, so removing a played card in a child leaves its
            // parent's and siblings' lists untouched.
            this.entries_opponent = new List<ICard>(entries_opponent);
            this.entries_player = new List<ICard>(entries_player);

            this.opponent = temp_opponentDeck.Clone();
            this.player = temp_playerDeck.Clone();

            this.strategy = strategy;

            this.buildDepth = buildDepth;

            allNodes.Add(this);
        }

        internal static SituationTree Create(
            GameMaster gameMaster,
            List<ICard> entries_opponent,
            List<ICard> entries_player,
            MutableDeckModel opponent,
            MutableDeckModel player,
            IAIStrategy strategy,
            int buildDepth)
        {
            turn = gameMaster.TurnCount;

            allNodes = new List<SituationTree>();
            temp_playerDeck = player;
            temp_opponentDeck = opponent;

            SituationTree ccf = new SituationTree(gameMaster.Board, entries_opponent, entries_player, strategy, buildDepth);

            ccf.Build(gameMaster);

            return ccf;
        }

        /// <summary>
        /// Linear search over allNodes comparing path strings such as "0-3-2"; returns the first
        /// match, or null if none matches.
        /// </summary>
        internal static SituationTree GetTreeByID(string depth_id)
        {
            SituationTree ret = null;
            foreach (SituationTree s in allNodes)
            {
                if (s.GetPathString() == depth_id)
                {
                    ret = s;
                    break;
                }
            }
            return ret;
        }

        public override string ToString()
        {
            return string.Format("SituationTree[{0}] {1}/{2} {3}\n({4},{5}) {6}\n{7}",
                GetPathString(),
                score,
                ValScore,
                debug_inttertpt_reason,
                Col,
                Row,
                placed != null ? ((ImmutableCardModel)placed).ToDebugString() : string.Empty,
                gameBoard);
        }

        internal int Col { get; private set; }

        internal int Row { get; private set; }

        /// <summary>
        /// Depth-first: collects nodes with no children into one shared list, so an unexpanded root
        /// returns only itself.
        /// </summary>
        internal List<SituationTree> GetAllLeaves(List<SituationTree> leaves = null)
        {
            if (leaves == null) leaves = new List<SituationTree>();
            if (children.Count == 0)
                leaves.Add(this);
            else
                foreach (SituationTree s in children)
                    s.GetAllLeaves(leaves);
            return leaves;
        }

        /// <summary>
        /// Walks upward: visits this node, then each ancestor up to the root, and never visits
        /// children.
        /// </summary>
        internal void Traverse(System.Action<SituationTree> visitor)
        {
            visitor(this);
            if (parent != null) parent.Traverse(visitor);
        }

        //再帰的にツリーを形成する
        private void Build(GameMaster gm)
        {
            bool isend = gm.Battle.UpdateBattleResult(
                this.gameBoard,
                this.player,
                this.opponent,
                turn,
                gm.BattleEnv.BattleTotal);
            //スコアの調整
            if (this.Depth > 0 && isend)
            {
                if (gm.Battle.Result == BattleResult.LOSE)
                {
                    debug_inttertpt_reason = gm.Battle.Reason;
                    this.score *= 1000000;
                }
                else if (gm.Battle.Result == BattleResult.WIN)
                {
                    debug_inttertpt_reason = gm.Battle.Reason;
                    this.score *= 0.001f;
                }
                return;
            }
            //一定深さまで来ていればツリーを終える
            if (this.Depth >= this.buildDepth)
            {
                return;
            }
            // Writes back the HP values held in temp_playersHP and temp_opponentsHP, which the
            // placement overload records before scoring and the result check.
            player.CurrentHP = temp_playersHP;
            opponent.CurrentHP = temp_opponentsHP;

            //boardを配置可能なセルで埋める
            Region region = GetRegionByDepth(this.Depth);
            List<ICell> cells = this.gameBoard.PuttableCells(region);

            //次に置く(自分の)カードを決める
            List<ICard> entries = GetEntriesByDepth(this.Depth);

            // Child ids count from 1 within each parent and the root keeps id 0, so path 0-3-2 is
            // the root's third child's second child.
            int num = 0;

            long baseTick;
            baseTick = System.DateTime.Now.Ticks;

            // Fan-out is cells times cards: 5 puttable cells and 4 cards give 20 children here,
            // each built to full depth before the next.
            foreach (ICell cell in cells)
            {
                foreach (ICard piece in entries)
                {
                    SituationTree node = new SituationTree(
                        this.gameBoard,
                        this.entries_opponent,
                        this.entries_player,
                        this.strategy,
                        this.buildDepth);
                    node.parent = this;
                    node.Depth = this.Depth + 1;
                    node.id = ++num;

                    node.Build(gm, region, cell, piece);
                    this.children.Add(node);

                    //約0.01秒ごとに10m秒のディレイを入れ
                    //デバイスへの負荷を担保する
                    if (System.DateTime.Now.Ticks - baseTick > 100000)
                    {
                        System.Threading.Thread.Sleep(10);
                        baseTick = System.DateTime.Now.Ticks;
                    }
                }
            }
        }

        private void Build(
            GameMaster gm,
            Region region,
            ICell cell,
            ICard piece)
        {
            if (this.gameBoard == null)
            {
                return;
            }
            this.placed = piece;
            this.Col = cell.Col;
            this.Row = cell.Row;
            temp_playersHP = player.CurrentHP;
            temp_opponentsHP = opponent.CurrentHP;

            this.score = this.strategy.Calcuration(
                this.gameBoard,
                piece,
                cell,
                region,
                this.Depth);

            // Depth minus one is the parent's depth, so this removes the played card from this
            // node's copy of the list the parent picked it from, and descendants, which copy this
            // list, cannot play it again.
            List<ICard> entries = GetEntriesByDepth(this.Depth - 1);
            entries.Remove(piece);

            this.Build(gm);
        }

        private Region GetRegionByDepth(int depth)
        {
            // GetEntriesByDepth uses the same parity, so region and cards always belong to the
            // same side.
            return depth % 2 != 0 ? this.player.Region : this.opponent.Region;
        }

        private List<ICard> GetEntriesByDepth(int depth)
        {
            return depth % 2 != 0 ? this.entries_player : this.entries_opponent;
        }

        private int temp_playersHP;
        private int temp_opponentsHP;

        internal string GetPathString()
        {
            // Each ancestor's id is prefixed with a dash while walking up: root 0, child 3 and
            // grandchild 2 give "0-3-2".
            string ret = id.ToString();
            for (SituationTree s = this;
                s.parent != null;
                s = s.parent)
            {
                ret = s.parent.id + "-" + ret;
            }
            return ret;
        }
    }
}
