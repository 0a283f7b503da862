/*
 * Collects the animation routines produced while one move is resolved and orders them into a
 * single playable presentation. AddPresentation sorts each routine by its skill key into one of
 * three serial stages that play before a teardown step. The Add*Task methods build optional
 * parallel groups for protection and counter effects, and SetATK_SKILL_Delay reads which of those
 * groups exist to choose how long an opposing skill attack waits. A static clock-bomb buff list is
 * shared by every instance, and a per-instance list of counter-trap skills lets callers wait until
 * all in-flight trap presentations have finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Presentations
{

    public class PresentationVisitor
    {
        public List<string> InvokedATKCounter = new List<string>();
        public List<string> InvokedATKPieceCounter = new List<string>();

        protected int _battleId;

        public PresentationVisitor(int battleId, IFlipLines fList, bool isPlayersTurn, bool isDrawPhase, BattleInitialInfo battleEnv)
        {
            _battleId = battleId;
            _battleEnv = battleEnv;
            IsPlayersTurn = isPlayersTurn;
            Flist = fList;
            // Location stays null when there is no flip list or it has no head cell.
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
            // In the draw phase teardown does nothing; otherwise it disables the battle's
            // particles and returns every ATK display to its pool.
            TearDownTask = Routine2.Parallel(
                isDrawPhase
                    ? Routine2.Empty()
                    : Routine2.Func(() =>
                    {
                        BattleWarmup.DisableParticles(battleId);
                        BattleObjectPool.ATKDispPool.ReturnAll();
                    }));
            HasPhysicalCounterDamageTask = false;
            HasPhysicalTrapTask = false;
            Hock_5A = new Dictionary<ILocation, List<Routine2>>();
            ComboCount = 0;
            // The stages run strictly one after another, so everything routed to Part1 finishes
            // before any Part2 routine starts, and teardown runs last.
            Presentation = Routine2.Serial(before6A, before7E, after7E, TearDownTask);
        }

        #region Property
        public Routine2 Presentation { get; protected set; }
        public ILocation Location { get; private set; }
        public IFlipLines Flist { get; private set; }
        public GamePiece Piece { get; set; }
        public GameChara Chara { get; set; }
        public ATKDisplay ATKDisp { get; set; }
        public ATKDisplay EHPDisp { get; set; }
        public bool Invoked_3G { get; set; }
        public int ComboCount { get; set; }
        public Routine2 PhysicalProtectionTrapTask { get; private set; }//物防防御トラップ
        public Routine2 PhysicalCounterDamageTask { get; private set; }//物防反撃（ダメージ）
        public Routine2 PhysicalCounterTrapTask { get; private set; }//物防反撃トラップ
        public Routine2 SkillProtectionTask { get; private set; }//特防防御
        public Routine2 SkillCounterDamageTask { get; private set; }//特防反撃（ダメージ）
        public Routine2 SkillCounterTrapTask { get; private set; }//特防反撃トラップ
        public bool HasPhysicalCounterDamageTask { get; private set; }
        public bool HasPhysicalTrapTask { get; private set; }
        public bool HasPhysicalProtection { get; set; }
        public Routine2 AvoidTask_Trap { get; private set; }
        public Routine2 AvoidTask { get; private set; }
        public Routine2 TearDownTask { get; private set; }
        public Dictionary<ILocation, List<Routine2>> Hock_5A { get; set; }
        public bool IsPlayersTurn { get; protected set; }
        public bool HasLastShooting { get; set; }
        public bool HasComboVoice { get; set; }
        public Routine2 TurnCompleteTask { get; set; }
        public bool IsSummoning { get; set; }
        public List<GamePiece> EmphasizedPieces
        {
            get
            {
                // Needs a non-null Flist. Board cells without a piece are dropped, and Piece is
                // then put at index 0 whatever its value; for three flipped cells of which two
                // hold pieces, the result has three entries with Piece first.
                var cells =
                    Flist.AllCells.Select(cell => GameBoardView.Instance[cell.Col, cell.Row]).Where(cell => cell.HasPiece)
                        .Select(cell => cell.Piece).ToList();
                cells.Insert(0, Piece);
                return cells;
            }
        }

        /// <summary>
        /// A null argument leaves the previous list in place. A non-null one is stored by
        /// reference, so the caller's list is the one later cleared.
        /// </summary>
        public static void SetInvokedClockBombBuff(List<ISkill> invokedBuff)
        {
            if (invokedBuff == null)
            {
                return;
            }
            invokedClockBuff = invokedBuff;
        }

        public static List<ISkill> GetInvokedClockBomBuff_ThenForget()
        {
            // The stored list is copied before Clear, so the caller keeps the buffs while the
            // shared list, and the list passed to SetInvokedClockBombBuff, is emptied.
            var buff = new List<ISkill>(invokedClockBuff);
            invokedClockBuff.Clear();
            return buff;
        }

        private static List<ISkill> invokedClockBuff = new List<ISkill>();

        #endregion
        public virtual void AddPresentation(string at, IEnumerator presentation, int turnCount, RoutingVisitor visitor)
        {
            // The end time is attached only when the routing visitor reports no placed skill.
            var withEndTime = !visitor.InvokedPlacedSkill;
            presentation = BattleAnimationScheduler.AttachEndTime(at, presentation, withEndTime, visitor);
            // A presentation is placed in a stage only if its part matches one of the three cases;
            // otherwise it is dropped.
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
                default:
                    break;
            }
        }

        protected BattleInitialInfo _battleEnv;
        #region OptimizeTask

        /// <summary>
        /// Each group is created on first use and later calls add to it, so a null group means
        /// nothing of that kind was added. The physical methods also raise the Has flags that
        /// SetATK_SKILL_Delay reads.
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

        #endregion

        #region CountPart

        private readonly Routine2 before6A, before7E, after7E;

        /// <summary>
        /// The patterns are not anchored, so they match anywhere in the key: START or a digit 1 to
        /// 6 followed by a capital gives 0, 7A to 7D gives 1, and anything else, such as 7E or 9A,
        /// gives 2. That integer is cast to PresentationPart.
        /// </summary>
        public static PresentationPart GetPresentationPart(string at)
        {
            return
                (PresentationPart)
                    (Regex.IsMatch(at, "START|(1|2|3|4|5|6)[A-Z]")
                        ? 0
                        : (Regex.IsMatch(at, @"7(A|B|C|D)") ? 1 : 2));
        }

        #endregion


        #region 相手のスキル攻撃を1.8秒後に打つ処理

        public float ATK_SKILL_Delay { get; private set; }

        public void SetATK_SKILL_Delay(RoutingVisitor rVisitor)
        {
            var currentTime = Time.time;
            // Without a DAMAGE skill among the 5F invocations, the attack time is simply now.
            var has_5F = rVisitor.Invoked_5F.Any(skill => skill.Type == SkillType.DAMAGE);
            if (!has_5F)
            {
                ATK_SKILL_Delay = currentTime;
                return;
            }
            // Bits: 0100 physical protection, 1000 physical counter or trap, 0001 skill
            // protection, 0010 skill counter or trap.
            var flg = 0;
            if (HasPhysicalProtection)
            {
                flg = flg | Convert.ToInt32("0100", 2); //物理防御エフェクトの有無
            }
            if (PhysicalProtectionTrapTask != null || HasPhysicalCounterDamageTask || HasPhysicalTrapTask)
            {
                flg = flg | Convert.ToInt32("1000", 2);// 物理反撃 or 物理反撃トラップ
            }
            if (SkillProtectionTask != null)
            {
                flg = flg | Convert.ToInt32("0001", 2);
            }
            if (SkillCounterDamageTask != null || SkillCounterTrapTask != null)
            {
                flg = flg | Convert.ToInt32("0010", 2);
            }
            // Below 0100 only skill bits are set, giving 0.4 seconds; one physical bit gives 1.8;
            // both physical bits (1100 or more) give 2.5. For example physical protection with a
            // skill counter is 0100|0010 = 6, giving 1.8. The stored value is an absolute time,
            // not a duration.
            var delay = flg < Convert.ToInt32("1100", 2) ?
                flg < Convert.ToInt32("0100", 2) ? 0.4f : 1.8f :
                2.5f;
            ATK_SKILL_Delay = currentTime + delay;
        }

        #endregion

        public ProtectionType ReqCounterPresentation { get; private set; }

        internal void SetReqCounterPresentation(ProtectionType pType)
        {
            // Flags are ORed in, so requests accumulate and this class never clears them.
            ReqCounterPresentation = ReqCounterPresentation | pType;
        }

        #region Type.__5A

        /// <summary>
        /// Routines are grouped per location, and a list is created the first time a location is
        /// seen.
        /// </summary>
        internal void SetHock_5A(ILocation location, Routine2 routine)
        {
            if (!Hock_5A.ContainsKey(location))
            {
                Hock_5A[location] = new List<Routine2>();
            }
            Hock_5A[location].Add(routine);
        }

        #endregion

        internal void AddProcessingPieceCounterTrapPresentation(ISkill skill)
        {
            // List.Add keeps duplicates, so a skill added twice must be removed twice before
            // WaitPieceCounterTrapTask can finish.
            _processingPieceCounterTrapPresentation.Add(skill);
        }

        internal void removeProcessingPieceCounterTrapPresentation(ISkill skill)
        {
            // Removing a skill that is not being processed logs an error and changes nothing.
            if (!_processingPieceCounterTrapPresentation.Contains(skill))
            {
                Debug.LogErrorFormat("{0}<{1}> doesn't contain in proccesing", skill.Id, skill.UqId);
                return;
            }
            _processingPieceCounterTrapPresentation.Remove(skill);
        }

        private List<ISkill> _processingPieceCounterTrapPresentation = new List<ISkill>();

        internal IEnumerator WaitPieceCounterTrapTask()
        {
            // Yields once per frame until every added skill has been removed, so each Add needs a
            // matching remove or this never finishes.
            while (_processingPieceCounterTrapPresentation.Count > 0)
            {
                yield return null;
            }
        }
    }
}
