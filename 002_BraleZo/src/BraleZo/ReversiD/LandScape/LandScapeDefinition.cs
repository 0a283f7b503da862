/*
 * Holds the landscape's shared sizes and converts between four spaces: Location (0 to 1 across the
 * WIDTH_ALL-wide strip), resource pixels of a 1024-wide base, live screen pixels, and a camera
 * space that flips the screen around its centre. Header, footer and banner sizes are scaled from
 * the screen width, and the content band and the heaven and hell row centres are derived from
 * them. Static fields are set once, in textual order, but every property re-reads Screen on each
 * call.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD;

namespace BraleZo.ReversiD.LandScape {
public class LandScapeDefinition {
	/// <summary>
	/// Header and footer sizes are pixels of a 640-wide layout, scaled by iPhone4ToScreen; at
	/// Screen.width 1280 the header height becomes 134 * 2 = 268.
	/// </summary>
	public static	int	HEADER_WIDTH				= 640;
	public static	int	HEADER_HEIGHT				= 134;
	public static int	FOOTER_HEIGHT				= 100;

	public static readonly int	BASE_WIDTH				= 1024;
	public static readonly int	RESOURCE_WIDTH			= 1024;
	public static readonly int	RESOURCE_HEIGHT			= 512;

	// LandScapeのデータサイズ
	public static int	WIDTH_ALL				= 7144;
	// ランドスケープステージクリア時に表示されるバナーの高さ
	public static int	BANNER_HEIGHT			= 142;
	// ランドスケープステージエリア内に表示されるタイタンアイコンの高さ
	public static int	TITAN_HEIGHT_SCREEN		= 190;
	
	// nearestAreaはあらかじめ定義されているこの値の倍数単位で移動する、nearestAreaの相対座標
	public static readonly float	AREA_UNIT				= ( 1f / 9f );

	// スクリーンのデータサイズに対する、Screen座標からLocation座標の値に変換するための係数
	public static readonly float	SCREEN_LOCATION			= ( BASE_WIDTH * ResourceToLocation );
	
	// スクロールする機会のある10か所の座標リスト
	public static readonly List<float>  AREAS			= Enumerable.Range(0, 10)
															  .Select(i => AREA_UNIT * i)
															  .ToList();
	
	/// <summary>
	/// SCREEN_LOCATION is 1024 / 7144 ≈ 0.1433, fixed when the type initialises; each centre is p *
	/// (1 - 0.1433) + 0.0717, so AREAS 0 and 1 map to about 0.0717 and 0.9283.
	/// </summary>
	public static readonly List<float> CENTERS			= AREAS
														  .Select(p => p - ( p * SCREEN_LOCATION ) + ( SCREEN_LOCATION * 0.5f ))
														  .ToList();

	/// <summary>
	/// AREA_1 to AREA_10 are AREAS[0] to AREAS[9], that is 0, 1/9, … up to 1.
	/// </summary>
	public static readonly float AREA_1					= AREAS[0];
	public static readonly float AREA_2					= AREAS[1];
	public static readonly float AREA_3					= AREAS[2];
	public static readonly float AREA_4					= AREAS[3];
	public static readonly float AREA_5					= AREAS[4];
	public static readonly float AREA_6					= AREAS[5];
	public static readonly float AREA_7					= AREAS[6];
	public static readonly float AREA_8					= AREAS[7];
	public static readonly float AREA_9					= AREAS[8];
	public static readonly float AREA_10				= AREAS[9];

	/// <summary>
	/// A full screen width equals SCREEN_LOCATION in Location units, so ScreenToLocation and
	/// LocationToScreen are exact inverses.
	/// </summary>
	public static float	iPhone4ToScreen		{ get { return Screen.width / (float)HEADER_WIDTH; } }
	public static float	ResourceToScreen	{ get { return Screen.width / (float)BASE_WIDTH; } }
	public static float	ScreenToLocation	{ get { return SCREEN_LOCATION / Screen.width; } }
	public static float	ScreenToResource	{ get { return BASE_WIDTH / (float)Screen.width; } }
	public static float	LocationToScreen	{ get { return Screen.width / SCREEN_LOCATION; } }
	public static float	ResourceToLocation	{ get { return 1f / WIDTH_ALL; } }

	// カメラ座標系とスクリーン座標系を相互変換する関数
	// 座標を反転させてから、画面サイズの半分を足している。
	public static Vector2 ScreenToCamera( Vector2 screen_cood ) {
		// Negating and then adding half the screen is its own inverse, which is why CameraToScreen
		// has the same body; Screen.width / 2 is integer division, so an odd width drops the half
		// pixel.
		screen_cood *= -1;
		screen_cood.x += Screen.width / 2;
		screen_cood.y += Screen.height / 2;
		return screen_cood;
	}
	public static Vector2 CameraToScreen( Vector2 cam_cood ) {
		cam_cood *= -1;
		cam_cood.x += Screen.width / 2;
		cam_cood.y += Screen.height / 2;
		return cam_cood;
	}
	
	public static float	HEADER_WIDTH_SCREEN		{ get { return HEADER_WIDTH * iPhone4ToScreen; } }
	public static float	HEADER_HEIGHT_SCREEN	{ get { return HEADER_HEIGHT * iPhone4ToScreen; } }
	
	public static float	FOOTER_WIDTH_SCREEN		{ get { return HEADER_WIDTH_SCREEN; } }
	/// <summary>
	/// Unlike the header height, the footer height is rounded to whole pixels.
	/// </summary>
	public static float	FOOTER_HEIGHT_SCREEN	{ get { return Mathf.RoundToInt( FOOTER_HEIGHT * iPhone4ToScreen ); } }

	// ヘッダとフッターの間の高さの半分
	public static float	CONTENT_HEIGHT_SCREEN	{ get { return ( Screen.height - ( HEADER_HEIGHT_SCREEN + FOOTER_HEIGHT_SCREEN ) ) / 2f; } }
	// ヘッダとフッターの間の高さの半分(バナー含まず)
	public static float	CONTENT_PURE_HEIGHT_SCREEN	{ get { return ( Screen.height - ( HEADER_HEIGHT_SCREEN + BANNER_HEIGHT_SCREEN + FOOTER_HEIGHT_SCREEN ) ) / 2f; } }

	// テクスチャがスクリーン座標上で占める大きさ
	public static float	TEXTURE_WIDTH_SCREEN	{ get { return RESOURCE_WIDTH * ResourceToScreen; } }
	public static float	TEXTURE_HEIGHT_SCREEN	{ get { return RESOURCE_HEIGHT * ResourceToScreen; } }
	
	/// <summary>
	/// The banner scales with the 1024-wide resource ratio, not the 640-wide header ratio.
	/// </summary>
	public static float	BANNER_HEIGHT_SCREEN	{ get { return BANNER_HEIGHT * ResourceToScreen; } }
	
	// コンテンツ領域の中央のカメラ座標
	public static Vector2 CONTENT_CENTER_CAMERA	{ get {
		return ScreenToCamera( new Vector2( Screen.width/2, HEADER_HEIGHT_SCREEN + CONTENT_HEIGHT_SCREEN ) );
	} }
	
	public static Vector2 HEADER_BOTTOM_CAMERA	{ get { return ScreenToCamera( new Vector2( 0f, HEADER_HEIGHT_SCREEN ) ); } }
	public static Vector2 FOOTER_TOP_CAMERA		{ get { return ScreenToCamera( new Vector2( 0f, Screen.height - FOOTER_HEIGHT_SCREEN ) ); } }
	
	// 天国、地獄の中央の座標
	public static Vector3 HEAVEN_LOCATION_CAMERA { get {
		// Heaven sits half a banner above the content centre and hell half a banner below; the
		// camera y goes into z, rounded, with y left at 0.
		Vector2 cam = CONTENT_CENTER_CAMERA;
		cam.y += BANNER_HEIGHT_SCREEN / 2f;
		return new Vector3( cam.x, 0, Mathf.RoundToInt(cam.y) );
	} }
	public static Vector3 HELL_LOCATION_CAMERA { get {
		Vector2 cam = CONTENT_CENTER_CAMERA;
		cam.y -= BANNER_HEIGHT_SCREEN / 2f;
		return new Vector3( cam.x, 0, Mathf.RoundToInt(cam.y) );
	} }
	
	// 天国地獄の表示領域の中央のY座標
	public static int HEAVEN_CENTER_Y { get { return Mathf.RoundToInt( HEAVEN_LOCATION_CAMERA.z + ( CONTENT_PURE_HEIGHT_SCREEN / 2f ) ); } }
	public static int HELL_CENTER_Y   { get { return Mathf.RoundToInt( HELL_LOCATION_CAMERA.z   - ( CONTENT_PURE_HEIGHT_SCREEN / 2f ) ); } }

	// 指定の幅を敷き詰めるのに必要なテクスチャの枚数を、切り上げて返す
	public static int GetTilesNum( float width ) { return Mathf.CeilToInt( width / LandScapeDefinition.RESOURCE_WIDTH ); }

}
}
