/*
 * Builds and owns the graph of named turn states that a battle turn walks through, together with
 * the skill list, so both can be serialized and cloned as one object. The default constructor
 * creates one instance of each state, wraps each through RecordableTurnState, indexes them by Name
 * and links them with BuildTree. The JSON constructor and Clone rebuild the index and links from
 * an existing state list. RegisterSkill files each skill definition under a state, and Traverse
 * starts a RoutingVisitor at a state and lets the states drive the walk.
 */
using System.Collections.Generic;
using System;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using System.Linq;

/// <summary>
/// バトル時のターンの状態遷移オブジェクトを管理する。
/// シリアライズのため、スキルもここで管理
/// </summary>
internal class TurnStateMachine
{
    /// <summary>
    /// Leaves AllStates, AllSkills and the dictionary unset; Clone fills them in itself and then
    /// calls BuildTree, so this instance can't be used before that.
    /// </summary>
    public TurnStateMachine(bool forClone)
    {
    }

    public TurnStateMachine()
    {
        AllSkills = new List<ISkill>();
        var allStates = new List<TurnState>();

        #region Normal End

        // The order states are added in is the order AllStates keeps, which Equals compares and
        // Clone preserves; the parent-child links come only from BuildTree, not from this order.
        allStates.Add(new TurnState.TurnState_Start());                                         //START
        allStates.Add(new TurnState.TurnState_End());                                           //END

        #endregion

        #region Self Traverse

        allStates.Add(new TurnState.TurnState_2A());                                            //2A:仲間スキル始動①
        allStates.Add(new TurnState.TurnState_2B());                                            //2B:仲間スキル始動②
        allStates.Add(new TurnState.TurnState_2C());                                            //2C:仲間スキル始動③
        allStates.Add(new TurnState.TurnState_2D());                                            //2D:効果スキルによる自カードのステ変動
        allStates.Add(new TurnState.TurnState_2E());                                            //2E:術者→相手のカードのステ変動
        allStates.Add(new TurnState.TurnState_2F());                                            //2F:支援型スキル所持のカードの始動
        allStates.Add(new TurnState.TurnState_2G());                                            //2G:味方カードからの効果スキル始動
        allStates.Add(new TurnState.TurnState_2H());                                            //2H:効果スキル始動前のカウンター系始動
        allStates.Add(new TurnState.TurnState_2I());                                            //2I:効果スキル始動
        allStates.Add(new TurnState.TurnState_2K());                                            //2K:効果スキル始動後のカウンター系
        allStates.Add(new TurnState.TurnState_3A());                                            //3A:攻撃型始動
        allStates.Add(new TurnState.TurnState_3D());                                            //3D:ランダム作成系始動
        allStates.Add(new TurnState.TurnState_3E());                                            //3E:攻撃士スキル始動
        allStates.Add(new TurnState.TurnState_3F());                                            //3F:裏攻撃のスキル始動
        allStates.Add(new TurnState.TurnState_3G());                                            //3G:保護の社襲撃構想
        allStates.Add(new TurnState.TurnState_3H());                                            //3H:壁貫通スキル始動
        allStates.Add(new TurnState.TurnState_3I());                                            //3I:設置系
        allStates.Add(new TurnState.TurnState_4A());                                            //4A:防御突破スキル始動
        allStates.Add(new TurnState.TurnState_4B());                                            //4B:カード破壊先攻の防御頭脳型始動
        allStates.Add(new TurnState.TurnState_4C());                                            //4C:カード破壊後攻の防御頭脳型始動
        allStates.Add(new TurnState.TurnState_4D());                                            //4D:防御型スキル始動
        allStates.Add(new TurnState.TurnState_4E());                                            //4E:カード破壊頭脳型始動
        allStates.Add(new TurnState.TurnState_4F());                                            //4F:カード破壊頭脳型始動2
        allStates.Add(new TurnState.TurnState_4G());                                            //4G:カード破壊範囲型、防御範囲型
        allStates.Add(new TurnState.TurnState_4H());                                            //4H:与ダメージ倍加　　　 
        allStates.Add(new TurnState.TurnState_4J());                                            //4J:被ダメージ減少スキル始動
        allStates.Add(new TurnState.TurnState_5A());                                            //5A:カード破壊反射型始動
        allStates.Add(new TurnState.TurnState_5B());                                            //5B:反射スキル始動
        allStates.Add(new TurnState.TurnState_5C());                                            //5C:カード破棄防御反射頭脳型
        allStates.Add(new TurnState.TurnState_5H());                                            //5H:オートガード
        allStates.Add(new TurnState.TurnState_5D());                                            //5D:防御反射の洗練型始動
        allStates.Add(new TurnState.TurnState_5E());                                            //5E:防御反射の頭脳型始動
        allStates.Add(new TurnState.TurnState_5F());                                            //5F:防御反射の範囲型始動
        allStates.Add(new TurnState.TurnState_5G());                                            //5G:カード破壊防御反射の範囲型始動
        allStates.Add(new TurnState.TurnState_6A());                                            //6A:ダメージ確定
        allStates.Add(new TurnState.TurnState_7D());                                            //7D:強奪始動
        allStates.Add(new TurnState.TurnState_7E());                                            //7E:吸収始動
        allStates.Add(new TurnState.TurnState_8F());                                            //8F:反撃スキル
        allStates.Add(new TurnState.TurnState_9A());                                            //9A:毒（攻撃）
        allStates.Add(new TurnState.TurnState_9B());                                            //9B:毒（オーラ）
        allStates.Add(new TurnState.TurnState_9C());                                            //9C:猛毒のレベルアップ
        allStates.Add(new TurnState.TurnState_10A());                                           //10A:マス変更
        allStates.Add(new TurnState.TurnState_10B());                                           //10B:ターン制スキルのカウントダウン

        #endregion

        AllStates = allStates;

        // Replaces each state with whatever RecordableTurnState.GetRecordableState returns for it;
        // the Cast back to TurnState throws InvalidCastException if any returned object isn't a
        // TurnState.
        AllStates = (from state in AllStates
                     select RecordableTurnState.GetRecordableState(state)).Cast<TurnState>().ToList();

        // Keyed by each state's Name, so the names used in BuildTree must match the names given to
        // the state constructors, such as "10A"; ToDictionary throws ArgumentException if two
        // states share a name.
        dic = AllStates.ToDictionary(st => st.Name, st => st);

        // Must come after dic is built, since AddBranch resolves every name through GetState.
        BuildTree();
    }

    /// <summary>
    /// Used by Json.NET when deserializing: only AllStates and AllSkills come from the data, so the
    /// private name index and the parent-child links are rebuilt here.
    /// </summary>
    [JsonConstructor]
    public TurnStateMachine(List<TurnState> allStates, List<ISkill> allSkills)
    {
        AllStates = allStates;
        AllSkills = allSkills;

        dic = AllStates.ToDictionary(st => st.Name, st => st);

        BuildTree();
    }


    #region Non-Serializable

    /// <summary>
    /// Name-to-state index over AllStates; each constructor and Clone rebuilds it whenever
    /// AllStates is replaced, or GetState would look up states that aren't in the list.
    /// </summary>
    Dictionary<string, TurnState> dic;

    #endregion


    #region Serializable

    public List<TurnState> AllStates
    {
        get;
        private set;
    }

    public List<ISkill> AllSkills
    {
        get;
        internal set;
    }

    #endregion

    #region Event Traverse Tree

    /// <summary>
    /// ツリー構造にあわせて、ステート同士が参照しあう構造を構築する。
    /// </summary>
    void BuildTree()
    {
        #region Normal End
        // Each AddBranch lists every later state a parent may continue to, so the walk can jump
        // past any state in a run; from 2D, for example, the choices are 2E, 2F, 2G, 2H, 2I and
        // 2K.
        AddBranch("START", "2A");

        AddBranch("2A", "2B", "2D", "2E", "2F", "2G", "2H", "2I", "2K");
        AddBranch("2B", "2C", "2D", "2E", "2F", "2G", "2H", "2I", "2K");
        AddBranch("2C", "2D", "2E", "2F", "2G", "2H", "2I", "2K");
        AddBranch("2D", "2E", "2F", "2G", "2H", "2I", "2K");
        AddBranch("2E", "2F", "2G", "2H", "2I", "2K");
        AddBranch("2F", "2G", "2H", "2I", "2K");
        AddBranch("2G", "2H", "2I", "2K");
        AddBranch("2H", "2I", "2K");
        AddBranch("2I", "2K");

        AddBranch("2K", "3A");
        AddBranch("3A", "3D");                              //乱数が必要な攻撃なため、ここで計算
        AddBranch("3D", "3E", "3F", "3G", "3H", "3I", "4A");
        AddBranch("3E", "3F", "3G", "3H", "3I", "4A");
        AddBranch("3F", "3G", "3H", "3I", "4A");
        AddBranch("3G", "3H", "3I", "4A");
        AddBranch("3H", "3I", "4A");
        AddBranch("3I", "4A");

        AddBranch("4A", "4B");
        AddBranch("4B", "4C", "4G");
        AddBranch("4C", "4D", "4E", "4G");
        AddBranch("4D", "4E", "4G");
        // 4E names itself among its own children and 4F leads back to 4E, so this part of the
        // graph has cycles, as do the links from 5B and 5C back to 5A.
        AddBranch("4E", "4F", "4E", "4G");
        AddBranch("4F", "4E", "4G");
        AddBranch("4G", "4H", "4J", "5A");
        AddBranch("4H", "4J", "5A");
        AddBranch("4J", "5A");

        //ステータス確認
        AddBranch("5A", "5B");
        AddBranch("5B", "5C", "5A", "5H", "5D", "5E", "5F", "5G", "6A", "7D", "7E");
        AddBranch("5C", "5A", "5H", "5D", "5E", "5F", "5G", "6A", "7D", "7E");
        AddBranch("5H", "5D", "5E", "5F", "5G", "6A", "7D", "7E");
        AddBranch("5D", "5E", "5F", "5G", "6A", "7D", "7E");
        AddBranch("5E", "5F", "5G", "6A", "7D", "7E");
        AddBranch("5F", "5G", "6A", "7D", "7E");
        AddBranch("5G", "6A", "7D", "7E");

        AddBranch("6A", "7D", "7E");
        AddBranch("7D", "7E");
        // From 7E onward every state lists END directly among its children.
        AddBranch("7E", "8F", "9A", "9B", "9C", "10A", "10B", "END");
        AddBranch("8F", "9A", "9B", "9C", "10A", "10B", "END");
        AddBranch("9A", "9B", "9C", "10A", "10B", "END");
        AddBranch("9B", "9C", "10A", "10B", "END");
        AddBranch("9C", "10A", "10B", "END");

        AddBranch("10A", "10B", "END");

        AddBranch("10B", "END");


        #endregion

        // Splits each state's Children into Children_Conditional and Children_UnConditional by the
        // child's IsConditional flag, keeping the order AddBranch gave; for 9C, the children 10A
        // and 10B go into the conditional list because their constructors set IsConditional.
        AllStates.ForEach(st =>
        {
            var conditions = new List<TurnState>();
            var unconditions = new List<TurnState>();
            st.Children.ForEach(
                dest =>
                {
                    if (dest.IsConditional == true)
                    {
                        conditions.Add(dest);
                    }
                    else
                    {
                        unconditions.Add(dest);
                    }
                });
            st.Children_Conditional = conditions;
            st.Children_UnConditional = unconditions;
        });
    }

    /// <summary>
    /// Throws both when the index hasn't been built and when the name is unknown, so a misspelled
    /// name in BuildTree or a bad LifeTime_Begin fails at once rather than returning null.
    /// </summary>
    public TurnState GetState(string name)
    {
        if (dic == null || dic.ContainsKey(name) == false)
        {
            throw new Exception(string.Format("the state which name is {0} was not found.", name));
        }
        return dic[name];
    }

    /// <summary>
    /// Resolves the parent once and each child in the order given, linking them through the
    /// parent's AddChild; a name listed twice is passed to AddChild twice.
    /// </summary>
    void AddBranch(string parent, params string[] children)
    {
        var parentState = GetState(parent);
        foreach (var child in children)
        {
            var childState = GetState(child);
            parentState.AddChild(childState);
        }
    }

    #endregion

    #region Skill Management

    public void RegisterSkill(ISkillDef skillDef)
    {
        // The Region check runs before the null check and only for non-null definitions; a null
        // definition then returns without registering anything, as does one whose Id is
        // "NullSkillDef".
        if (skillDef != null && skillDef.Region == Region.Unknown)
        {
            throw new Exception(string.Format("{0}'s region is unknown", skillDef));
        }
        if (skillDef == null)
        {
            return;
        }
        if (skillDef.Id == "NullSkillDef")
        {
            return;
        }

        #region Check Skill Def

        // Every registered definition needs a LifeTime_Begin, because primary skills are filed
        // under the state of that name.
        if (string.IsNullOrEmpty(skillDef.LifeTime_Begin))
        {
            throw new Exception(string.Format("invalid lifetime_begin in skill def[{0}]", skillDef.Id));
        }
        // A primary or trap definition is rejected when 3D already holds any creating skill with a
        // location; the message lists each creating skill's Id with its Location, when it has one,
        // joined by commas.
        if (skillDef.IsPrimary || skillDef.IsTrap)
        {
            if (0
                < GetState("3D").CreatingSkill.Count(def =>
                    {
                        return def.HasLocation;
                    }))
            {
                throw new Exception(string.Format("already registerd place skill <<{0}>>", GetState("3D").CreatingSkill.Select(s => s.Id + (s.Location != null ? "<<" + s.Location + ">>" : string.Empty)).Aggregate((a, b) => a + "," + b)));
            }
        }
        #endregion

        // Any failure here, including an unknown LifeTime_Begin name thrown by GetState, is
        // rethrown as a new Exception carrying only the inner message.
        try
        {
            skillDef = SkillUtils.ReplaceSkillDefForClockSkill(skillDef);    //時限爆弾は別スキルとして登録するため入れ替える（本体は、3DではなくENDで創る）
            // Primary definitions go to the state named by LifeTime_Begin, for instance "9B"; all
            // others are registered on END.
            if (skillDef.IsPrimary == true)
            {
                GetState(skillDef.LifeTime_Begin).RegisterSkill(skillDef);
            }
            else
            {
                GetState("END").RegisterSkill(skillDef);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(string.Format("attempt to register skill<<{0}>> failed since {1}", skillDef, ex.Message));
        }

    }

    #endregion

    #region Skill Accesser

    public List<ISkill> GetSkills(string stateName)
    {
        // An unknown state name throws through GetState.
        return GetState(stateName).InvokingSkills;
    }
    public ISkill GetSkillBySkillDef(ISkillDef sDef)
    {
        // Matches on both UqId and IsPrimary, so a primary and a non-primary skill sharing a UqId
        // are told apart; returns the first match, or null when AllSkills is null or nothing
        // matches.
        return AllSkills == null ? null : AllSkills.FirstOrDefault(s => s.UqId == sDef.UqId && s.IsPrimary == sDef.IsPrimary);
    }

    #endregion

    /// <summary>
    /// A given begin or end must name a state whose IsConditional is false; a null value is passed
    /// on to RoutingVisitor as is, and the walk starts from the state named by its Begin. The
    /// returned visitor holds what the states stored on it during the walk.
    /// </summary>
    public RoutingVisitor Traverse(ModelVisitor mVisitor, PresentationVisitor pVisitor, string begin = null, string end = null, bool byAI = false)
    {
        if (begin != null && GetState(begin).IsConditional == true)
        {
            throw new Exception(string.Format("must start at un-conditional state but begin[{0}]'s set.", begin));
        }
        if (end != null && GetState(end).IsConditional == true)
        {
            throw new Exception(string.Format("must end at un-conditional state but end[{0}]'s set.", end));
        }
        var routingVisitor = new RoutingVisitor(mVisitor, this, begin, end, byAI);
        GetState(routingVisitor.Begin).Traverse(routingVisitor, mVisitor, pVisitor);
        return routingVisitor;
    }


    #region ILiveAssets

    public TurnStateMachine Clone()
    {
        // The forClone constructor builds no states, so the copies below are the only states this
        // instance gets.
        var obj = new TurnStateMachine(forClone: true);
        // Skills and states are copied one by one in their current order; BuildTree then re-links
        // the copied states by name.
        obj.AllSkills = (from skill in this.AllSkills
                         select skill.Clone()).ToList();
        obj.AllStates = (from state in this.AllStates
                         select state.Clone()).ToList();
        obj.dic = obj.AllStates.ToDictionary(st => st.Name, st => st);
        obj.BuildTree();
        return obj;
    }
    public void FixReference(IEnumerable<ICard> allCards)
    {
        // Skills are fixed up before states, and both receive the complete AllSkills list along
        // with the cards.
        AllSkills.ForEach(skill => skill.FixReference(allCards, AllSkills));
        AllStates.ForEach(state => state.FixReference(allCards, AllSkills));
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Two machines are equal when their skill lists and state lists hold equal items in the same
    /// order, as judged by each item's Equals; anything that isn't a TurnStateMachine is unequal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;

        var other = obj as TurnStateMachine;
        if (other == null)
            return false;

        return other.AllSkills.SequenceEqual(this.AllSkills)
            && other.AllStates.SequenceEqual(this.AllStates);
    }

    #endregion
}
