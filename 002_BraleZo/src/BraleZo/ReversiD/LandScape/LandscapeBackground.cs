/*
 * Background layer that cross-fades between the textures of two neighbouring scroll areas. Each
 * Location change finds the two nearest AREAS entries and puts the lower-indexed texture on
 * img_head and the higher on img_tail. It then sets each plane's shader transparency from that
 * area's distance to the current location.
 */
using UnityEngine;
using BraleZo.ReversiD;
using BraleZo.ReversiD.LandScape;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.LandScape {
public class LandscapeBackground : AbstractLandscapeLayer {
	/// <summary>
	/// These are AREAS indices of the two nearest areas, and the pair whose textures were last
	/// requested; -1 means none yet.
	/// </summary>
	private int area_primary      = 0;
	private int area_secondary    = 0;
	private int holdtex_primary   = -1;
	private int holdtex_secondary = -1;
	
	//////////////
	// Initialize
	public override void Initialize( int resource_width,
	                                 System.Action callback = null ) {
		plane_resourceName = "Plane_bg";
		base.Initialize( resource_width,
		                 new System.Action( () => {
			                                // Runs once the base layer is ready; both planes sit
			                                // half a screen to the left, overlapping so they can
			                                // blend.
			                                Tiles = 10;
			                                Vector3 vec = new Vector3( -Screen.width / 2, 0, 0 );
			                                img_head.transform.localPosition = vec;
			                                img_tail.transform.localPosition = vec;
		                                } )
		);
	}

	//////////////
	// Location
	public override float Location {
		set { base.Location = value;
		      float primary = LandscapeUtils.GetNearestArea( location, 0 );
		      area_primary = LandScapeDefinition.AREAS.IndexOf( primary );
		      float secondary = LandscapeUtils.GetNearestArea( location, 1 );
		      area_secondary = LandScapeDefinition.AREAS.IndexOf( secondary );

		      SetTex();
		      // Weights fall linearly per AREA_UNIT. At location 0.15 between areas 1/9 and 2/9,
		      // they are 1 - 0.35 = 0.65 and 1 - 0.65 = 0.35.
		      float primaryVal = Mathf.Abs(location - primary) / LandScapeDefinition.AREA_UNIT;
		      float secondaryVal = Mathf.Abs(location - secondary) / LandScapeDefinition.AREA_UNIT;
		      MixTetxture( 1f - primaryVal, 1f - secondaryVal );
		      LandscapeTextureManager.Preload( area_primary, area_primary, Tiles, texName, PreloadRange );
		}
	}

	//////////////
	// SetTex
	private void SetTex() {
		int primary = area_primary >= area_secondary ? area_secondary : area_primary;
		int secondary = area_primary <= area_secondary ? area_secondary : area_primary;
		// Textures reload only when both the lower and the higher index differ from the held pair.
		if( holdtex_primary == primary ||
		    holdtex_secondary == secondary ) return;

		holdtex_primary = primary;
		holdtex_secondary = secondary;
		StartCoroutine( Routine.Parallel(
			LandscapeTextureManager.SetTexFromAssetBundle( texName, img_head, primary, Tiles ),
			LandscapeTextureManager.SetTexFromAssetBundle( texName, img_tail, secondary, Tiles )
		) );
	}

	//////////////
	// MixTetxture
	private void MixTetxture( float primaryVal, float secondaryVal ) {
		// Uses the same ordering as SetTex, with the higher index on img_tail; when the indices
		// are equal, both weights go to img_tail, the secondary last.
		GameObject primary = area_primary >= area_secondary ? img_tail : img_head;
		GameObject secondary = area_primary <= area_secondary ? img_tail : img_head;
		SetTrans( primary, primaryVal );
		SetTrans( secondary, secondaryVal );
	}
	
	//////////////
	// SetTrans
	private void SetTrans( GameObject plane, float trans ) {
		Material material = plane.renderer.material;
		material.SetFloat( "_Transparent", trans ); // シェーダ内のプロパティ'_Transparent'に'trans'を代入
	}
}
}
