/*
 * Animates a highlight frame around a mission reward cell, using top and bottom clips passed in by
 * the caller. Each clip has a left and a right piece. FocusIn slides the left pieces in from the
 * left and the right pieces from the right, then bounces them, and each bottom piece copies its
 * top piece's x on every tween step. Text fields on the top pieces show total and remaining wins.
 * When everything is completed, the bottom is hidden, the top is moved and brought to the front,
 * and the right label switches to frame 2. FocusOut only hides both clips.
 */
using pumpkin.display;
using pumpkin.geom;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.tweener;
using UnityEngine;
using BraleZo.ReversiD.Common;
using pumpkin.text;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views {
		public class MissionRewardCellFocusFrame :AbstractCell {
				//assets
				private MovieClip mTop_mc;
				private MovieClip mBottom_mc;

				// properties
				float	mLeftFocusX;
				float	mRightFocusX;

				//children
				private MovieClip	mTopLeft_mc;
				private MovieClip	mBottomLeft_mc;
				private MovieClip	mTopRight_mc;
				private MovieClip	mBottomRight_mc;
				private MovieClip	mTopRightLabels_mc;
				private UnityTTFBitmapTextField mTotalWon_txt;
				private UnityTTFBitmapTextField mRestWon_txt;

				public MissionRewardCellFocusFrame( MovieClip top, MovieClip bottom ) {
						mTop_mc = top;
						mBottom_mc = bottom;
						// The bottom clip does not take mouse input.
						mBottom_mc.mouseEnabled = false;
						this.AddChildren();
				}

				public override void Destroy () {
						base.Destroy ();
				}

				public void FocusIn( float time, int totalWon, int restWon, bool allCompleted ) {
						UpdateWon(totalWon, restWon);

						// Both sides start 614.4 units outside the resting x recorded in
						// AddChildren. Each bounce starts only once its own slide has finished.
						FrameIn( mTopLeft_mc, mBottomLeft_mc, mLeftFocusX - 614.4f, mLeftFocusX, time ).OnComplete( () => {
								Bounce( mTopLeft_mc, mBottomLeft_mc, -10f );
						});
						FrameIn( mTopRight_mc, mBottomRight_mc, mRightFocusX + 614.4f, mRightFocusX, time ).OnComplete( () => {
								Bounce( mTopRight_mc, mBottomRight_mc, 10f );
						});

						mTop_mc.visible = true;
						mBottom_mc.visible = !allCompleted;

						if( allCompleted ) {
								// Moves the top 100 units below its TopHeight.
								mTop_mc.y = 110 + 100;
								var parent = mTop_mc.parent;
								// Removing the top clip and adding it again puts it last among its
								// parent's children, so it draws above its siblings.
								parent.removeChild(mTop_mc);
								parent.addChild(mTop_mc);
								mTopRightLabels_mc.gotoAndStop(2);
								// Frame 2 of the label clip is shown and the remaining-wins text
								// is cleared.
								mRestWon_txt.text = string.Empty;
						}
				}

				public void FocusOut( float time ) {
						mTop_mc.visible = false;
						mBottom_mc.visible = false;
				}

				public float TopHeight { get { return 110; } }

				public float BottomHeight { get { return 30; } }

				private void AddChildren() {
						mTopLeft_mc = AppDisplayObjectContainer.AsMovieClip( mTop_mc, "left_mc" );
						mBottomLeft_mc = AppDisplayObjectContainer.AsMovieClip( mBottom_mc, "left_mc" );
						mTopRight_mc = AppDisplayObjectContainer.AsMovieClip( mTop_mc, "right_mc" );
						mTopRightLabels_mc = AppDisplayObjectContainer.AsMovieClip( mTopRight_mc, "labels_mc" );
						mTopRightLabels_mc.gotoAndStop( 1 );
						mBottomRight_mc = AppDisplayObjectContainer.AsMovieClip( mBottom_mc, "right_mc" );

						// The resting positions are captured before any tween moves the pieces.
						// FocusIn slides back to these values.
						mLeftFocusX = mTopLeft_mc.x;
						mRightFocusX = mTopRight_mc.x;

						this.AddTotalWon();
						this.AddRestWon();

						// The frame starts hidden until FocusIn.
						FocusOut( 0 );
				}

				private void AddTotalWon() {
						TextFormat format = ReversidText.CreateFormat( ReversidText.FONT_GOTHIC, ReversidText.COLOR_YELLOW_LIGHT, 40, TextFieldAlign.RIGHT );
						format.italic = true;
						mTotalWon_txt = ReversidText.CreateField( format );
						mTopLeft_mc.addChild( mTotalWon_txt );
						mTotalWon_txt.width = 200f;
						// The field is right-aligned and 200 wide, so its right edge ends at -248
						// relative to the left piece.
						mTotalWon_txt.x = -200f - 248f;
						mTotalWon_txt.y = 36f;
				}

				private void AddRestWon() {
						TextFormat format = ReversidText.CreateFormat( ReversidText.FONT_GOTHIC, ReversidText.COLOR_YELLOW_LIGHT, 40, TextFieldAlign.RIGHT );
						format.italic = true;
						mRestWon_txt = ReversidText.CreateField( format );
						mTopRight_mc.addChild( mRestWon_txt );
						mRestWon_txt.width = 200f;
						mRestWon_txt.x = 375f;
						mRestWon_txt.y = 36f;
				}

				private void UpdateWon( int totalWon, int restWon ) {
						// Each count is followed by the 勝 suffix.
						mTotalWon_txt.text = totalWon + "勝";
						mRestWon_txt.text = restWon + "勝";
				}

				private TweenerObj FrameIn( MovieClip top_mc, MovieClip bottom_mc, float from, float to, float time ) {
						// Both pieces jump to the start position before the tween runs.
						bottom_mc.x = top_mc.x = from;
						// Only the top piece is tweened; the update and completion handlers keep
						// the bottom piece aligned with it.
						return this.MoveTo( top_mc, to, top_mc.y, time, 0f, true, "easeInExpo" ).OnComplete( () => {
								bottom_mc.x = top_mc.x;
						}).OnUpdate( () => {
								bottom_mc.x = top_mc.x;
						});
				}

				private TweenerObj Bounce( MovieClip top_mc, MovieClip bottom_mc, float distance ) {
						float x = top_mc.x;
						// Pushes both pieces by distance, then eases the top piece back. For
						// example, a left side resting at 500 with distance -10 jumps to 490 and
						// bounces back to 500 over 0.2 s.
						top_mc.x = bottom_mc.x += distance;
						return this.MoveTo( top_mc, x, top_mc.y, 0.2f, 0f, false, "easeOutBounce" ).OnComplete( () => {
								bottom_mc.x = top_mc.x;
						}).OnUpdate( () => {
								bottom_mc.x = top_mc.x;
						});
				}
		}
}
