/*
 * Spawns the 'effect_decrease' and 'effect_increase' particle prefabs in front of the overlay
 * particle camera. Initialize must run once first. It caches a full-screen-width scale and one
 * anchor point per side, which both Create overloads and CreateQuarter read. Until then the final
 * Create overload logs an error and spawns nothing. Each spawned object gets a LifeTime component
 * with Time 2.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Presentations
{
	public static class BattleUIParticle
	{
		static bool IsInitialize = false;
		static Vector3 default_scale;
		static Vector3 position_player;
		static Vector3 position_enemy;
		public static void Initialize()
		{
			if (IsInitialize) 
			{
				return;
			}
			var left 		= UnityUtils.ScreenToWorld (new Vector2 (0 , 0), OverlayParticlesCamera.OVLParticleCam);
			var right 		= UnityUtils.ScreenToWorld (new Vector2 (UnityEngine.Screen.width , 0), OverlayParticlesCamera.OVLParticleCam); 
			// World-space width of the screen at the particle camera, so an X scale of this value
			// makes an effect span the screen's width.
			default_scale 	= new Vector3 (right.x - left.x, 1f, 1f);

			int scr_width  = UnityEngine.Screen.width;
			int scr_height = UnityEngine.Screen.height;
			float player_height = PlayerUI.Instance.GuideRange.y;
			float enemy_height  = EnemyUI.Instance.GuideRange.y;

			// The player anchor's screen Y is halfway between the player guide Y and the screen
			// height: height 1920 and guide Y 400 give 1920 - 760 = 1160. The enemy anchor sits at
			// a quarter of the enemy guide Y.
			position_player = UnityUtils.ScreenToWorld ( new Vector2(scr_width / 2 , scr_height - ((scr_height - player_height)/2)), OverlayParticlesCamera.OVLParticleCam);
			position_enemy  = UnityUtils.ScreenToWorld ( new Vector2(scr_width / 2 , enemy_height / 4 ), OverlayParticlesCamera.OVLParticleCam);
			IsInitialize = true;
		}

		public static void Create(string type, PlayerType playerType)
		{
			var pos = playerType == PlayerType.PLAYER ? position_player : position_enemy;
			Create(type, pos, default_scale);
		}

		public static void CreateQuarter(string type, PlayerType playerType, DisplayObject target)
		{
			// Keeps the side's anchor Y and Z but takes X from the target's global X, and uses a
			// quarter of the full-screen width as the scale.
			var t_pos = target.parent.localToGlobal (new UnityEngine.Vector2(target.x,0));
			float x = UnityUtils.ScreenToWorld (new Vector2(t_pos.x, 0), OverlayParticlesCamera.OVLParticleCam).x;

			var pos = playerType == PlayerType.PLAYER ? position_player : position_enemy;
			var pos_x = new Vector3 (x , pos.y , pos.z);
			var sca_x = new Vector3 (default_scale.x / 4 , 1f , 1f);
			Create(type, pos_x , sca_x);
		}

		public static void Create(string type, Vector3 pos, Vector3 scale)
		{
			if (!IsInitialize)
			{
				Debug.LogError("initialize required.");
				return ;
			}
			// Any other type string maps to NONE and returns silently without logging.
			var resource = type == "effect_decrease"    ? BattleEmbededResource.effect_decrease :
						   type == "effect_increase"	? BattleEmbededResource.effect_increase : BattleEmbededResource.NONE;

			if (resource == BattleEmbededResource.NONE) 
			{
				return;
			}

			var go = BattleEmbededResourceLoader.Instantiate<GameObject>(resource);
			if (go == null) 
			{
				Debug.LogError("パーティクルの生成に失敗");
				return;
			}

			// set transform
			go.transform.localScale = scale;
			go.transform.position = pos;

			// set life time
			var lifetime = go.AddComponent<LifeTime>(); 
			lifetime.Time = 2F;
		}
	}
}
