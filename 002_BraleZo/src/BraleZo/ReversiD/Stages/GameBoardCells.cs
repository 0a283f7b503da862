/*
 * Builds and scrolls a grid of block objects around a game board. BuildAreaCubes must run first:
 * it sets the container and board material that the other methods use, fills a 32 by 40 grid with
 * randomly chosen, randomly sunk block clones, and puts meshes and material on the board's cells.
 * StartScroll then tweens a position from 0 to 40 rows, and each update slides the container and
 * the two boards diagonally while the rows the scroll has passed are moved to the far end of the
 * grid. When the tween completes, the container and every block go back to their starting layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Utils;
using SimpleJSON;
using UnityEngine;
using BraleZo.ReversiD.Battles;

namespace BraleZo.ReversiD.Stages
{
	public class GameBoardCells
	{
		/// <summary>
		/// Edge length of one grid cube in world units; half of it, 1.58, is the offset that
		/// centres each block within its cell.
		/// </summary>
		private readonly float cubeDepth = 3.16f;

		/// <summary>
		/// Side of the square game board region in cells; SetBlocks uses it to bound both X and Y
		/// of the raised area.
		/// </summary>
		private readonly int gameCellXNum = 6;
		private readonly int areaBlockXNum = 32;
		private readonly int areaBlockYNum = 40;
		/// <summary>
		/// Rows kept past the board region; together with the grid height it fixes where the board
		/// region and the z origin sit.
		/// </summary>
		private readonly int bottomYCnt = 15;

		/// <summary>
		/// One block instance per grid cell, indexed [x, y]; scrolling moves these same objects
		/// rather than creating new ones.
		/// </summary>
		private readonly GameObject[,] areaBlocks;

		private readonly float MARGIN;

		private GameObject _areaCubeContainer;

		private int gameCellStartX;
		private int gameCellStartY;

		private Material cubeMat_board;

		/// <summary>
		/// Whole rows scrolled so far in the running tween; UpdateScroll compares against it so
		/// each row is moved only once.
		/// </summary>
		private int currentScrollPosition;

		private GameBoardView board_Prev;
		private GameBoardView board_Current;

		public GameBoardCells()
		{
			this.areaBlocks = new GameObject[ this.areaBlockXNum, this.areaBlockYNum ];
			// Centres the board horizontally: (32 - 6) / 2 = 13, so board columns are 13 to 18.
			this.gameCellStartX = ( this.areaBlockXNum - this.gameCellXNum ) / 2;
			// 40 - 15 - 6 = 19, so board rows are 19 to 24, with 15 rows after them.
			this.gameCellStartY = this.areaBlockYNum - this.bottomYCnt - 6;
		}

		public void BuildAreaCubes( Texture2D cubeTex, string stageName, JSONNode stageDataJson, GameObject areaCubeContainer )
		{
			// The blocks share this material, while the board cells get a separate clone of it.
			var fallbackMat = this.BuildCubeMaterial( cubeTex, stageName );
			this.cubeMat_board = GameObject.Instantiate( fallbackMat );
			this._areaCubeContainer = areaCubeContainer;

			// The container must be set before SetBlocks parents clones to it, and cubeMat_board
			// before SetCellTexture assigns it.
			this.SetBlocks( stageDataJson, fallbackMat );
			this.SetCellTexture( GameBoardView.Instance.AllCells.ToList() );
		}

		/// <summary>
		/// Loads the combined material and puts the cube texture on it; a missing material stops
		/// the build, while a missing texture is only logged.
		/// </summary>
		private Material BuildCubeMaterial( Texture cubeTex, string stageName )
		{
			var material = BattleEmbededResourceLoader.Load<Material>( BattleEmbededResource.combined );
			if( material == null )
			{
				throw new Exception( "fall back material's not found <<combined>>" );
			}
			if( cubeTex == null )
			{
		        Debug.LogError( stageName + "'s texture' not found" );
			}
			material.SetTexture( "_MainTex", cubeTex );
			return material;
		}

		private void SetCellTexture( IEnumerable< GameBoardCellView > cells )
		{
			// One mesh of each kind is made per call and shared by all cells; corner cells get the
			// corner mesh, all others the base mesh.
			var mesh_base = BattleEmbededResourceLoader.Instantiate<Mesh>( BattleEmbededResource.block_base_mesh );
			var mesh_corner = BattleEmbededResourceLoader.Instantiate<Mesh>( BattleEmbededResource.block_corner_mesh );
			
			cells.Where( cell => (cell != null) ).ToList().ForEach( cell => {
				var mf = cell.GetComponent<MeshFilter>();
				mf.sharedMesh = !cell.IsCorner ? mesh_base : mesh_corner;
				cell.GetComponent<Renderer>().sharedMaterial = this.cubeMat_board;	
			} );
		}

		/// <summary>
		/// Removes every block left from a previous build; Unity carries out Destroy at frame end,
		/// and SetBlocks overwrites each array slot afterwards.
		/// </summary>
		private void destroyBlocks()
		{
			for( var ix = 0 ; ix < this.areaBlockXNum ; ix ++ )
			{
				for( var iy = 0 ; iy < this.areaBlockYNum ; iy ++ )
				{
					if( this.areaBlocks[ ix, iy ] != null )
					{
						GameObject.Destroy( this.areaBlocks[ ix, iy ] );
					}
				}
			}
		}

		private void SetBlocks( JSONNode stageDataJson, Material combinedMaterial )
		{
			var blockHeight = stageDataJson[ "blockHeight" ].AsFloat;
			var blocks = stageDataJson[ "blocks" ];
		    
		    var blockNames     = blocks.Childs.Select( node => node[ "name" ].Value 	).ToArray();
		    var blockWeights   = blocks.Childs.Select( node => node[ "weight" ].AsFloat 	).ToArray();
		    // A missing or zero lockedHeight yields 0, which lockedFlags treats as not locked, so
		    // a block type cannot be locked at height 0.
		    var blockLockedH   = blocks.Childs.Select( node => { 
		    		return 	node[ "lockedHeight" ] != null ? 
							node[ "lockedHeight" ].AsFloat : 0;
		    } ).ToArray();
		    var lockedFlags    = blockLockedH.Select( h => ( h != 0 ) ? 1f : 0f ).ToArray();
		    var blockMinH      = blocks.Childs.Select( node => node[ "minHeight" ].AsFloat 	).ToArray();
		    // A maxHeight of 0 falls back to the stage-wide blockHeight.
		    var blockMaxH      = blocks.Childs.Select( node => node[ "maxHeight" ].AsFloat 	)
		    						.Select( v => v != 0 ? v : blockHeight ).ToArray();

			this.destroyBlocks();
		       
		    var blockPrefabs = new GameObject [ blockNames.Length ];
			for( var i = 0 ; i < blockNames.Length ; i ++ ){
	        	// Block prefab resources are numbered from 1, so JSON entry i uses block i + 1;
	        	// these instances serve only as templates for the clones below.
	        	var prefabResource = BattleEmbededResourceLoader.GetAreaBlock( i + 1 );
		    	var blockPrefab = BattleEmbededResourceLoader.Instantiate<GameObject>( prefabResource );
	        	blockPrefab.GetComponent<Renderer>().sharedMaterial = combinedMaterial;
		        blockPrefabs[ i ] = blockPrefab;
		    }

			// Total weight, the range the random pick below is scaled to.
			var sum = 0f;
		    for( var i = 0 ; i < blockWeights.Length ; i ++ )
		    {
		    	sum += blockWeights[ i ];
		    }

		    /// Setup blocks' height & position
			for( var ix = 0 ; ix < 32 ; ix ++ )
			{
				for( var iy = 0 ; iy < 40 ; iy ++ )
				{
					// Weighted pick: with weights [1, 3], sum 4 and rv 0.5 give c = 2, which
					// passes s = 1 and stops at s = 4, choosing type 1. If no running sum reaches
					// c, type 0 is kept.
					var rv = UnityEngine.Random.value;
					var c = rv * sum;
					var s = 0f;
					var blockPrefab = blockPrefabs[ 0 ];
					var p = 0f;

					for( int i = 0 ; i < blockWeights.Length ; i ++ )
					{
						s += blockWeights[ i ];
						if( c <= s )
						{
							blockPrefab = blockPrefabs[ i ];
							p = i;
							break;
						}
					}

					var localY = 0f;
					// Cells under the game board sit at a fixed height of 3.2 whatever their type.
					if( this.gameCellStartX <= ix && ix < this.gameCellStartX + this.gameCellXNum 
						&& this.gameCellStartY <= iy && iy < this.gameCellStartY + this.gameCellXNum )
		    		{
		    			localY = 3.2f;
		    		}
		    		else
		    		{
				    	if( lockedFlags[ (int)p ] == 1f )
				    	{
				    		// Locked types sit at one depth: lockedHeight 2 gives localY 1.
				    		localY = - blockLockedH[ (int)p ] + 3f;
				    	}
				    	else
				    	{
				    		// Other types sink by a random amount between minHeight and maxHeight:
				    		// with 1 and 3, localY falls between 0 and 2.
				    		localY = - blockMinH[ (int)p ] - UnityEngine.Random.value * ( blockMaxH[ (int)p ] - blockMinH[ (int)p ] ) + 3f;
				    	}
			    	} 

					var block = GameObject.Instantiate( blockPrefab ) as GameObject;
					block.transform.parent = this._areaCubeContainer.transform;
					// x = (ix - 16) * 3.16 + 1.58, so ix 0 lands at -48.98; z is measured from row
					// 22, so iy 22 lands at 1.58. completeScroll uses the same formula to restore
					// the grid.
					block.transform.localPosition = new Vector3( ( ix - this.areaBlockXNum / 2 ) * this.cubeDepth + 1.58f + MARGIN * ix
																,localY
																, ( iy - ( this.areaBlockYNum - this.bottomYCnt - 3 ) ) * this.cubeDepth + 1.58f + MARGIN * iy );
					block.transform.Rotate( Vector3.up * ( -135 ) );

					this.areaBlocks[ ix, iy ] = block;
				}
			}

			// The templates are no longer needed once every cell holds its own clone.
			for ( int i = 0 ; i < blockPrefabs.Length ; i ++ )
			{
				GameObject.Destroy( blockPrefabs[ i ] );
			}
		}

		/// <summary>
		/// Runs the scroll as a coroutine: a tween takes the position from 0 to 40 rows over time
		/// seconds with ease-in-out. Below row 20 scrollOnUpdate fires on every update; from row 20
		/// on it stops, and reachedHalf fires once because the captured variable is cleared after
		/// the call.
		/// </summary>
		public IEnumerator StartScroll( GameBoardView board_prev, GameBoardView board_curr, float time = 2, Action scrollOnUpdate = null, Action reachedHalf = null )
		{
			this.board_Prev    = board_prev;
			this.board_Current = board_curr;
			this.SetCellTexture( board_curr.AllCells.ToList() );

			var half = this.areaBlockYNum / 2;
			return Routine.Tween( Tween.Create( 0f, areaBlockYNum, time, 0f, Easing.easeInOutQuad )
									.OnStart( () => { this.currentScrollPosition = 0; } )
									.OnUpdate( v => { 
										this.UpdateScroll( v );
										if( v < half ){
											if( scrollOnUpdate != null ) scrollOnUpdate();
										}
										else {
											if( reachedHalf != null )	reachedHalf();
											reachedHalf = null;
										}
										 } )
									.OnComplete( this.completeScroll ) );
		}

		private void UpdateScroll( float newValue )
		{
			var newPosition = this._areaCubeContainer.transform.localPosition;
			// One row of travel along the container's diagonal, about 2.234 on each of x and z.
			var moveValue = this.cubeDepth / 1.4142135f;

			var v = newValue * moveValue; // calc scrolling position by square root 2 ( = 1.4142135 )
			newPosition.x = -v;
			newPosition.z = v;
			this.board_Prev.transform.position = newPosition;

			// The new board trails 40 rows behind, about 89.4 units in +x and -z, so it arrives
			// where the container started as the tween reaches 40.
			var d = this.areaBlockYNum * moveValue;
			this.board_Current.transform.position = newPosition + new Vector3( d, 0, -d );

			this._areaCubeContainer.transform.localPosition = newPosition;

			// Changing blocks' position
			var newPositionInt = Mathf.FloorToInt( newValue );

			// Each time a whole row is crossed, rows 40 - new to 40 - old - 1 are pushed back by
			// the full grid depth, 40 * 3.16 = 126.4; going from 0 to 2 moves rows 38 and 39, so a
			// jump of several rows in one update still moves each of them.
			if( newPositionInt != this.currentScrollPosition )
			{
				var start = this.areaBlockYNum - ( newPositionInt );
				var end = this.areaBlockYNum - ( this.currentScrollPosition );

				for( var b_x = 0 ; b_x < this.areaBlockXNum ; b_x ++ )
				{
					for( var b_y = start ; b_y < end ; b_y ++ )
					{
						var cur = this.areaBlocks[ b_x, b_y ];
						if( cur == null ) continue;

						var pos = cur.transform.localPosition;
						pos.z = pos.z - this.areaBlockYNum * this.cubeDepth;
						cur.transform.localPosition = pos;
					}
				}
				this.currentScrollPosition = newPositionInt;
			}
		}

		/// <summary>
		/// Snaps the container back to x = z = 0 with the new board on it and recomputes every
		/// block's x and z from its grid index, keeping each block's height, so the next scroll
		/// starts from the original layout.
		/// </summary>
		private void completeScroll()
		{
			var newPosition = this._areaCubeContainer.transform.localPosition;

			newPosition.x = newPosition.z = 0;
			this.board_Current.transform.position = newPosition;
			this._areaCubeContainer.transform.localPosition = newPosition;

			for( var b_x = 0 ; b_x < this.areaBlockXNum ; b_x ++ )
			{
				for( var b_y = 0 ; b_y < this.areaBlockYNum ; b_y ++ )
				{
					var cur = this.areaBlocks[ b_x, b_y ];
					if( cur == null ) continue;

					cur.transform.localPosition = new Vector3( ( b_x - this.areaBlockXNum / 2 ) * cubeDepth + 1.58f + MARGIN * b_x
																,cur.transform.localPosition.y
																, ( b_y - ( this.areaBlockYNum - this.bottomYCnt - 3 ) ) * cubeDepth + 1.58f + MARGIN * b_y );
				}
			}
		}
	}
}
