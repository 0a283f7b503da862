/*
 * Maps each turn-state object to a subclass that runs the same turn logic and, while the model
 * visitor is recording, also writes selected results into BattleRecords. GetRecordableState finds
 * the subclass by name: it takes the suffix after the first underscore of the state's type name
 * and looks up RecordableTurnState_ plus that suffix. On any failure it returns the input. Most
 * subclasses only override Clone; a few override Exec to call base.Exec first and then record a
 * drawn card, a question-cell result, invoked skills or a drain conversion.
 */
using System;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using UnityEngine;

/// <summary>
/// RecordableTurnState のファクトリクラス
/// </summary>
public static class RecordableTurnState
{
    /// <summary>
    /// 与えられた TurnStateオブジェクトから、Recordableバージョンを生成して返す
    /// </summary>
    /// <param name="state">基準になるTurnStateオブジェクト</param>
    /// <returns>Recordableバージョンになった TurnStateオブジェクト</returns>
    public static TurnState GetRecordableState(TurnState state)
    {
        // A null state throws here, before either try block, so it is not caught.
        var t = state.GetType();
        var typename = t.Name;
        try
        {
            // e.g. TurnState_2A splits into TurnState and 2A, giving RecordableTurnState_2A; a
            // recordable state maps to its own type again, since RecordableTurnState_2A also has
            // 2A after its first underscore. A name with no underscore has no index 1, and the
            // resulting exception reaches the outer catch.
            var postfix = typename.Split('_')[1];
            var recordableTypename = "RecordableTurnState_" + postfix;
            // Type.GetType gets a bare name with no namespace or assembly, so it only finds types
            // outside any namespace, like those below; an unknown suffix gives null, which makes
            // CreateInstance throw into the inner catch.
            var recordableTurnStateType = Type.GetType(recordableTypename);

            try
            {
                // Builds a fresh instance through its public parameterless constructor; nothing is
                // copied from state, so only the type carries over.
                var inst = Activator.CreateInstance(recordableTurnStateType) as TurnState;

                if (inst == null)
                {
                    Debug.LogError(string.Format("failed create RecordableTurnState with {0}", typename));
                    // Each failure path logs and returns the input unchanged, so callers still get
                    // a TurnState when no recordable type can be made.
                    return state;
                }
                return inst;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("failed create RecordableTurnState with {0}\n{1}", typename, ex));
            }
            return state;
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
            return state;
        }
    }

}

internal class RecordableTurnState_Start : TurnState_Start
{
    /// <summary>
    /// Each subclass keeps a public parameterless constructor because Activator.CreateInstance in
    /// the factory needs one.
    /// </summary>
    public RecordableTurnState_Start()
    {
    }

    /// <summary>
    /// Hands a new instance of this same subclass to CloneInternal, so the clone is built on the
    /// recordable type rather than the base state's; the other subclasses repeat this pattern.
    /// </summary>
    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_Start());
    }
}

internal class RecordableTurnState_End : TurnState_End
{
    public RecordableTurnState_End()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_End());
    }
}

internal class RecordableTurnState_2A : TurnState_2A
{
    public RecordableTurnState_2A()
    {
    }


    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        // The base turn logic runs first, so NewEntry_self is read after it has run; recording
        // happens only while IsRecording is true.
        base.Exec(visitor, mVisitor, stateMachine);
        if (mVisitor.IsRecording)
        {
            var turncount = mVisitor.TurnCount;
            // Nothing is recorded on turns 1 and 2. From turn 3 on, only the first card of
            // NewEntry_self is recorded, and a null or empty list records nothing.
            if (turncount >= 3)
            {
                var cardlist = visitor.NewEntry_self;
                if (cardlist != null && cardlist.Count > 0)
                {
                    // カードをドローした
                    mVisitor.BattleRecords.SetDrawnCard(cardlist[0]);
                }
            }
        }
    }


    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_2A());
    }
}

internal class RecordableTurnState_2B : TurnState_2B
{
    public RecordableTurnState_2B()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_2B());
    }
}

internal class RecordableTurnState_2C : TurnState_2C
{
    public RecordableTurnState_2C()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_2C());
    }
}

internal class RecordableTurnState_2D : TurnState_2D
{
    public RecordableTurnState_2D()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_2D());
    }
}

internal class RecordableTurnState_2E : TurnState_2E
{
    public RecordableTurnState_2E()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_2E());
    }
}

internal class RecordableTurnState_2F : TurnState_2F
{
    public RecordableTurnState_2F()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_2F());
    }
}

internal class RecordableTurnState_2G : TurnState_2G
{
    public RecordableTurnState_2G()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_2G());
    }
}

internal class RecordableTurnState_2H : TurnState_2H
{
    public RecordableTurnState_2H()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_2H());
    }
}

internal class RecordableTurnState_2I : TurnState_2I
{
    public RecordableTurnState_2I()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_2I());
    }
}

internal class RecordableTurnState_2K : TurnState_2K
{
    public RecordableTurnState_2K()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_2K());
    }
}


internal class RecordableTurnState_3A : TurnState_3A
{
    public RecordableTurnState_3A()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_3A());
    }
}

internal class RecordableTurnState_3D : TurnState_3D
{
    public RecordableTurnState_3D()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_3D());
    }
}

internal class RecordableTurnState_3E : TurnState_3E
{
    public RecordableTurnState_3E()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_3E());
    }
}

internal class RecordableTurnState_3F : TurnState_3F
{
    public RecordableTurnState_3F()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_3F());
    }
}

internal class RecordableTurnState_3G : TurnState_3G
{
    public RecordableTurnState_3G()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_3G());
    }
}

internal class RecordableTurnState_3H : TurnState_3H
{
    public RecordableTurnState_3H()
    {
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        base.Exec(visitor, mVisitor, stateMachine);
        if (mVisitor.IsRecording)
        {
            // NONE means there is no reason to record; otherwise the end location comes from the
            // head of FLines.
            if (visitor.Invoke_3H_Reason != RuleInfoDirectionType.NONE)
            {
                var endLocation = mVisitor.FLines.Head.Location;
                if (endLocation != null)
                {
                    var cell = mVisitor.Board.GetCellByLocation(endLocation);
                    // If the cell at that location is not a question cell, nothing is recorded.
                    if (cell.IsQuestionCell)
                    {
                        mVisitor.BattleRecords.SetQuestionCellResult(endLocation, visitor.Invoke_3H_Reason);
                    }
                }
            }
        }
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_3H());
    }
}

internal class RecordableTurnState_3I : TurnState_3I
{
    public RecordableTurnState_3I()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_3I());
    }
}

internal class RecordableTurnState_4A : TurnState_4A
{
    public RecordableTurnState_4A()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_4A());
    }
}

internal class RecordableTurnState_4B : TurnState_4B
{
    public RecordableTurnState_4B()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_4B());
    }
}

internal class RecordableTurnState_4C : TurnState_4C
{
    public RecordableTurnState_4C()
    { }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        base.Exec(visitor, mVisitor, stateMachine);
        if (mVisitor.IsRecording)
        {
            // Records the single invoked skill only when Invoked_4C is set.
            if (visitor.Invoked_4C != null)
            {
                mVisitor.BattleRecords.SetInvokedSkill(visitor.Invoked_4C);
            }
        }
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_4C());
    }
}

internal class RecordableTurnState_4D : TurnState_4D
{
    public RecordableTurnState_4D()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_4D());
    }
}

internal class RecordableTurnState_4E : TurnState_4E
{
    public RecordableTurnState_4E()
    {
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        base.Exec(visitor, mVisitor, stateMachine);
        if (mVisitor.IsRecording)
        {
            if (visitor.Invoked_4E != null)
            {
                // Records each skill of Invoked_4E in list order; an empty list records nothing.
                visitor.Invoked_4E.ForEach(skill => {
                    mVisitor.BattleRecords.SetInvokedSkill(skill);
                });
            }
        }
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_4E());
    }
}

internal class RecordableTurnState_4F : TurnState_4F
{
    public RecordableTurnState_4F()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_4F());
    }
}

internal class RecordableTurnState_4G : TurnState_4G
{
    public RecordableTurnState_4G()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_4G());
    }
}

internal class RecordableTurnState_4H : TurnState_4H
{
    public RecordableTurnState_4H()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_4H());
    }
}

internal class RecordableTurnState_4J : TurnState_4J
{
    public RecordableTurnState_4J()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_4J());
    }
}

internal class RecordableTurnState_5A : TurnState_5A
{
    public RecordableTurnState_5A()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_5A());
    }
}

internal class RecordableTurnState_5B : TurnState_5B
{
    public RecordableTurnState_5B()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_5B());
    }
}

internal class RecordableTurnState_5C : TurnState_5C
{
    public RecordableTurnState_5C()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_5C());
    }
}

internal class RecordableTurnState_5D : TurnState_5D
{
    public RecordableTurnState_5D()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_5D());
    }
}

internal class RecordableTurnState_5E : TurnState_5E
{
    public RecordableTurnState_5E()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_5E());
    }
}

internal class RecordableTurnState_5F : TurnState_5F
{
    public RecordableTurnState_5F()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_5F());
    }
}

internal class RecordableTurnState_5G : TurnState_5G
{
    public RecordableTurnState_5G()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_5G());
    }
}

/// <summary>
/// Declares no Clone override, so cloning uses whatever TurnState_5H.Clone builds.
/// </summary>
internal class RecordableTurnState_5H : TurnState_5H
{
    public RecordableTurnState_5H()
    {
    }
}

internal class RecordableTurnState_6A : TurnState_6A
{
    public RecordableTurnState_6A()
    {
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        base.Exec(visitor, mVisitor, stateMachine);
        if (mVisitor.IsRecording)
        {
            // Only undead turns call ConvertDrainSkillByUndead on the records, and only after the
            // base Exec has run.
            if (mVisitor.IsUndeadTurn)
            {
                mVisitor.BattleRecords.ConvertDrainSkillByUndead();
            }
        }
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_6A());
    }
}

internal class RecordableTurnState_7D : TurnState_7D
{
    public RecordableTurnState_7D()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_7D());
    }
}

internal class RecordableTurnState_7E : TurnState_7E
{
    public RecordableTurnState_7E()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_7E());
    }
}

internal class RecordableTurnState_8F : TurnState_8F
{
    public RecordableTurnState_8F()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_8F());
    }
}

internal class RecordableTurnState_9A : TurnState_9A
{
    public RecordableTurnState_9A()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_9A());
    }
}

internal class RecordableTurnState_9B : TurnState_9B
{
    public RecordableTurnState_9B()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_9B());
    }
}

internal class RecordableTurnState_9C : TurnState_9C
{
    public RecordableTurnState_9C()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_9C());
    }
}

/// <summary>
/// The suffix 10A is longer than the others; the factory keeps the whole text after the first
/// underscore when there is no second one, so TurnState_10A maps here the same way.
/// </summary>
internal class RecordableTurnState_10A : TurnState_10A
{
    public RecordableTurnState_10A()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_10A());
    }
}

/// <summary>
/// Clone-only like most subclasses: no recording is added to 10B's turn logic.
/// </summary>
internal class RecordableTurnState_10B : TurnState_10B
{
    public RecordableTurnState_10B()
    {
    }

    public override TurnState Clone()
    {
        return CloneInternal(new RecordableTurnState_10B());
    }
}
