/*
 * Rates a candidate skill for the AI by adding three separate heuristic terms computed from the
 * visitor's battle state: an aura term, a trap term, and a term for the placed skill and the skill
 * invoked fourth. Each term returns 0 when it does not apply, so the total only reflects the terms
 * that matched. The aura and trap terms look the candidate up by unique id among the state
 * machine's skills. The third term uses the id only to detect the null skill, and otherwise reads
 * the visitor's placed skill and fourth invoked skill. Higher totals favour the candidate.
 */
using System;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using System.Linq;
using System.Text.RegularExpressions;

namespace BraleZo.ReversiD.AI {

    public static class EntryScorer
    {
        /// <summary>
        /// The result is a plain sum. For example, a prevented aura contributes 2 from Aura and 0
        /// from Trap, and Skill's result is added on top.
        /// </summary>
        public static float Score( string skillUqId, RoutingVisitor visitor )
        {
            float rtn = 0f;
            // 現在の状態からAuraかどうかの評価
            rtn += Aura( skillUqId, visitor );
            // TRAP系のスコア
            rtn += Trap( skillUqId, visitor );
            // keepスキル打つかどうかの評価
            rtn += Skill( skillUqId, visitor );
            return rtn;
        }

        private static float Aura( string skillUqId, RoutingVisitor visitor )
        {
            // FirstOrDefault returns the first skill whose unique id matches. When none matches it
            // returns null, and the term is 0.
            var skill = visitor.StateMachine.AllSkills.FirstOrDefault( ( ISkill skill2 ) => {
                return skill2.UqId == skillUqId;
            } );
            if ( skill == null )
            {
                return 0;
            }
            if ( !skill.IsAura )
            {
                return 0;
            }
            // Prevented auras add 2 and all other auras subtract 4, a 6-point swing that depends
            // only on IsPrevented.
            return skill.IsPrevented ? 2 : -4;
        }

        private static float Trap( string skillUqId, RoutingVisitor visitor )
        {
            var skill = visitor.StateMachine.AllSkills.FirstOrDefault( ( ISkill s ) => {
                return s.UqId == skillUqId;
            } );
            if ( skill == null )
            {
                return 0;
            }
            if ( !skill.IsTrap )
            {
                return 0;
            }
            if ( skill.IsPrevented )
            {
                return 0;
            }
            // Regex.IsMatch is not anchored, so any id that contains CTR_T1 or HL_T1, then an
            // optional underscore and at least one digit, matches even with other text around it.
            if ( Regex.IsMatch( skill.Id, "CTR_T1_?\\d+" ) || Regex.IsMatch( skill.Id, "HL_T1_?\\d+" ) )
            {
                var deck = visitor.Deck_Self;
                var hpRatio = (float)deck.CurrentHP / (float)deck.TotalHP;
                // Maps the own HP ratio linearly onto +1..-1: full HP gives -1, half HP gives 0
                // and 25% HP gives 0.5. TotalHP is expected to be nonzero, because float division
                // by zero yields infinity or NaN instead of throwing.
                return hpRatio * -2.0f + 1.0f;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns 1 for the null skill, and 0 when nothing is placed or the placed skill is an
        /// aura or a trap. Otherwise it starts from a +1 bonus for prevention and adds terms that
        /// depend on the fourth invoked skill.
        /// </summary>
        private static float Skill( string skillUqId, RoutingVisitor visitor )
        {
            // スキル未発動だったら
            if ( skillUqId == NullSkillDef.Instance.UqId )
            {
                return 1;
            }

            // インスタンス取ってみる
            var skill = visitor.MVisitor.PlacedSkill;

            // 配置なし
            if ( skill == null )
            {
                return 0;
            }

            // auraは考慮しない
            if ( skill.IsAura )
            {
                return 0;
            }

            // trapは考慮しない
            if ( skill.IsTrap )
            {
                return 0;
            }

            float rtn = 0f;

            // プレックスは微加点
            if ( skill.IsPrevented )
            {
                rtn += 1;
            }

            // ここに来ているのは配置する人

            // 先行後攻だと攻撃しても無駄なのでマイナスする
            if ( visitor.Invoked_4C == null )
            {
                // With no fourth invoked skill, the result is -3, plus 1 if prevented, and the
                // method returns it just below.
                rtn += -3;
            }

            // 4番目に発動スキルを取得
            var use = visitor.Invoked_4C;

            // useさんがnullだったらおしまい
            if ( use == null )
            {
                return rtn;
            }

            var deck = visitor.Deck_Self;
            // Shared by the expanded-HP and HEAL terms below, with the same nonzero TotalHP
            // precondition as in Trap.
            var hpRatio = (float)deck.CurrentHP / (float)deck.TotalHP;

            // keepは角ゲット判定するまでもないはずなので微増
            if ( use.IsKeep )
            {
                // 角が変えれば加点
                var iscorners = visitor.Board.PuttableCells( visitor.TurnOwnerRegion ).Any( ( cell ) => {
                    return cell.IsCorner;
                } );
                // The corner bonus applies only to keep skills, and only when at least one cell
                // the turn owner can play is a corner.
                if ( iscorners )
                {
                    rtn += 2;
                }
            }

            // avoidはかんがえんでえぇやろ
            if ( use.Type == SkillType.AVOID )
            {
                // These checks are not exclusive. Only one SkillType branch can match, but the id
                // patterns further down are tested as well, so one skill can collect several
                // terms.
                rtn += 1;
            }

            // drainて回復するやろ
            if ( use.Type == SkillType.DRAIN )
            {
                rtn += 2;
            }

            // lock_bs、敵BSにAuraがあれば加点
            if ( use.Type == SkillType.LOCK_BS )
            {
                if ( visitor.Deck_Opponent.BackStage.HasAura )
                {
                    rtn += 3;
                }
            }

            // expand_hpは、SC2を配置していたら使える
            if ( use.Type == SkillType.EXPAND_HP )
            {
                // targetになっている列にSC2があると
                var hasBackstage = visitor.Deck_Self.BackStage.AllEntries.Any( ( card ) => {
                    // Tests the primary skill id of each own backstage entry. One match is enough
                    // for the +1.
                    return Regex.IsMatch( card.Skill_Primary.Id , "BF_SC2_?\\d+" );
                } );
                if ( hasBackstage )
                {
                    rtn += 1;
                }
            }

            // expandHPをSC2は積極的に使っていいやろ！
            if ( Regex.IsMatch( use.Id, "BF_SC2_?\\d+" ) )
            {
                if ( deck.IsExpandedTotalHP )
                {
                    // Counts only when TotalHP is already expanded. A ratio of 0.5 gives 0.5*4-1 =
                    // 1, full HP gives -1 and empty HP gives 3.
                    rtn += (1f - hpRatio) * 4 - 1;
                }
            }

            // SC2の回復もおんなじ
            if ( use.Type == SkillType.HEAL )
            {
                // A ratio of 0.2 gives 0.8*5-1 = 3, full HP gives -1, and the term turns positive
                // below a ratio of 0.8.
                rtn += (1f - hpRatio) * 5 - 1;
            }

            // SC3で石巻返し 3枚以上返せるラインがあれば加点もええやろ
            if ( Regex.IsMatch( use.Id, "DMG_SC3_?\\d+" ) || Regex.IsMatch( use.Id, "HL_SC2_?\\d+" ))
            {
                // Simulates a placement on every cell the turn owner can play, using
                // TestPuttingPiece. The check succeeds if any resulting line holds three or more
                // cells.
                var placeCell = visitor.Board.PuttableCells( visitor.TurnOwnerRegion ).Any( ( c ) => {
                    return visitor.Board.TestPuttingPiece( visitor.TurnOwnerRegion, c.Col, c.Row ).Lines.Any( ( line ) => {
                        return line.Cells.Count >= 3;
                    } );
                } );
                // One qualifying cell is enough for +2. If there is none, including when no cell
                // can be played, the term is -1.
                rtn += placeCell ? 2 : -1;
            }

            // SC2で盤面コンプリートを返されたら大変だなぁ
            if ( Regex.IsMatch( use.Id, "DMG_SC2_?\\d+" ) || Regex.IsMatch( use.Id, "HL_SC3_?\\d+" ))
            {
                // 目ごろされていたらやってられん！
                rtn += visitor.Board.GetRegionCells( visitor.TurnOwnerRegion ).Count < 5 ? -1 : 2;
            }

            // それ以外はなし

            return rtn;
        }
    }
}
