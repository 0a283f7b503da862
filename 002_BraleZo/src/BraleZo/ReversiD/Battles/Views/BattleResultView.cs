/*
 * Plays the end-of-battle presentation: a dark strip behind the board, a particle burst, piece and
 * UI win and lose effects, and the result text, after which the strip is removed. The constructor
 * creates the strip and combines all parts into one parallel routine exposed as Show. Nothing
 * plays until the caller iterates that routine. Destroy runs at the end of the routine to remove
 * the strip.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Views
{
	public class BattleResultView
	{
		private MovieClip dark;

		public BattleResultView( BattleResult result, Region winRegion, IBattleUI winUI, IBattleUI loseUI )
		{
			bool isWin = (result == BattleResult.WIN || result == BattleResult.CLEAR);
			this.dark = LinkageSWF.CreateMovieClip( LinkageSWF.BATTLE_UI, "dark" );
			// Stretches the 1024-unit-wide asset to the screen width, then sizes it to leave 191
			// scaled units above it and 355 below. On a 2048x1536 screen the scale is 2, y is 382
			// and the height is (768 - 546) * 2 = 444.
			this.dark.scaleX = Screen.width / 1024f;
			this.dark.y = 191 * this.dark.scaleX;
			var s = 1f / this.dark.scaleX * Screen.height;
			this.dark.height = ( s - 546) * this.dark.scaleX;
			this.dark.alpha = 0f;
			UniSWFUtils.AddToDisplayList( this.dark, false, Layer.BACKGROUND );
			// The result text starts after a 0.5 delay. Once it ends, wins hold for a further 2
			// seconds and losses not at all, and then the strip is removed.
			this.Show = Routine2.Parallel(
				this.ShowDark( this.dark, isWin ),
				this.ShowParticle( result ),
				this.PieceEffects( winRegion, winUI, loseUI, isWin ),
				Routine2.Func( AbstractClockView.HideAll ),
				Routine2.Then( 0.5f,
					this.ShowTypo( result ),
					Routine2.Wait( ( !isWin ) ? 0 : 2.0f ),
					Routine2.Func( this.Destroy )
				)
			);
		}

		public static BattleResultView Create( BattleResult result, Region winRegion, IBattleUI winUI, IBattleUI loseUI )
		{
			return new BattleResultView( result, winRegion, winUI, loseUI );
		}

		public IEnumerator Show
		{
			get; private set;
		}

		private IEnumerator ShowParticle( BattleResult result )
		{
			// Only wins and clears get particles.
			if ( result != BattleResult.WIN && result != BattleResult.CLEAR )
			{
				yield break;
			}

			GameObject go = null;
			// First play and PvP use the win particle even for a clear result.
			if ( result == BattleResult.WIN || ApplicationSettings.IsGameModeFirstPlay || ApplicationSettings.IsGameModePvP )
			{
				GameObject winPrefab = BattleEmbededResourceLoader.Load<GameObject>( BattleEmbededResource.Win );
				go = UnityUtils.CreateParticle( winPrefab, 16, 3f );
			}
			else if ( result == BattleResult.CLEAR )
			{
				GameObject clearPrefab = BattleEmbededResourceLoader.Load<GameObject>( BattleEmbededResource.Clear );
				go = UnityUtils.CreateParticle( clearPrefab, 16, 4f );
			}

			if ( go != null )
			{
				OverlayParticlesCamera.AddGameObject( go, UnityUtils.WorldToScreen( new Vector3( 0f, 1.1f, 0f ) ) );
				var temp = go.transform.position;
				temp.z = 50f;//前腕が黒い板ポリに貫かれないように
				go.transform.position = temp;
			}
		}

		private IEnumerator PieceEffects( Region winRegion, IBattleUI winUI, IBattleUI loseUI, bool isWin )
		{
			// Without both UIs, no piece or UI effects run.
			if ( winUI == null || loseUI == null )
			{
				return Routine2.Empty();
			}

			// Groups the board's pieces by region so the winning and losing sets can be picked
			// out. A region with no pieces gives an empty group.
			var pieces = GameBoardView.Instance.AllCells
									 .Where( cell => cell.HasPiece )
									 .Select( cell => cell.Piece)
									 .ToLookup( piece => piece.Region );

			// winUI.Win starts after 0.5 while loseUI.Lose starts at once, and each losing piece
			// runs Lose after its own random delay below 0.3.
			return Routine2.Parallel(
				Routine2.Then( 0.5f, winUI.Win() ),
				loseUI.Lose(),
				Routine2.Func( () => 
				{
					pieces[ winRegion ]
						.ToList()
						.ForEach( piece =>
						{
							// Winning pieces animate only for a win or clear result.
							if ( isWin )
							{
								piece.Win();
							}
						} );
				} ),
				Routine2.Parallel(
					pieces[ BattleUtils.InvertRegion( winRegion ) ]
						.Select( piece => Routine2.Then( UnityEngine.Random.value * 0.3f, Routine2.Func( piece.Lose ) ) ).Cast<IEnumerator>()
				),
				Routine2.Func( () => 
				{
					// エフェクト
					AudioManager.PlayAudioEvent( "sfx_btl035" );
				} )
			);
		}

		private IEnumerator ShowTypo( BattleResult result )
		{
			// A PvP loss uses its own display type, and any result other than WIN, LOSE or CLEAR
			// shows no text.
			WaveDisplayType waveDisplayType = ( result == BattleResult.WIN ) ? WaveDisplayType.WIN :
										( result == BattleResult.LOSE ) ? ApplicationSettings.IsGameModePvP ? WaveDisplayType.LOSEPVP : WaveDisplayType.LOSE :
										( result == BattleResult.CLEAR ) ? WaveDisplayType.CLEAR : WaveDisplayType.NONE;
			if ( waveDisplayType == WaveDisplayType.NONE )
			{
				return Routine2.Empty();
			}

			var waveDisplay = new WaveDisplay( waveDisplayType );
			return waveDisplay.PlayAndRemove();
		}
	
		public void Destroy()
		{
			UniSWFUtils.RemoveFromDisplayList( this.dark );
		}

		private IEnumerator ShowDark( DisplayObject mc, bool isWin )
		{
			// Acts only when the lights manager is initialised. A win fades the strip's alpha from
			// 0 to 1, while a loss reverts the lights and leaves the strip transparent.
			return ( LightsManager.IsInitialize ) ?
					isWin ?
						Tween.Create( 0, 1, 0.4f, 0f, Easing.easeInOutExpo ).OnUpdate( v => { mc.alpha = v; } ).ToRoutine() :
						LightsManager.Revert()
				 : Routine2.Empty();
		}
	}
}
