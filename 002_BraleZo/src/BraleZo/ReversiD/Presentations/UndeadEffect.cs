/*
 * Keeps one undead overlay effect per side alive while that side has at least one registered skill
 * that is not dead. Add and Remove maintain a skill list for each side, ignoring duplicates.
 * Refresh drops dead skills, then instantiates or destroys each side's effect object to match. All
 * of this state is static, so every caller shares it.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.Presentations
{
    /// <summary>
    /// アンデッド用エフェクト
    /// </summary>
    public static class UndeadEffect
    {
        /// <summary>
        /// The instantiated effect for each side, or null when none is shown; CreateEffect checks
        /// for null so it never makes a second copy.
        /// </summary>
        private static GameObject effect_player;
        private static GameObject effect_enemy;

        private static List<ISkill> _skills_player = new List<ISkill>();
        private static List<ISkill> _skills_enemy  = new List<ISkill>();

        /// <summary>
        /// スキルを追加
        /// </summary>
        public static void Add(ISkill skill, PlayerType type)
        {
            // Types other than PLAYER and OPPONENT match neither branch, so the call does nothing.
            if (type == PlayerType.PLAYER)
            {
                if (_skills_player.Contains(skill)) return;
                _skills_player.Add(skill);
            }

            if (type == PlayerType.OPPONENT)
            {
                if (_skills_enemy.Contains(skill)) return;
                _skills_enemy.Add(skill);
            }
        }

        /// <summary>
        /// スキルを外す
        /// </summary>
        public static void Remove(ISkill skill, PlayerType type)
        {
            if (type == PlayerType.PLAYER)
            {
                if (_skills_player.Contains(skill))
                {
                    _skills_player.Remove(skill);
                }
            }

            if (type == PlayerType.OPPONENT)
            {
                if (_skills_enemy.Contains(skill))
                {
                    _skills_enemy.Remove(skill);
                }
            }
        }

        /// <summary>
        /// エフェクトをリフレッシュ
        /// </summary>
        public static IEnumerator Refresh()
        {
            // Being an iterator, none of this runs until the returned enumerator is advanced. Dead
            // skills are dropped first, so a side whose only skill has died loses its effect in
            // the same pass.
            _skills_player = _skills_player.Where(skill => !skill.IsDead).ToList();
            _skills_enemy = _skills_enemy.Where(skill => !skill.IsDead).ToList();

            if (_skills_player.Count > 0)
            {
                CreateEffect(PlayerType.PLAYER);
            }
            else
            {
                RemoveEffect(PlayerType.PLAYER);
            }
            
            if (_skills_enemy.Count > 0)
            {
                CreateEffect(PlayerType.OPPONENT);
            }
            else
            {
                RemoveEffect(PlayerType.OPPONENT);
            }
            // All the work happens on the first step; the method yields no values.
            yield break;
        }

        private static void CreateEffect(PlayerType type)
        {
            if (type == PlayerType.PLAYER && effect_player == null)
            {
                effect_player = GameObject.Instantiate(Resources.Load("Temp/undead_player")) as GameObject;
                // Parented under the overlay particle camera's transform, so the effect moves with
                // that camera.
                effect_player.transform.parent = OverlayParticlesCamera.OVLParticleCam.transform;
            }
            else if (type == PlayerType.OPPONENT && effect_enemy == null)
            {
                effect_enemy = GameObject.Instantiate(Resources.Load("Temp/undead_enemy")) as GameObject;
                effect_enemy.transform.parent = OverlayParticlesCamera.OVLParticleCam.transform;
            }
        }

        private static void RemoveEffect(PlayerType type)
        {
            if (type == PlayerType.PLAYER && effect_player != null)
            {
                GameObject.Destroy(effect_player);
                effect_player = null;
            }
            else if (type == PlayerType.OPPONENT)
            {
                GameObject.Destroy(effect_enemy);
                effect_enemy = null;
            }
        }
    }
}
