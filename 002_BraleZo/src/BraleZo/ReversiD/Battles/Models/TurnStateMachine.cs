/*
 * Builds and holds the fixed graph of named turn phases that a battle turn walks through, and
 * places skill definitions onto those phases. Construction creates the states, indexes them by
 * name in dic, then BuildTree links each state to the states that may follow it and splits those
 * links into conditional and unconditional children. RegisterSkill attaches a definition to the
 * state named by its LifeTime_Begin or to END, and Traverse hands visitors to the begin state to
 * walk the graph. Clone and the JSON constructor rebuild the index and links from existing states,
 * so dic must be filled before BuildTree runs.
 */
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    public class TurnStateMachine
    {
        /// <summary>
        /// Name-to-state index used by GetState and so by every AddBranch call; it is built with
        /// ToDictionary, so two states with the same Name make construction throw.
        /// </summary>
        protected Dictionary<string, TurnState> dic;

        /// <summary>
        /// Leaves AllStates, AllSkills and dic unset so Clone can fill them in; until then GetState
        /// throws because dic is null.
        /// </summary>
        public TurnStateMachine(bool forClone)
        {
            
        }

        public TurnStateMachine()
        {
            this.AllSkills = new List<ISkill>();

            // CreateAllStates and BuildTree are virtual and called from the constructor, so a
            // subclass override runs before that subclass's own constructor body.
            this.AllStates = CreateAllStates();
            // Each created state is passed through RecordableTurnState.GetRecordableState and the
            // results are cast back to TurnState, so the list and the index hold the returned
            // objects.
            this.AllStates = this.AllStates.Select(state => RecordableTurnState.GetRecordableState(state)).Cast<TurnState>().ToList();
            this.dic = this.AllStates.ToDictionary(st => st.Name, st => st);
            this.BuildTree();
        }

        [JsonConstructor]
        public TurnStateMachine(List<TurnState> allStates, List<ISkill> allSkills)
        {
            // The deserialized lists are kept as given; the links between states come from
            // BuildTree's fixed layout below.
            this.AllStates = allStates;

            this.AllSkills = allSkills;

            this.dic = this.AllStates.ToDictionary(st => st.Name, st => st);

            this.BuildTree();
        }

        public List<TurnState> AllStates { get; private set; }
        public List<ISkill> AllSkills { get; internal set; }

        /// <summary>
        /// Every name used in BuildTree must be produced here, since AddBranch throws for a name
        /// missing from dic.
        /// </summary>
        protected virtual List<TurnState> CreateAllStates()
        {
            var states = new List<TurnState>();

            states.Add(new TurnState_Start());
            states.Add(new TurnState_End());
            states.Add(new TurnState_2A());
            states.Add(new TurnState_2B());
            states.Add(new TurnState_2C());
            states.Add(new TurnState_2D());
            states.Add(new TurnState_2E());
            states.Add(new TurnState_2F());
            states.Add(new TurnState_2G());
            states.Add(new TurnState_2H());
            states.Add(new TurnState_2K());
            states.Add(new TurnState_2L());
            states.Add(new TurnState_2M());

            states.Add(new TurnState_3A());
            states.Add(new TurnState_3D());
            states.Add(new TurnState_3E());
            states.Add(new TurnState_3F());
            states.Add(new TurnState_3G());
            states.Add(new TurnState_3H());
            states.Add(new TurnState_3I());

            states.Add(new TurnState_4A());
            states.Add(new TurnState_4B());
            states.Add(new TurnState_4C());
            states.Add(new TurnState_4D());
            states.Add(new TurnState_4E());
            states.Add(new TurnState_4F());
            states.Add(new TurnState_4G());
            states.Add(new TurnState_4H());
            states.Add(new TurnState_4J());

            states.Add(new TurnState_5A());
            states.Add(new TurnState_5B());
            states.Add(new TurnState_5C());
            states.Add(new TurnState_5I());
            states.Add(new TurnState_5H());
            states.Add(new TurnState_5D());
            states.Add(new TurnState_5E());
            states.Add(new TurnState_5F());
            states.Add(new TurnState_5G());

            states.Add(new TurnState_6A());
            states.Add(new TurnState_7A());
            states.Add(new TurnState_7D());
            states.Add(new TurnState_7E());
            states.Add(new TurnState_8F());
            states.Add(new TurnState_9A());
            states.Add(new TurnState_9B());
            states.Add(new TurnState_9C());
            states.Add(new TurnState_10A());
            states.Add(new TurnState_10B());

            return states;
        }

        /// <summary>
        /// Each parent lists the states that may come after it; inside a phase group a state lists
        /// all later states of the group plus the entry of the next group, e.g. 2H lists 2K, and 2K
        /// lists only 3A.
        /// </summary>
        protected virtual void BuildTree()
        {
            AddBranch("START", "2A");
            AddBranch("2A", "2B", "2L", "2M", "2C", "2D", "2E", "2F", "2G", "2H", "2K");
            AddBranch("2B", "2L", "2M", "2C", "2D", "2E", "2F", "2G", "2H", "2K");
            AddBranch("2L", "2M", "2C", "2D", "2E", "2F", "2G", "2H", "2K");
            AddBranch("2M", "2C", "2D", "2E", "2F", "2G", "2H", "2K");
            AddBranch("2C", "2D", "2E", "2F", "2G", "2H", "2K");
            AddBranch("2D", "2E", "2F", "2G", "2H", "2K");
            AddBranch("2E", "2F", "2G", "2H", "2K");
            AddBranch("2F", "2G", "2H", "2K");
            AddBranch("2G", "2H", "2K");
            AddBranch("2H", "2K");
            AddBranch("2K", "3A");

            AddBranch("3A", "3D");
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
            // 4E lists itself and 4F leads back to 4E, so this part of the graph loops; likewise
            // 5B and 5C list 5A.
            AddBranch("4E", "4F", "4E", "4G");
            AddBranch("4F", "4E", "4G");
            AddBranch("4G", "4H", "4J", "5A");
            AddBranch("4H", "4J", "5A");
            AddBranch("4J", "5A");

            AddBranch("5A", "5B");
            AddBranch("5B", "5C", "5A", "5H", "5I", "5D", "5E", "5F", "5G", "6A", "7A", "7D", "7E");
            AddBranch("5C", "5A", "5H", "5I", "5D", "5E", "5F", "5G", "6A", "7A", "7D", "7E");
            AddBranch("5H", "5I", "5D", "5E", "5F", "5G", "6A", "7A", "7D", "7E");
            AddBranch("5I", "5D", "5E", "5F", "5G", "6A", "7A", "7D", "7E");
            AddBranch("5D", "5E", "5F", "5G", "6A", "7A", "7D", "7E");
            AddBranch("5E", "5F", "5G", "6A", "7A", "7D", "7E");
            AddBranch("5F", "5G", "6A", "7A", "7D", "7E");
            AddBranch("5G", "6A", "7A", "7D", "7E");

            AddBranch("6A", "7A", "7D", "7E");

            AddBranch("7A", "7D", "7E");
            AddBranch("7D", "7E");
            // From 7E onward every state can reach END directly.
            AddBranch("7E", "8F", "9A", "9B", "9C", "10A", "10B", "END");
            AddBranch("8F", "9A", "9B", "9C", "10A", "10B", "END");

            AddBranch("9A", "9B", "9C", "10A", "10B", "END");
            AddBranch("9B", "9C", "10A", "10B", "END");
            AddBranch("9C", "10A", "10B", "END");

            AddBranch("10A", "10B", "END");
            AddBranch("10B", "END");

            // Once all edges exist, each state's children are split by IsConditional into two
            // lists, keeping their order from Children.
            this.AllStates.ForEach(st =>
            {
                var conditions = new List<TurnState>();
                var unconditions = new List<TurnState>();

                st.Children.ForEach(dest =>
                {
                    if (dest.IsConditional)
                        conditions.Add(dest);
                    else
                        unconditions.Add(dest);
                });

                st.Children_Conditional = conditions;
                st.Children_UnConditional = unconditions;
            });
        }

        /// <summary>
        /// Throws rather than returning null when the index is unset or the name is missing.
        /// </summary>
        public TurnState GetState(string name)
        {
            if (this.dic == null || !this.dic.ContainsKey(name))
                throw new Exception(string.Format("the state which name is {0} was not found.", name));
            else
                return dic[name];
        }

        /// <summary>
        /// Children are added in argument order; the parent and each child are looked up through
        /// GetState, so any unknown name throws.
        /// </summary>
        protected void AddBranch(string parent, params string[] children)
        {
            var p = GetState(parent);
            foreach (var c in children)
            {
                var child = GetState(c);
                p.AddChild(child);
            }
        }

        public void RegisterSkill(ISkillDef skillDef)
        {
            // The region check comes before the null check but applies only to non-null
            // definitions; a null definition, or one whose Id is NullSkillDef, is then ignored
            // without error.
            if (skillDef != null && skillDef.Region == Region.UNKNOWN)
                throw new Exception(string.Format("{0}'s region is unknown", skillDef));
            if (skillDef == null)
                return;
            if (skillDef.Id == "NullSkillDef")
                return;
            if (string.IsNullOrEmpty(skillDef.LifeTime_Begin))
                throw new Exception(string.Format("invalid lifetime_begin in skill def[{0}]", skillDef.Id));

            // Only one placed skill may be pending: if state 3D already holds any creating skill
            // with a location, a primary or trap definition is rejected, and the message lists
            // every creating skill's Id, with its location when set.
            if (skillDef.IsPrimary || skillDef.IsTrap)
            {
                if (GetState("3D").CreatingSkill.Count(def => def.HasLocation) > 0)
                    throw new Exception(string.Format("already registerd place skill <<{0}>>", GetState("3D").CreatingSkill.Select(s => s.Id + (s.Location != null ? string.Format("<<{0}>>", s.Location) : string.Empty)).Aggregate((a, b) => a + "," + b)));
            }

            try
            {
                // The definition may be swapped by SkillUtils before placement; primary ones go to
                // the state named by LifeTime_Begin, all others to END.
                skillDef = SkillUtils.ReplaceSkillDefForClockSkill(skillDef);

                if (skillDef.IsPrimary)
                    GetState(skillDef.LifeTime_Begin).RegisterSkill(skillDef);
                else
                    GetState("END").RegisterSkill(skillDef);
            }
            catch (Exception exc)
            {
                // Any failure in this block, including an unknown LifeTime_Begin name rejected by
                // GetState, is rethrown with the definition and the inner message.
                throw new Exception(string.Format("attempt to register skill<<{0}>> failed since {1}", skillDef, exc.Message));
            }
        }

        public List<ISkill> GetSkills(string stateName)
        {
            return this.GetState(stateName).InvokingSkills;
        }

        public ISkill GetSkillBySkillDef(ISkillDef sDef)
        {
            // Matches on both UqId and IsPrimary; returns null when AllSkills is null or nothing
            // matches.
            return this.AllSkills?.FirstOrDefault(s => s.UqId == sDef.UqId && s.IsPrimary == sDef.IsPrimary);
        }

        public RoutingVisitor Traverse(ModelVisitor mVisitor, PresentationVisitor pVisitor = null, string begin = null, string end = null, bool byAI = false)
        {
            // Both bounds are optional, but a given bound must name an unconditional state; the
            // new RoutingVisitor carries begin, end and the AI flag.
            if (begin != null && GetState(begin).IsConditional)
                throw new Exception(string.Format("must start at un-conditional state but begin[{0}]'s set.", begin));

            if (end != null && GetState(end).IsConditional)
                throw new Exception(string.Format("must end at un-conditional state but end[{0}]'s set.", end));

            return this.Traverse(mVisitor, pVisitor, new RoutingVisitor(mVisitor, this, begin, end, byAI));
        }

        /// <summary>
        /// to traverse states
        /// </summary>
        public RoutingVisitor Traverse(ModelVisitor mVisitor, PresentationVisitor pVisitor, RoutingVisitor rVisitor)
        {
            // The walk starts at the visitor's Begin state, which carries it on through its
            // children; the same visitor is then returned to the caller.
            this.GetState(rVisitor.Begin).Traverse(rVisitor, mVisitor, pVisitor);

            return rVisitor;
        }

        public TurnStateMachine Clone()
        {
            // The copy is always a plain TurnStateMachine, so its tree comes from this class's
            // BuildTree even when the source is a subclass.
            var clone = new TurnStateMachine(true);

            clone.AllSkills = this.AllSkills.Select(skill => skill.Clone()).ToList();

            clone.AllStates = this.AllStates.Select(state => state.Clone()).ToList();

            // The index holds the cloned states, so BuildTree links clones to clones; the clone's
            // skills and states are not passed through FixReference here.
            clone.dic = clone.AllStates.ToDictionary(st => st.Name, st => st);

            clone.BuildTree();

            return clone;
        }

        public void FixReference(IEnumerable<ICard> allCards)
        {
            // Skills are fixed first, then states, both against this machine's skill list and the
            // given cards.
            this.AllSkills.ForEach(skill => skill.FixReference(allCards, this.AllSkills));
            this.AllStates.ForEach(state => state.FixReference(allCards, this.AllSkills));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var other = obj as TurnStateMachine;

            if (other == null)
                return false;

            // Compares skills and states pairwise in list order using their own Equals, so the
            // same items in another order are unequal.
            return other.AllSkills.SequenceEqual(this.AllSkills) && other.AllStates.SequenceEqual(this.AllStates);
        }
    }
}
