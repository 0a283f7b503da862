/*
 * Models one node of a turn-routing graph and the walk through it. Each node holds skill
 * definitions waiting to be created, skills it invokes and skills it removes. Traverse starts at a
 * node and, for each node it visits, runs Exec, can record a Presentation coroutine, and then asks
 * Next for the following node. Next picks the first conditional child whose HasToBeExec passes, or
 * else the single unconditional child. CreateSkillThenRegisterInvokeAndRemove turns pending
 * definitions into skills and registers them on other nodes of the TurnStateMachine. For JSON,
 * empty skill lists are left out and the name and children are ignored, and FixReference relinks
 * deserialized skills to live objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using System.Text.RegularExpressions;
using UniLinq;

using Newtonsoft.Json;

public class TurnState
{
    /// <summary>
    /// basic ctor for derived TurnState.
    /// MUST be instntiate derived class to use TurnState.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="desc"></param>
    public TurnState(string name, string desc) {
        // Children_Conditional and Children_UnConditional are left null here, so they must be
        // assigned before Next runs.
        Name = name;
        Description = desc;
        Children = new List<TurnState>();
        InvokingSkills = new List<ISkill>();
        KillingSkills = new List<ISkill>();
        CreatingSkill = new List<ISkillDef>();
    }

    /// <summary>
    /// for deserialize.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="description"></param>
    /// <param name="creatingSkill"></param>
    /// <param name="invokingSkills"></param>
    /// <param name="killingSkills"></param>
    [JsonConstructor]
    public TurnState(string name, string description, List<ISkillDef> creatingSkill, List<ISkill> invokingSkills, List<ISkill> killingSkills) {
        this.Name = name;
        this.Description = description;
        // The ShouldSerialize methods omit empty lists, so after a JSON round trip these arguments
        // arrive as null and are turned back into empty lists.
        this.CreatingSkill = creatingSkill ?? new List<ISkillDef>();
        this.InvokingSkills = invokingSkills ?? new List<ISkill>();
        this.KillingSkills = killingSkills ?? new List<ISkill>();
        // Children carries [JsonIgnore], so a deserialized state always starts with no
        // transitions.
        this.Children = new List<TurnState>();
    }

    /// <summary>
    /// Nameゲッター Name.
    /// </summary>
    /// <value>The name.</value>
    [JsonIgnore]
    public string Name { get; protected set; }
    /// <summary>
    /// Descriptionゲッター Description.
    /// </summary>
    /// <value>The description.</value>
    [JsonIgnore]
    public string Description { get; protected set; }
    /// <summary>
    /// 所持しているスキル CreatingSkill.
    /// </summary>
    /// <value>The creating skill.</value>
    public List<ISkillDef> CreatingSkill { get; internal set; }
    /// <summary>
    /// 所持しているスキル InvokingSkills.
    /// </summary>
    /// <value>The invoking skills.</value>
    public List<ISkill> InvokingSkills { get; internal set; }
    /// <summary>
    /// 所持しているスキル KillingSkills.
    /// </summary>
    /// <value>The killing skills.</value>
    public List<ISkill> KillingSkills { get; protected set; }
    /// <summary>
    /// Childrenゲッター Children.
    /// </summary>
    /// <value>The children.</value>
    [JsonIgnore]
    public List<TurnState> Children { get; protected set; }
    /// <summary>
    /// 条件付きの遷移先 Children_Conditional.
    /// </summary>
    /// <value>The children_ conditional.</value>
    [JsonIgnore]
    public List<TurnState> Children_Conditional { get; internal set; }
    /// <summary>
    /// 条件無しの遷移先 Children_UnConditional.
    /// </summary>
    /// <value>The children_ un conditional.</value>
    [JsonIgnore]
    public List<TurnState> Children_UnConditional { get; internal set; }
    /// <summary>
    /// 条件付きの遷移先なのか？ IsConditional.
    /// </summary>
    /// <value><c>true</c> if this instance is conditional; otherwise, <c>false</c>.</value>
    [JsonIgnore]
    public bool IsConditional { get; protected set; }
    /// <summary>
    /// 遷移先があるか？ HasNext.
    /// </summary>
    /// <value><c>true</c> if this instance has next; otherwise, <c>false</c>.</value>
    [JsonIgnore]
    internal bool HasNext { get { return Children.Count > 0; } }
    /// <summary>
    /// スキルを持っているか？ HasSkill.
    /// </summary>
    /// <value><c>true</c> if this instance has skill; otherwise, <c>false</c>.</value>
    [JsonIgnore]
    internal bool HasSkill { get { return InvokingSkills.Count > 0; } }
    /// <summary>
    /// TurnStateを持っているか？ HasChildren.
    /// </summary>
    /// <value><c>true</c> if this instance has children; otherwise, <c>false</c>.</value>
    [JsonIgnore]
    internal bool HasChildren { get { return Children.Count > 0; } }
    /// <summary>
    /// デバッグ用の文字列出力.
    /// </summary>
    public override string ToString() {
        // For example, Name "START" with Description "スタートポイント" gives "TurnState[START]スタートポイント".
        return string.Format("TurnState[{0}]{1}", Name, Description);
    }
    /// <summary>
    /// Clone.
    /// </summary>
    public virtual TurnState Clone()
    {
        // The base returns null, so CloneInternal throws if handed this result; derived states
        // override Clone and pass a fresh instance of their own type, as TurnState_Start does.
        return null;
    }
    /// <summary>
    /// Cloneヘルパー関数.
    /// </summary>
    public TurnState CloneInternal(TurnState state)
    {
        if (state == null) {
            throw new Exception("cloning of TurnState failed.");
        }
        // Name, Description and Children stay as the new instance's constructor set them, so a
        // clone has no transitions; only the flag and the three skill lists are copied.
        state.IsConditional = this.IsConditional;
        // Each definition and skill is cloned one by one, so the copy shares no skill objects with
        // the original.
        state.CreatingSkill = CreatingSkill.Select((ISkillDef def) => { return def.Clone(); }).ToList();
        state.InvokingSkills = InvokingSkills.Select((ISkill skill) => { return skill.Clone(); }).ToList();
        state.KillingSkills = KillingSkills.Select((ISkill skill) => { return skill.Clone(); }).ToList();
        return state;
    }

    /// <summary>
    /// Jsonシリアライズ用
    /// </summary>
    public bool ShouldSerializeCreatingSkill()
    {
        // Newtonsoft calls ShouldSerialize methods by naming convention, and false leaves the
        // property out of the JSON.
        return CreatingSkill != null && CreatingSkill.Count > 0;
    }
    /// <summary>
    /// Jsonシリアライズ用
    /// </summary>
    public bool ShouldSerializeInvokingSkills()
    {
        return InvokingSkills != null && InvokingSkills.Count > 0;
    }
    /// <summary>
    /// Jsonシリアライズ用
    /// </summary>
    public bool ShouldSerializeKillingSkills()
    {
        return KillingSkills != null && KillingSkills.Count > 0;
    }

    /// <summary>
    /// デシリアライズ時に、スキルオブジェクトの参照を直す
    /// </summary>
    /// <param name="allCards">All cards.</param>
    /// <param name="allSkills">All skills.</param>
    public void FixReference(IEnumerable<ICard> allCards, List<ISkill> allSkills)
    {
        // Deserialization yields separate copies, and this step swaps them for the live objects,
        // so the reference-based Contains, Except and SequenceEqual calls elsewhere match again.
        if (CreatingSkill != null)
        {
            CreatingSkill = CreatingSkill.Select((ISkillDef def) => {
                // A card matches when its primary skill (for a primary definition) or its
                // secondary skill (otherwise) has the same UqId; with no match, the deserialized
                // definition is kept.
                var ownCardSkillDef = allCards.FirstOrDefault((ICard c) => { return def.IsPrimary ? c.Skill_Primary.UqId == def.UqId : c.Skill_Secondary.UqId == def.UqId; });
                var ret = ownCardSkillDef != null ? def.IsPrimary ? ownCardSkillDef.Skill_Primary : ownCardSkillDef.Skill_Secondary : def;
                // Clock definitions are wrapped in a new LifeTimeClockDef, and watcher definitions
                // are rebuilt by building a clock from the resolved definition and asking it for a
                // watcher, so the result is a new object rather than the card's own definition.
                if (def is LifeTimeClockDef)
                {
                    ret = new LifeTimeClockDef(ret);
                }
                else if (def is LifeTimeWatcherDef)
                {
                    var clock = new LifeTimeClockDef(ret);
                    ret = clock.CreateWatcher();
                }
                return ret;
            }).ToList();
        }
        if (InvokingSkills != null)
        {
            InvokingSkills = InvokingSkills.Select((ISkill skill) => {
                var saveSkill = allSkills.FirstOrDefault((ISkill s) =>
                {
                    // A primary skill binds only to a primary with the same Id and UqId, and a
                    // secondary binds to any secondary with the same UqId; for example, a primary
                    // with Id X and UqId U ignores a secondary that has UqId U.
                    return (skill.Id == s.Id && skill.IsPrimary && s.IsPrimary && s.UqId == skill.UqId)
                                              || (!skill.IsPrimary && !s.IsPrimary && s.UqId == skill.UqId);
                });
                // Skills with no live counterpart keep the deserialized instance.
                return saveSkill ?? skill;
            }).ToList();
        }
        if (KillingSkills != null)
        {
            KillingSkills = KillingSkills.Select((ISkill skill) => {
                var saveSkill = allSkills.FirstOrDefault((ISkill s) =>
                {
                    // Uses the same matching rule as for InvokingSkills.
                    return (skill.Id == s.Id && skill.IsPrimary && s.IsPrimary && s.UqId == skill.UqId) ||
                           (!skill.IsPrimary && !s.IsPrimary && s.UqId == skill.UqId);
                });
                return saveSkill ?? skill;
            }).ToList();
        }
    }

    /// <summary>
    /// 子供を追加
    /// </summary>
    internal void AddChild(TurnState dest)
    {
        // There is no duplicate check here. HasNext and HasChildren read this list, but Next
        // routes only through Children_Conditional and Children_UnConditional.
        Children.Add(dest);
    }
    /// <summary>
    /// ゲーム処理の本体。
    /// スキルを発動しつつ、次のStateを返却する
    /// </summary>
    /// <returns>The next.</returns>
    /// <param name="visitor">Visitor.</param>
    /// <param name="mVisitor">M visitor.</param>
    internal TurnState Next(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
        // Conditional children are tried in list order and the first that passes wins, so their
        // order in Children_Conditional sets their priority.
        TurnState matchState = null;
        var c = Children_Conditional.Count;
        TurnState t = null;
        for (int i = 0; i < c; i++)
        {
            t = Children_Conditional[i];
            if (t.HasToBeExec(visitor, mVisitor)) {
                matchState = t;
                break;
            }
        }
        // With no conditional match, zero unconditional children returns null and ends Traverse,
        // one is returned, and more than one throws; for example, conditional [A, B] both failing
        // with unconditional [C] yields C.
        if (matchState == null) {
            if (Children_UnConditional.Count == 0) {
                return null;
            }
            if (Children_UnConditional.Count > 1) {
                throw new Exception(string.Format("{0} has multiple unconditional destinations.\n{1}", Name, string.Join(",", Children_UnConditional.Select(s => s.Name).ToArray())));
            }
            return Children_UnConditional[0];
        }
        return matchState;
    }
    internal virtual bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
        // A non-conditional state always qualifies, and a conditional one qualifies when at least
        // one invoking skill can be invoked, so a conditional state with no invoking skills is
        // never chosen.
        return !IsConditional || InvokingSkills.Any((ISkill skill) => { return skill.CanInvoke(mVisitor, visitor); });
    }

    /// <summary>
    /// ここから非常に重要。
    /// 実際のゲーム処理です。派生して使ってくだされ。
    /// </summary>
    /// <param name="visitor">Visitor.</param>
    /// <param name="mVisitor">M visitor.</param>
    public void Traverse(RoutingVisitor visitor, ModelVisitor mVisitor, PresentationVisitor pVisitor = null)
    {
        // The loop stops on a null next state, on reaching the state named visitor.End (which the
        // loop itself does not run), or when QuitTraverse is set.
        var transitioner = visitor.StateMachine;
        var tracker = new List<string>();
        var state = this;

        while (state != null && state.Name != visitor.End && !visitor.QuitTraverse) {
            tracker.Add(state.Name);
            state.Exec(visitor, mVisitor, transitioner);
            if (pVisitor != null)
            {
                // The presentation is recorded after Exec, so it sees the model already changed by
                // this state.
                pVisitor.AddPresentation(state.Name, state.Presentation(visitor, mVisitor, pVisitor, transitioner), mVisitor.TurnCount, visitor);
            }
            state = state.Next(visitor, mVisitor);

        }

        // The loop never records the End state, so reaching End, hitting a dead end and quitting
        // all lead here: End is fetched, appended to the path, and run only when it is not
        // conditional.
        if (tracker.Last() != visitor.End) {
            state = transitioner.GetState(visitor.End);
            tracker.Add(state.Name);
            if (!state.IsConditional)
            {
                state.Exec(visitor, mVisitor, transitioner);

                if (pVisitor != null)
                {
                    pVisitor.AddPresentation(state.Name, state.Presentation(visitor, mVisitor, pVisitor, transitioner), mVisitor.TurnCount, visitor);
                }
            }
        }
        // For example, visiting START and then 4C with an end state named E gives the path
        // "START-4C-E".
        mVisitor.Path = string.Join("-", tracker.ToArray());
    }
    /// <summary>
    /// スキルの生成、invoke inserto、invoke remove
    /// </summary>
    /// <returns>生成したスキル</returns>
    /// <param name="mVisitor">M visitor.</param>
    /// <param name="stateMachine">State machine.</param>
    internal List<ISkill> CreateSkillThenRegisterInvokeAndRemove(ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        // Filters by the model's current turn region.
        return CreateSkillThenRegisterInvokeAndRemove(mVisitor, stateMachine, mVisitor.TurnRegion);
    }
    /// <summary>
    /// スキルの生成、invoke inserto、invoke remove
    /// </summary>
    /// <returns>生成したスキル</returns>
    /// <param name="mVisitor">M visitor.</param>
    /// <param name="stateMachine">State machine.</param>
    /// <param name="region">Region.</param>
    internal List<ISkill> CreateSkillThenRegisterInvokeAndRemove(ModelVisitor mVisitor, TurnStateMachine stateMachine, Region region)
    {
        // Returns null rather than an empty list when nothing is pending, so callers must check
        // for null.
        if (CreatingSkill.Count == 0) return null;
        var failed = new List<ISkillDef>();

        // Only definitions in the requested region (or all of them for BOTH) that are auras or
        // have a location are built; the rest stay in CreatingSkill for a later call.
        var fliterd = CreatingSkill
            .Where((def) => { return region == Region.BOTH || def.Region == region; })
            .Where((def) => { return def.IsAura || def.HasLocation; });
        var skills = fliterd.Select((def) =>
        {
            ISkill skill = null;
            // If creation or combo registration throws, the error is logged, the definition is
            // marked failed, and the factory's null skill is used so the registration steps below
            // still run.
            try {
                skill = SkillFactory.Create(def);
                mVisitor.TrapComboStatusManager.Register(skill);
            } catch (Exception e) {
                UnityEngine.Debug.LogError(e);
                failed.Add(def);
                skill = SkillFactory.CreateNullSkill();
            }
            // Non-aura skills, other than clock content and watchers, also go to state "4C" when
            // primary and "4E" otherwise; RegisterInvokingSkill ignores duplicates.
            if (!skill.IsAura && !(def is ClockContentDef) && !(def is LifeTimeWatcherDef)) {
                if (skill.IsPrimary) {
                    stateMachine.GetState("4C").RegisterInvokingSkill(skill);
                }
                else {
                    stateMachine.GetState("4E").RegisterInvokingSkill(skill);
                }
            }
            // Each state named in InvokeTiming also receives the skill.
            def.InvokeTiming.ForEach((state) =>
            {
                stateMachine.GetState(state).RegisterInvokingSkill(skill);
            });
            // Only primary definitions with a non-empty LifeTime_End are scheduled for removal at
            // that state.
            if (def.IsPrimary && !string.IsNullOrEmpty(def.LifeTime_End))
            {
                stateMachine.GetState(def.LifeTime_End).RegisterKillingSkill(skill);
            }
            stateMachine.AllSkills.Add(skill);
            return skill;
        }).ToList();

        // Created and failed definitions leave the pending list so a later call does not rebuild
        // them; filtered-out definitions remain.
        this.CreatingSkill = this.CreatingSkill.Except(failed).Except(skills.Select(s => s.SkillDef)).ToList();

        return skills;
    }
    /// <summary>
    /// ResolutionPhaseで処理を行うスキル
    /// </summary>
    internal virtual void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
    }
    /// <summary>
    /// プレゼン実行用
    /// </summary>
    internal virtual IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
    {
        return Routine2.Empty();
    }
    /// <summary>
    /// スキル定義を登録
    /// </summary>
    /// <param name="def">Def.</param>
    internal void RegisterSkill(ISkillDef def)
    {
        // Equal definitions cannot be queued twice; this throws, while the invoking and killing
        // lists silently ignore duplicates.
        if (CreatingSkill.Contains(def)) {
            throw new Exception(string.Format("can't register multiple same skill creation.<<{0}>>", def));
        }
        CreatingSkill.Add(def);
    }
    /// <summary>
    /// 発動可能なスキルを登録
    /// </summary>
    /// <param name="skill">Skill.</param>
    internal void RegisterInvokingSkill(ISkill skill)
    {
        if (InvokingSkills.Contains(skill)) {
            return;
        }
        // heavyCheck
        if (skill.IsPrimary && Name == "4F") {
            return;
        }

        if (!skill.IsPrimary && Name == "4D") {
            return;
        }
        InvokingSkills.Add(skill);
    }

    /// <summary>
    /// スキルを消す場合に登録
    /// </summary>
    /// <param name="skill">Skill.</param>
    internal void RegisterKillingSkill(ISkill skill)
    {
        if (KillingSkills.Contains(skill)) {
            return;
        }
        // Each skill is recorded once, however many times it is registered.
        KillingSkills.Add(skill);
    }

    /// <summary>
    /// Skillの取得
    /// </summary>
    protected IEnumerable<ISkill> GetSkill(params string[] id)
    {
        return GetSkill(Region.BOTH, id);
    }
    /// <summary>
    /// Skillの取得
    /// </summary>
    protected IEnumerable<ISkill> GetSkill(Region region, params string[] id)
    {
        // Each id is a regular-expression pattern matched anywhere in skill.Id, so pattern "^A1"
        // matches Id "A12" but not "BA1"; the result is lazy and re-filters each time it is
        // enumerated.
        return InvokingSkills
            .Where((ISkill skill) => {
                var ids = new List<string>();
                ids.AddRange(id);
                return ids.Any((i) => { return Regex.IsMatch(skill.Id, i); });
            })
            .Where((ISkill skill) => {
                return region == Region.BOTH || skill.Region == region;
            });
    }
    /// <summary>
    /// Skillの取得
    /// </summary>
    protected IEnumerable<ISkill> GetSkill(SkillVerificationType verificationType)
    {
        return GetSkill(Region.BOTH, verificationType);
    }
    /// <summary>
    /// Skillの取得
    /// </summary>
    protected IEnumerable<ISkill> GetSkill(Region region, SkillVerificationType verificationType)
    {
        // Which skills pass depends entirely on SkillUtils.SkillVerification; the region filter is
        // applied afterwards.
        return InvokingSkills
            .Where((ISkill skill) => {
                return SkillUtils.SkillVerification(skill, verificationType);
            })
            .Where((ISkill skill) => {
                return region == Region.BOTH || skill.Region == region;
            });
    }

    /// <summary>
    /// Fix Dai_Takenoko ルーティングを間違って通った際、Takenokoがロックされないバグを修正
    /// </summary>
    /// <param name="skill">Skill.</param>
    /// <param name="stateMachine">State machine.</param>
    /// <param name="mVisitor">M visitor.</param>
    internal static void CreateLifeTimeSkillIfNeed(ISkill skill, TurnStateMachine stateMachine, ModelVisitor mVisitor)
    {
        // Only skills built from a LifeTimeClockDef need a watcher; any other skill returns at
        // once.
        var def = skill.SkillDef as LifeTimeClockDef;
        if (def == null) return;

        var state = stateMachine.GetState("10B");

        // If state "10B" already has an invoking skill with the same UqId, the watcher exists and
        // nothing is created.
        if (state.InvokingSkills.Any((s) => { return s.UqId == skill.UqId; })) return;

        // The watcher definition is registered first so that the creation call on "10B" can build
        // it, using the model's turn region.
        stateMachine.RegisterSkill(def.CreateWatcher());
        state.CreateSkillThenRegisterInvokeAndRemove(mVisitor, stateMachine);
    }
    public override int GetHashCode() {
        // The hash folds Name, Description and each skill list in order, multiplying by 23 plus
        // each element hash; int overflow wraps in the default unchecked context.
        int hash = 17;
        hash *= 23 + Name.GetHashCode();
        hash *= 23 + Description.GetHashCode();
        InvokingSkills.ForEach((i) => { hash *= 23 + i.GetHashCode(); });
        KillingSkills.ForEach((i) => { hash *= 23 + i.GetHashCode(); });
        CreatingSkill.ForEach((i) => { hash *= 23 + i.GetHashCode(); });
        return hash;
    }
    public override bool Equals(object obj) {
        if (obj == null) return false;

        var castObj = obj as TurnState;
        if (castObj == null) return false;

        // Children are compared only by position, Name and Description, so the comparison does not
        // recurse through the graph. The hash leaves children out, so states that are equal still
        // hash alike.
        var t = castObj.Children.Count;
        if (t != this.Children.Count) return false;
        for (int i = 0; i < t; i++) {
            var dest = castObj.Children[i];
            var src = this.Children[i];

            if (dest.Name != src.Name || dest.Description != src.Description) return false;
        }

        if (castObj.Name != this.Name || castObj.Description != this.Description) return false;
        // All three skill lists must match element by element and in the same order.
        return castObj.InvokingSkills.SequenceEqual(this.InvokingSkills) &&
               castObj.KillingSkills.SequenceEqual(this.KillingSkills) &&
               castObj.CreatingSkill.SequenceEqual(this.CreatingSkill);
    }

}
/// <summary>
/// ゲーム開始状態.             開始時状態は特殊というかイレギュラーだから、状態遷移表から作るよりも自前で作ろうず
/// </summary>
class TurnState_Start: TurnState
{
    /// <summary>
    /// This state is built in code rather than from the transition table.
    /// </summary>
    public TurnState_Start() : base ("START","スタートポイント") { }

    internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
    {
        // Presentation is not an iterator method, so this reset runs as soon as Traverse calls it,
        // not when the routine is enumerated.
        SkillDisplayPresentation.Initialize();
        return Routine2.Empty();
    }


    public override TurnState Clone()
    {
        // Passing a fresh TurnState_Start gives CloneInternal a target of the right type to copy
        // the skill lists into.
        return CloneInternal(new TurnState_Start());
    }
}
