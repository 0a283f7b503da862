/*
 * Spawns short-lived particle effects on the overlay particle camera for either side of a battle.
 * Initialize must run first: it converts screen points to world space and caches a
 * full-screen-width scale and one anchor position per side, and every Create overload reads those
 * cached values. The side-based overloads pick an anchor by PlayerType, and CreateQuarter narrows
 * the width to a quarter and moves it under a display object. The final overload maps the type
 * string to a resource, instantiates it and attaches a LifeTime with Time 2.
 */
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;

public static class BattleUIParticle
{
	/// <summary>
	/// Stops Initialize from recomputing, and makes Create refuse to spawn until the cached
	/// positions and scale exist.
	/// </summary>
	static bool IsInitialize;
	static Vector3 default_scale;
	static Vector3 position_player;
	static Vector3 position_enemy;

	public static void Initialize()
	{
		if (IsInitialize) {
			return;
		}
		
		// トレイ幅
		Vector3 p1 = UnityUtils.ScreenToWorld(
			new Vector2(0, 0),
			OverlayParticlesCamera.OVLParticleCam);
		Vector3 p2 = UnityUtils.ScreenToWorld(
			new Vector2(Screen.width, 0),
			OverlayParticlesCamera.OVLParticleCam);
		// Only x is scaled, to the world distance between the screen's left and right edges, so an
		// effect one unit wide spans the screen.
		default_scale = new Vector3(p2.x - p1.x, 1, 1);

		int width = Screen.width;
		int height = Screen.height;

		float pHeight = PlayerUI.Instance.GuideRange.y;
		float eHeight = EnemyUI.Instance.GuideRange.y;

		// Horizontally centred and vertically halfway between pHeight and the screen height; for
		// example height 768 and pHeight 568 give y = 768 - 100 = 668.
		position_player = UnityUtils.ScreenToWorld(
			new Vector2(width/2, height - (height-pHeight)/2),
			OverlayParticlesCamera.OVLParticleCam);
		// The enemy anchor sits a quarter of the enemy guide height from the screen's y = 0 row.
		position_enemy = UnityUtils.ScreenToWorld(
			new Vector2(width/2, eHeight/4),
			OverlayParticlesCamera.OVLParticleCam);

		IsInitialize = true;
	}

	public static void Create(string type, PlayerType playerType)
	{
		Vector3 pos = playerType == PlayerType.PLAYER ? position_player : position_enemy;
		Create(type, pos, default_scale);
	}
	
	public static void CreateQuarter(string type, PlayerType playerType, DisplayObject target)
	{
		// Only the target's x is used; the vertical position comes from the side anchor below.
		Vector2 gpos = target.parent.localToGlobal(new Vector2(target.x, 0));
		Vector3 wpos = UnityUtils.ScreenToWorld(
			new Vector2(gpos.x, 0),
			OverlayParticlesCamera.OVLParticleCam);

		Vector3 pos = playerType == PlayerType.PLAYER ? position_player : position_enemy;
		Vector3 q_pos = new Vector3(wpos.x, pos.y, pos.z);
		Vector3 q_scale = new Vector3(default_scale.x / 4, 1, 1);
		Create(type, q_pos, q_scale);
	}

	public static void Create(string type, Vector3 pos, Vector3 scale)
	{
		if (!IsInitialize) {
			Debug.LogError("initialize required.");
			return;
		}

		BattleEmbededResource res = BattleEmbededResource.NULL;
		// Only these two strings produce an effect; any other string leaves res at NULL and
		// returns without logging.
		if (type == "effect_decrease") {
			res = BattleEmbededResource.EFFECT_DECREASE;
		} else if (type == "effect_increase") {
			res = BattleEmbededResource.EFFECT_INCREASE;
		};

		if (res == BattleEmbededResource.NULL) {
			return;
		}

		GameObject obj = ResourceLoader.Instantiate<GameObject>(res);
		if (obj == null) {
			Debug.LogError( "パーティクルの生成に失敗" );
			return;
		}
		obj.transform.localScale = scale;
		obj.transform.position = pos;
		LifeTime lt = obj.AddComponent<LifeTime>();
		lt.Time = 2;
	}
}
