/*
 * Debug component that exposes the current battle's turn state machine and its skills for
 * inspection. After Initialize supplies the BattleMain, Update copies the game master's state
 * machine and skill list into public properties each frame, stopping at the first missing link.
 * AddWatch and RemoveWatch keep a list of state names, and GetInvokings reads a state's invoking
 * skills.
 */
using BraleZo.ReversiD.Battles;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Skills;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.SkillDebug
{
    public class SkillMonitor : MonoBehaviour
    {
        public static SkillMonitor _instance { get; private set; }

        public TurnStateMachine _tsm { get; private set; }

        public List<ISkill> _allSkills { get; private set; }

        public List<string> watching { get; private set; }

        private BattleMain _bmain;

        /// <summary>
        /// Each constructed instance overwrites the static _instance, so it refers to the latest
        /// one.
        /// </summary>
        public SkillMonitor()
        {
            _instance = this;

            this.watching = new List<string>();
        }

        public void Initialize(BattleMain bmain)
        {
            _bmain = bmain;
        }

        /// <summary>
        /// Does nothing until Initialize has been called; _tsm and _allSkills keep their last
        /// values when the game master or its machine is missing.
        /// </summary>
        void Update()
        {
            if (_bmain == null)
                return;

            var gMaster = _bmain.GameMaster;
            if (gMaster == null)
                return;

            _tsm = gMaster.TStateMachine;
            if (_tsm == null)
                return;

            _allSkills = _tsm.AllSkills;
        }

        /// <summary>
        /// Ignores calls before a machine is seen, empty names and names already watched; an
        /// unknown name makes GetState throw.
        /// </summary>
        public void AddWatch(string stateName)
        {
            if (_tsm == null)
                return;

            if (string.IsNullOrEmpty(stateName))
                return;

            if (this.watching.Contains(stateName))
                return;

            var state = _tsm.GetState(stateName);
            if (state == null)
            {
                Debug.LogError(string.Format("{0} not found.", stateName));
                return;
            }

            this.watching.Add(stateName);
        }

        public void RemoveWatch(string stateName)
        {
            if (_tsm == null)
                return;

            if (string.IsNullOrEmpty(stateName))
                return;

            if (!this.watching.Contains(stateName))
                return;

            var state = _tsm.GetState(stateName);
            if (state == null)
            {
                Debug.LogError(string.Format("{0} not found.", stateName));
                return;
            }

            this.watching.Remove(stateName);
        }

        public List<ISkill> GetInvokings(string stateName)
        {
            // Returns null until Update has picked up a state machine; an unknown name throws from
            // GetState.
            return _tsm != null ? _tsm.GetState(stateName).InvokingSkills : null;
        }
    }
}
