/*
 * Keeps a list of active skills for each side and shows one particle effect per side while at
 * least one of that side's skills is still alive. Add and Remove maintain the lists without
 * duplicates. Refresh drops skills whose IsDead is true, then creates or destroys each side's
 * effect. Effects are loaded from Resources and parented to the overlay particle camera. Refresh
 * is an iterator, so it does nothing until it is enumerated or started as a coroutine, and then it
 * finishes in a single step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Common;
using System.Linq;

namespace BraleZo.ReversiD.Battles
{
	namespace Presentations
	{
		public static class UndeadEffect
		{
			// あるスキルのパーティクルを出す

			
			private static GameObject effect_player;	// プレイヤー用のパーティクル
			private static GameObject effect_enemy;		// 敵用のパーティクル

			// 発動中のスキル
			private static List<ISkill> _skills_player = new List<ISkill>();
			/// <summary>
			/// Each list holds a given skill at most once, because Add skips skills already
			/// present.
			/// </summary>
			private static List<ISkill> _skills_enemy = new List<ISkill>();

			/********************************************************
			 * 外部から発動中スキルを追加したり削除したりできる
			 ********************************************************/

			public static void Add(ISkill skill, PlayerType type)
			{
				// A PlayerType other than PLAYER or OPPONENT is ignored by both Add and Remove.
				if(type == PlayerType.PLAYER)
				{
					if( _skills_player.Contains(skill) ) return;
					_skills_player.Add(skill);
				}else
				if(type == PlayerType.OPPONENT)
				{
					if( _skills_enemy.Contains(skill) ) return;
					_skills_enemy.Add(skill);
				}
			}
			public static void Remove(ISkill skill, PlayerType type)
			{
				if(type == PlayerType.PLAYER)
				{
					if( _skills_player.Contains(skill) ) _skills_player.Remove(skill);
				}else
				if(type == PlayerType.OPPONENT)
				{
					if( _skills_enemy.Contains(skill) ) _skills_enemy.Remove(skill);
				}
			}

			/********************************************************
			 * 対戦中ならば実行し続ける
			 ********************************************************/

			public static IEnumerator Refresh()
			{
					// The lists are replaced with filtered copies, so a skill added after it is
					// already dead is dropped on the next Refresh.
					_skills_player = _skills_player.Where(skill => skill.IsDead == false ).ToList();
					_skills_enemy  =  _skills_enemy.Where(skill => skill.IsDead == false ).ToList();

					// Example: one live player skill and no enemy skills creates the player effect
					// and removes the enemy effect.
					if(_skills_player.Count > 0){
						CreateEffect(PlayerType.PLAYER);
					}else{
						RemoveEffect(PlayerType.PLAYER);
					}

					if(_skills_enemy.Count > 0){
						CreateEffect(PlayerType.OPPONENT);
					}else{
						RemoveEffect(PlayerType.OPPONENT);
					}


					yield break;
			}

			private static void CreateEffect(PlayerType type)
			{
				// The null check means repeated Refresh calls create at most one instance per
				// side.
				if( type == PlayerType.PLAYER && effect_player == null )
				{
					// エフェクトの生成
					effect_player = Object.Instantiate(Resources.Load("Temp/undead_player")) as GameObject;
					// オーバーレイエフェクト用カメラの子にする
					// ゲーム終了時に、上記カメラが破棄されると自動的に破棄される予定
					effect_player.transform.parent = (ReversiD.Presentations.OverlayParticlesCamera.OVLParticleCam).transform;
				}
				else
				if( type == PlayerType.OPPONENT && effect_enemy == null )
				{
					// エフェクトの生成
					effect_enemy = Object.Instantiate(Resources.Load("Temp/undead_enemy")) as GameObject;
					// オーバーレイエフェクト用カメラの子にする
					// ゲーム終了時に、上記カメラが破棄されると自動的に破棄される予定
					effect_enemy.transform.parent = ReversiD.Presentations.OverlayParticlesCamera.OVLParticleCam.transform;
				}
			}

			private static void RemoveEffect(PlayerType type)
			{
				if( type == PlayerType.PLAYER && effect_player != null )
				{
					Object.Destroy(effect_player);
					effect_player = null;
				}else
				if( type == PlayerType.OPPONENT )
				{
					Object.Destroy(effect_enemy);
					effect_enemy = null;
				}
			}
		}
	}
}
