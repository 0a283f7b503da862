/*
 * Maps a turn state to a RecordableTurnState_ subclass for the same step, so a battle can run with
 * recording hooks. GetRecordableState builds the subclass name from the part of the state's type
 * name after its first underscore and creates it by reflection. On any failure it returns the
 * original state. Each subclass overrides Clone so copies stay recordable. Four subclasses also
 * override Exec: each runs the base step first, then writes what that step produced to
 * BattleRecords, but only when ModelVisitor.IsRecording is true.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using System;

namespace BraleZo.ReversiD.Battles.Models
{
    public static class RecordableTurnState
    {
        /// <summary>
        /// Returns a new instance of the matching recordable class, built with its parameterless
        /// constructor, so none of the given state's field values carry over. Every failure path
        /// logs and returns the original state, so the caller still gets a usable TurnState, just
        /// one without recording hooks.
        /// </summary>
        public static TurnState GetRecordableState(TurnState state)
        {
            var type = state.GetType();
            var stateName = type.Name;
            var nameSpace = type.Namespace;
            try
            {
                // Takes the segment after the first underscore: TurnState_2A gives 2A, and a name
                // such as TurnState_2A_X would also give 2A. A type name with no underscore makes
                // index 1 out of range, which the outer catch logs before returning the original
                // state.
                string stateNumber = stateName.Split('_')[1];
                stateNumber = "RecordableTurnState_" + stateNumber;
                // The recordable type is looked up in the namespace of the given state's type, and
                // the classes below live in BraleZo.ReversiD.Battles.Models. A state from any
                // other namespace therefore finds no match.
                var fullname = nameSpace + "." + stateNumber;
                // Type.GetType with a name that has no assembly qualifier searches only the
                // calling assembly and mscorlib. It returns null rather than throwing when nothing
                // is found.
                var stateType = Type.GetType(fullname);
                try
                {
                    // A null stateType makes Activator.CreateInstance throw, which lands in the
                    // inner catch. A type that is found but is not a TurnState becomes null
                    // through the as cast and takes the branch below.
                    var recordableState = Activator.CreateInstance(stateType) as TurnState;
                    if (recordableState == null)
                    {
                        UnityEngine.Debug.LogError(string.Format("failed create RecordableTurnState with {0}", stateName));
                        return state;
                    }
                    return recordableState;
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError(string.Format("failed create RecordableTurnState with {0}\n{1}", stateName, ex));
                }
                // Reached only after the inner catch has logged, so a failed construction still
                // hands back the original state.
                return state;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(ex);
                return state;
            }
        }
    }

    /// <summary>
    /// Adds nothing to its base beyond Clone, so its step runs exactly as the base step, whether or
    /// not recording is on.
    /// </summary>
    class RecordableTurnState_Start : TurnState_Start
    {
        public RecordableTurnState_Start() : base() { }

        /// <summary>
        /// Passes a fresh instance of this recordable class to CloneInternal, so a cloned state
        /// stays recordable. Every subclass below repeats this with its own type. A new subclass
        /// that leaves Clone out would use its base class's Clone instead.
        /// </summary>
        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_Start());
        }
    }

    class RecordableTurnState_End : TurnState_End
    {
        public RecordableTurnState_End() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_End());
        }
    }

    class RecordableTurnState_2A : TurnState_2A
    {
        public RecordableTurnState_2A() : base() { }

        /// <summary>
        /// Runs the base step first so that visitor.NewEntry_self already holds what this step
        /// produced when it is recorded.
        /// </summary>
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            base.Exec(visitor, mVisitor, stateMachine);
            if (!mVisitor.IsRecording)
                return;
            int turnCount = mVisitor.TurnCount;
            // Only from turn 3 on is the first new entry recorded as the drawn card. At turn 2 or
            // below nothing is recorded, and a null or empty list is skipped.
            if (turnCount >= 3)
            {
                var newEntry = visitor.NewEntry_self;
                if (newEntry != null && newEntry.Count > 0)
                {
                    mVisitor.BattleRecords.SetDrawnCard(newEntry[0]);
                }
            }
        }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_2A());
        }
    }

    class RecordableTurnState_2B : TurnState_2B
    {
        public RecordableTurnState_2B() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_2B());
        }
    }

    class RecordableTurnState_2C : TurnState_2C
    {
        public RecordableTurnState_2C() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_2C());
        }
    }

    class RecordableTurnState_2D : TurnState_2D
    {
        public RecordableTurnState_2D() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_2D());
        }
    }

    class RecordableTurnState_2E : TurnState_2E
    {
        public RecordableTurnState_2E() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_2E());
        }
    }

    class RecordableTurnState_2F : TurnState_2F
    {
        public RecordableTurnState_2F() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_2F());
        }
    }

    class RecordableTurnState_2G : TurnState_2G
    {
        public RecordableTurnState_2G() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_2G());
        }
    }

    class RecordableTurnState_2H : TurnState_2H
    {
        public RecordableTurnState_2H() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_2H());
        }
    }

    class RecordableTurnState_2L : TurnState_2L
    {
        public RecordableTurnState_2L() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_2L());
        }
    }

    class RecordableTurnState_2K : TurnState_2K
    {
        public RecordableTurnState_2K() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_2K());
        }
    }

    class RecordableTurnState_2M : TurnState_2M
    {
        public RecordableTurnState_2M() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_2M());
        }
    }

    class RecordableTurnState_3A : TurnState_3A
    {
        public RecordableTurnState_3A() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_3A());
        }
    }

    class RecordableTurnState_3D : TurnState_3D
    {
        public RecordableTurnState_3D() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_3D());
        }
    }

    class RecordableTurnState_3E : TurnState_3E
    {
        public RecordableTurnState_3E() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_3E());
        }
    }

    class RecordableTurnState_3F : TurnState_3F
    {
        public RecordableTurnState_3F() : base() { }
        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_3F());
        }
    }

    class RecordableTurnState_3G : TurnState_3G
    {
        public RecordableTurnState_3G() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_3G());
        }
    }

    class RecordableTurnState_3H : TurnState_3H
    {
        public RecordableTurnState_3H() : base() { }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            base.Exec(visitor, mVisitor, stateMachine);
            if (!mVisitor.IsRecording)
                return;
            // The reason value is read after the base step. Only a positive value leads to a
            // record, and the value itself is what gets stored.
            if (visitor.Invoke_3H_Reason > 0)
            {
                // The head of FLines supplies the location. A null location records nothing, and a
                // cell that is not a question cell records nothing either.
                var position = mVisitor.FLines.Head.Location;
                if (position != null)
                {
                    ICell cell = mVisitor.Board.GetCellByLocation(position);
                    if (cell.IsQuestionCell)
                        mVisitor.BattleRecords.SetQuestionCellResult(position, visitor.Invoke_3H_Reason);
                }
            }
        }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_3H());
        }
    }

    class RecordableTurnState_3I : TurnState_3I
    {
        public RecordableTurnState_3I() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_3I());
        }
    }

    class RecordableTurnState_4A : TurnState_4A
    {
        public RecordableTurnState_4A() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_4A());
        }
    }

    class RecordableTurnState_4B : TurnState_4B
    {
        public RecordableTurnState_4B() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_4B());
        }
    }

    class RecordableTurnState_4C : TurnState_4C
    {
        public RecordableTurnState_4C() : base() { }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            base.Exec(visitor, mVisitor, stateMachine);
            if (!mVisitor.IsRecording)
                return;
            // Records the single skill the base step left in Invoked_4C, if there is one.
            if (visitor.Invoked_4C != null)
            {
                mVisitor.BattleRecords.SetInvokedSkill(visitor.Invoked_4C);
            }
        }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_4C());
        }
    }

    class RecordableTurnState_4D : TurnState_4D
    {
        public RecordableTurnState_4D() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_4D());
        }
    }

    class RecordableTurnState_4E : TurnState_4E
    {
        public RecordableTurnState_4E() : base() { }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            base.Exec(visitor, mVisitor, stateMachine);
            if (!mVisitor.IsRecording)
                return;

            // Unlike 4C, Invoked_4E is a list. Each skill is recorded in list order, and an empty
            // list records nothing.
            if (visitor.Invoked_4E != null)
            {
                visitor.Invoked_4E.ForEach(skill => {
                    mVisitor.BattleRecords.SetInvokedSkill(skill);
                });
            }
        }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_4E());
        }
    }

    class RecordableTurnState_4F : TurnState_4F
    {
        public RecordableTurnState_4F() : base() { }

        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_4F());
        }
    }

}
