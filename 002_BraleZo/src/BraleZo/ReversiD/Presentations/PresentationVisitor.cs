/*
 * Collects the animations for one move of a reversi-style battle and chains them into a single
 * serial Presentation: three serial stages, then a parallel teardown. AddPresentation tags each
 * enumerator with an end time through BattleAnimationScheduler and sends it to a stage chosen by
 * its timing label. Protection, counter-damage and counter-trap tasks for physical and skill
 * attacks are held in separate parallel routines, each created on first use. SetATK_SKILL_Delay
 * checks which of those routines exist to pick how long after the current time the attack skill
 * should wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Presentations
{
    public class PresentationVisitor
    {
        protected BattleInitialInfo _battleEnv;
        protected int _battleId;

        /// <summary>
        /// The three serial stages that AddPresentation fills, for Part1, Part2 and Part3 labels in
        /// that order.
        /// </summary>
        private readonly Routine2 before6A;
        private readonly Routine2 before7E;
        private readonly Routine2 after7E;

        public PresentationVisitor(int battleId, IFlipLines fList, bool isPlayersTurn, bool isDrawPhase, BattleInitialInfo battleEnv)
        {
            _battleId = battleId;
            _battleEnv = battleEnv;
            IsPlayersTurn = isPlayersTurn;
            Flist = fList;

            // Location is set only when the flip list and its head exist; otherwise it stays null.
            if (fList != null && fList.Head != null)
            {
                Location = new Location(fList.Head.Col, fList.Head.Row);
            }

            AvoidTask = Routine2.Parallel();
            AvoidTask_Trap = Routine2.Parallel();
            TurnCompleteTask = Routine2.Parallel();
            before6A = Routine2.Serial();
            before7E = Routine2.Serial();
            after7E = Routine2.Serial();
            // In the draw phase teardown does nothing; otherwise it turns off this battle's
            // particles.
            TearDownTask = Routine2.Parallel(isDrawPhase
                                                 ? Routine2.Empty()
                                                 : Routine2.Func(() => { BattleWarmup.DisableParticles(battleId); }));
            HasPhysicalCounterDamageTask = false;
            HasPhysicalTrapTask = false;
            Hock_5A = new Dictionary<ILocation, Func<ILocation, Routine2>>();
            ComboCount = 0;
            // Presentation holds the stage routines themselves, which AddPresentation keeps adding
            // to after construction, so stage order is fixed here while their contents are not.
            Presentation = Routine2.Serial(before6A, before7E, after7E, TearDownTask);
        }

        public Routine2 Presentation { get; private set; }
        public ILocation Location { get; private set; }
        public IFlipLines Flist { get; private set; }
        public GamePiece Piece { get; set; }
        public GameChara Chara { get; set; }

        public ATKDisplay ATKDisp { get; set; }
        public ATKDisplay EHPDisp { get; set; }
        public bool Invoked_3G { get; set; }
        public int ComboCount { get; set; }

        public Routine2 PhysicalProtectionTrapTask { get; private set; }
        public Routine2 PhysicalCounterDamageTask { get; private set; }
        public Routine2 PhysicalCounterTrapTask { get; private set; }
        public Routine2 SkillProtectionTask { get; private set; }
        public Routine2 SkillCounterDamageTask { get; private set; }
        public Routine2 SkillCounterTrapTask { get; private set; }

        public bool HasPhysicalCounterDamageTask { get; private set; }
        public bool HasPhysicalTrapTask { get; private set; }
        public bool HasPhysicalProtection { get; set; }
        public Routine2 AvoidTask_Trap { get; private set; }
        public Routine2 AvoidTask { get; private set; }
        public Routine2 TearDownTask { get; private set; }
        public Dictionary<ILocation, Func<ILocation, Routine2>> Hock_5A { get; set; }
        public bool IsPlayersTurn { get; protected set; }
        public bool HasLastShooting { get; set; }
        public bool HasComboVoice { get; set; }
        public Routine2 TurnCompleteTask { get; set; }
        public bool IsSummoning { get; set; }

        public List<GamePiece> EmphasizedPieces
        {
            get
            {
                // Each flip-line cell is looked up on the board view, and empty cells are dropped;
                // a new list is built on every read.
                List<GamePiece> pieces = Flist.AllCells
                                              .Select(cell => GameBoardView.Instance[cell.Col, cell.Row])
                                              .Where(cell => cell.HasPiece)
                                              .Select(cell => cell.Piece).ToList();

                // The placed piece always goes first, even when Piece has not been set and is
                // null.
                pieces.Insert(0, Piece);

                return pieces;
            }
        }

        public virtual void AddPresentation(string at, IEnumerator presentation, int turnCount, RoutingVisitor visitor)
        {
            // A presentation counts as visual only when the routing visitor did not invoke a
            // placed skill.
            bool isVisualOnlySkill = !visitor.InvokedPlacedSkill;

            presentation = BattleAnimationScheduler.AttachEndTime(at, presentation, isVisualOnlySkill, visitor);

            // GetPresentationPart returns Part3 for any label it does not recognise, so each call
            // adds to exactly one stage.
            switch (GetPresentationPart(at))
            {
                case PresentationPart.Part1:
                    before6A.Add(presentation);
                    break;
                case PresentationPart.Part2:
                    before7E.Add(presentation);
                    break;
                case PresentationPart.Part3:
                    after7E.Add(presentation);
                    break;
            }
        }

        /// <summary>
        /// Each Add*Task method creates its parallel routine on the first call, so a null task
        /// property means nothing was added; SetATK_SKILL_Delay relies on that.
        /// </summary>
        public void AddSkillProtectionTask(params IEnumerator[] tasks)
        {
            if (SkillProtectionTask == null)
            {
                SkillProtectionTask = Routine2.Parallel();
            }
            SkillProtectionTask.Add(tasks);
        }

        public void AddPhysicalProtectionTrapTask(params IEnumerator[] tasks)
        {
            if (PhysicalProtectionTrapTask == null)
            {
                PhysicalProtectionTrapTask = Routine2.Parallel();
            }
            PhysicalProtectionTrapTask.Add(tasks);
            // Protection traps and counter traps both raise the same physical-trap flag.
            HasPhysicalTrapTask = true;
        }

        public void AddPhysicalCounterDamageTask(params IEnumerator[] tasks)
        {
            if (PhysicalCounterDamageTask == null)
            {
                PhysicalCounterDamageTask = Routine2.Parallel();
            }
            PhysicalCounterDamageTask.Add(tasks);
            HasPhysicalCounterDamageTask = true;
        }

        public void AddSkillCounterDamageTask(params IEnumerator[] tasks)
        {
            if (SkillCounterDamageTask == null)
            {
                SkillCounterDamageTask = Routine2.Parallel();
            }
            SkillCounterDamageTask.Add(tasks);
        }

        public void AddPhysicalCounterTrapTask(params IEnumerator[] tasks)
        {
            if (PhysicalCounterTrapTask == null)
            {
                PhysicalCounterTrapTask = Routine2.Parallel();
            }
            PhysicalCounterTrapTask.Add(tasks);
            HasPhysicalTrapTask = true;
        }

        public void AddSkillCounterTrapTask(params IEnumerator[] tasks)
        {
            if (SkillCounterTrapTask == null)
            {
                SkillCounterTrapTask = Routine2.Parallel();
            }
            SkillCounterTrapTask.Add(tasks);
        }

        public static PresentationPart GetPresentationPart(string at)
        {
            // The patterns are not anchored, so a match anywhere in the label counts: "START" or a
            // digit 1 to 6 followed by a capital letter gives Part1 ("5F"), 7 followed by A to D
            // gives Part2 ("7B"), and everything else, such as "7E", falls to Part3.
            if (Regex.IsMatch(at, "START|(1|2|3|4|5|6)[A-Z]"))
            {
                return PresentationPart.Part1;
            }
            if (Regex.IsMatch(at, "7(A|B|C|D)"))
            {
                return PresentationPart.Part2;
            }
            return PresentationPart.Part3;
        }

        /// <summary>
        /// Absolute time in Time.time seconds, not a duration.
        /// </summary>
        public float ATK_SKILL_Delay { get; private set; }

        public void SetATK_SKILL_Delay(RoutingVisitor rVisitor)
        {
            float currentTime = Time.time;
            // With no DAMAGE-type skill among Invoked_5F, no extra wait is added.
            if (!rVisitor.Invoked_5F.Any(skill => skill.Type == SkillType.DAMAGE))
            {
                ATK_SKILL_Delay = currentTime;
                return;
            }

            // Bit flags: 8 for physical counter or trap, 4 for physical protection, 2 for skill
            // counter, 1 for skill protection.
            int tasksType = 0;
            if (HasPhysicalProtection) tasksType |= Convert.ToInt32("0100", 2);
            if (PhysicalProtectionTrapTask != null || HasPhysicalCounterDamageTask || HasPhysicalTrapTask)
                tasksType |= Convert.ToInt32("1000", 2);
            if (SkillProtectionTask != null)
                tasksType |= Convert.ToInt32("0001", 2);
            if (SkillCounterDamageTask != null || SkillCounterTrapTask != null)
                tasksType |= Convert.ToInt32("0010", 2);

            // Because the physical bits are the high ones, any mix containing both physical flags
            // (12 or more) waits 2.5 s, exactly one physical flag (4 to 11) waits 1.8 s, and skill
            // flags alone (0 to 3) wait 0.4 s; for example, protection plus a trap gives 12 and
            // 2.5 s, while a skill counter alone gives 2 and 0.4 s.
            float addTime = tasksType < Convert.ToInt32("1100", 2)
                                ? (tasksType < Convert.ToInt32("0100", 2) ? 0.4f : 1.8f) // 物攻防御時は、ライフ減少アニメーションの予習（0.4秒短縮）
                                : 2.5f;

            ATK_SKILL_Delay = currentTime + addTime;
        }
    }
}
