/*
 * Runs the draw step of a turn (state "2A"). Exec registers the skills of newly placed or drawn
 * cards with the state machine, then builds the skills this state generates. Aura skills among
 * them get their start condition swapped and are marked dead if they cannot start. The live auras
 * go into visitor.EntriedAura for state 2B. Exec also stores the newly entered cards in
 * visitor.NewEntry_self and NewEntry_opponent, and Presentation reads them to animate the back
 * stage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    // オーラ付与
    class TurnState_2A : TurnState
    {
        public TurnState_2A() : base("2A", "ドロー演出")
        {
        }

        /// <summary>
        /// Turn 1 registers both players' whole back stage, turn 2 registers nothing, and later
        /// turns replace only the card just placed.
        /// </summary>
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // A pass traverse skips everything, including the aura list and charge registration
            // below.
            if (mVisitor.IsPassTraverse)
                return;

            var turn = mVisitor.TurnCount;
            IDeck self = mVisitor.Deck_self;
            // On turn 1 both players' back-stage skills are registered in one go, unless the run
            // comes from the AI.
            if (turn == 1 && !visitor.ByAI)
            {
                IDeck opp = mVisitor.Deck_opponent;

                // AI展開時は展開用のメソッドを呼ぶのでスキップ
                try
                {
                    self.BackStage.AllEntries
                        .ForEach(card => {
                            // Only primary-skill registration is wrapped in try, so a failure here
                            // is logged and the secondary and opponent registrations below still
                            // run.
                            stateMachine.RegisterSkill(card.Skill_Primary);
                        });
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                    // Logs each back-stage entry so the card that broke registration can be found.
                    self.BackStage.AllEntries
                        .ForEach(UnityEngine.Debug.LogError);
                }

                //自分手駒をスキル登録
                self.BackStage.AllEntries
                    .ForEach(card => stateMachine.RegisterSkill(card.Skill_Secondary));

                //相手手駒全登録
                opp.BackStage.AllEntries
                    .ForEach(card => {
                        stateMachine.RegisterSkill(card.Skill_Primary);
                    });

                opp.BackStage.AllEntries
                    .ForEach(card => stateMachine.RegisterSkill(card.Skill_Secondary));

                //展開したので以後、自動展開しません。
                visitor.NewEntry_self = self.BackStage.AllEntries;
                // Recording the whole back stage here is what Presentation later uses to lay out
                // both sides on turn 1.
                visitor.NewEntry_opponent = opp.BackStage.AllEntries;

            }
            else if (turn > 2 && !visitor.ByAI)
            {
                // 置いた手駒を補充する
                ICard card = mVisitor.Card;
                // With no placed card nothing is drawn, and NewEntry_self keeps whatever value it
                // already had.
                if (card != null)
                {
                    // RemoveThenDrawOne may return null, for example when nothing is left to draw,
                    // and then nothing is registered.
                    var drawCard = self.RemoveThenDrawOne();
                    //スキル登録
                    if (drawCard != null)
                    {
                        stateMachine.RegisterSkill(drawCard.Skill_Primary);
                        stateMachine.RegisterSkill(drawCard.Skill_Secondary);
                        // Only the drawn card counts as a new entry, so the charge registration
                        // below and the turn-3-onward Presentation only touch that card.
                        visitor.NewEntry_self = new List<ICard>() {drawCard};
                    }
                }

            }

            //起動スキルを登録
            var generated = CreateSkillThenRegisterInvokeAndRemove(mVisitor, stateMachine, Region.BOTH);

            // オーラのプリトリガーフラグ。
            generated?.ForEach(skill =>
            {
                if (!skill.IsAura) return;
                // The current start condition is identified by the text its ToString() returns, so
                // each branch matches only that exact text.
                if (skill.Condition_Start.ToString() == "BraleZo.ReversiD.Skills.DefaultCondition")
                {
                    skill.OverrideCondition_Start(new AlwaysSuccess());
                }
                else if (skill.Condition_Start.ToString() == "BraleZo.ReversiD.Skills.IsLeader")
                {
                    skill.OverrideCondition_Start(new IsLeaderThenAlwaysSuccess());
                }
                else if (skill.Condition_Start.ToString() == "BraleZo.ReversiD.Skills.TribeCount")
                {
                    // The skill's ParamStr is parsed as JSON and handed to the replacement
                    // condition.
                    skill.OverrideCondition_Start(new TribeCountIgnoreRegion(SimpleJSON.JSON.Parse(skill.SkillDef.ParamStr)));
                }
                // An aura whose start condition fails is marked dead, which keeps it out of
                // EntriedAura because of the !IsDead filter below.
                skill.IsDead = !skill.CanStart(mVisitor, visitor);
            });

            //通常オーラ
            visitor.EntriedAura =
                stateMachine.AllSkills
                    .Where(skill => !skill.IsPrevented)
                    .Where(skill => skill.IsAura)
                    .Where(skill => !skill.IsDead)
                    .ToList();

            //(1ターン目以降に展開したキャラが発動する)char_start_playerでスキル登録
            if (visitor.NewEntry_self != null)
            {
                // Charge-type primary skills of the new cards are added to the registry with the
                // current turn count.
                visitor.NewEntry_self
                    .Where(card => SkillUtils.IsChargeType(card.Skill_Primary))
                    .ToList()
                    .ForEach(card => mVisitor.ChargedValueRegistry.AddChargeSkill(card.Skill_Primary, turn));
            }

            // Opponent charge skills are added only on turn 1, and with the fixed value 2 rather
            // than the turn count.
            if (turn == 1 && visitor.NewEntry_opponent != null)
            {
                visitor.NewEntry_opponent
                    .Where(card => SkillUtils.IsChargeType(card.Skill_Primary))
                    .ToList()
                    .ForEach(card => mVisitor.ChargedValueRegistry.AddChargeSkill(card.Skill_Primary, 2));
            }
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // The pass check mirrors Exec, so nothing is shown when Exec did nothing.
            if (modelVisitor.IsPassTraverse) return Routine2.Empty();

            Region turnRegion = modelVisitor.TurnRegion;
            Region playersRegion = modelVisitor.PlayersRegion;

            IEnumerator updateBackStage;
            // Turn 1 animates both back stages in parallel, with the opponent side placed on the
            // inverted turn region.
            if (modelVisitor.TurnCount == 1)
            {
                updateBackStage = Routine2.Parallel(
                    BattlePresentation.UpdateBackStage(visitor, modelVisitor, turnRegion, playersRegion, visitor.NewEntry_self),
                    BattlePresentation.UpdateBackStage(visitor, modelVisitor, BattleUtils.InvertRegion(turnRegion), playersRegion, visitor.NewEntry_opponent));
            }
            else if (modelVisitor.TurnCount > 2)
            {
                updateBackStage = BattlePresentation.UpdateBackStage(visitor, modelVisitor, turnRegion, playersRegion, visitor.NewEntry_self);
            }
            else
            {
                // Turn 2 has no new entries, so nothing is animated.
                updateBackStage = Routine2.Empty();
            }

            return Routine2.Serial(
                updateBackStage
            );
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_2A());
        }
    }
}
