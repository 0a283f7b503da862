/*
 * Scrolling layer that shows two tiles, head and tail, side by side and swaps their roles each
 * time the scroll passes a tile width. Each Location change computes the pixel offset, the tile
 * index (cycle) and the x position. Textures for cycle and cycle+1 load only when cycle changes.
 */
using UnityEngine;
using BraleZo.ReversiD;
using BraleZo.ReversiD.LandScape;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.LandScape {
public class LandscapeLayer : AbstractLandscapeLayer {
	private int cycle;
	private GameObject head;
	private GameObject tail;
	private Vector3 loc_head = Vector3.zero;
	private Vector3 loc_tail = Vector3.zero;
	
	private int cycle_prev = -1;                // nullの代わりに、あり得ない値

	//////////////
	// Reset
	internal override void Reset( int resource_width ) {
		base.Reset( resource_width );
		loc_head = loc_tail = Vector3.zero;
		// Going back to -1 forces the next Location set to reload the textures.
		cycle_prev = -1;
	}

	//////////////
	// Location
	public override float Location {
		set {
			base.Location = value; // これがなければ、Locationの更新が起こらない

			if( ! this.IsInitialize ) { return; }  // 初期化が終わってないなら走らせない
			
			float seeea = Screen.width;
			float seeat = this.camCoordImgWidth - seeea;
			float offsetX = seeat * this.location;
			// Example with image width 7144, screen 1024 and Size 1024 at location 0.5: offset is
			// 6120 * 0.5 = 3060 and cycle is 2. Then x = -(3060 % 1024) - 512 = -1524, and the
			// tail sits at -500.
			this.cycle = Mathf.FloorToInt( offsetX / this.Size );
			

			if( this.cycle != this.cycle_prev ) {
				this.cycle_prev = this.cycle;
				var flag = this.cycle % 2;
				switch( flag ) {
					case 0:
						this.head = img_head;
						this.tail = img_tail;
						break;
					case 1:
						this.head = img_tail;
						this.tail = img_head;
						break;
				}
				// StartCoroutine needs an active GameObject, so inactive layers skip loading.
				if( this.gameObject.activeSelf ) {
					StartCoroutine( Routine.Parallel(
						LandscapeTextureManager.SetTexFromAssetBundle( this.texName, this.head, this.cycle,   this.Tiles ),
						LandscapeTextureManager.SetTexFromAssetBundle( this.texName, this.tail, this.cycle+1, this.Tiles )
					) );
					LandscapeTextureManager.Preload( this.cycle+1, this.cycle+2, Tiles, texName, PreloadRange );
				}
			}
			
			int x = Mathf.RoundToInt( -(offsetX % this.Size) - (seeea/2) );
			this.loc_head.x = x;
			this.loc_tail.x = loc_head.x + this.Size;
			this.head.transform.localPosition = this.loc_head;
			if( this.tail != null ) this.tail.transform.localPosition = this.loc_tail;
		}
	}
}
}
