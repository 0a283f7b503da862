/*
 * Builds a masked, vertically scrolling table. Its background is a header, a footer and enough
 * repeated "TreeBoardRepeatView" strips to cover a content item, which is laid on top. The table
 * view gets its cells from three delegates: cell count, cell rect and cell creation. The cell
 * count is fixed once in AddTableView from the content height, so the delegates only supply
 * positions and new or reused strips. One constructor derives clip size and scale from the screen
 * content area and a 1024-wide design; the other takes sizes and padding directly.
 */
using System;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.events;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
		public class TreeBoardScrollView :AppDisplayObjectContainer
		{
				public const float PSD_TABLE_WIDTH = 1091f;
				public const float PSD_TABLE_INNER_WIDTH = 754f;
				public const float PSD_TREE_BOARD_HEIGHT = 305f;
				public const float PSD_CONTENT_Y = 160f;

				private int mNumOfTreeBoards;

				private MovieClip mHeader_mc;
				private MovieClip mFooter_mc;
				private TableView mTableView_mc;

				//working valiables
				private Rect mRectPerTreeBoard = new Rect();

				public TreeBoardScrollView( DisplayObjectContainer item_mc )
				{
					var rect = LayoutUtils.CalculateContentRect( LayoutUtils.NAV_BAR_H, LayoutUtils.TAB_BAR_H );
					// For example, a content width of 768 gives a scale of 0.75 and a clip width
					// of 1091 × 0.75 = 818.25.
					float ResizedScale = (float)rect.width / 1024;
					this.ClipWidth = PSD_TABLE_WIDTH * ResizedScale;
					this.ClipHeight = rect.height;

					// The content height is passed as the item's height times the scale, and the
					// item itself is scaled only after the table is built.
					AddChildren( item_mc, PSD_TABLE_INNER_WIDTH * ResizedScale, item_mc.height * ResizedScale );
					Scale(item_mc, ResizedScale);
					Layout();
				}

				public TreeBoardScrollView( float clipWidth, float clipHeight, float paddingTop, float paddingBottom, DisplayObjectContainer item_mc, float contentWidth, float contentHeight )
				{
						this.ClipWidth = clipWidth;
						this.ClipHeight = clipHeight;
						this.PaddingTop = paddingTop;
						this.PaddingBottom = paddingBottom;
						AddChildren( item_mc, contentWidth, contentHeight );
						Layout();
				}

				public override void Destroy()
				{
						RemoveTableView();

						base.Destroy();
				}

				public Vector2 ContentSize { get; private set; }
				public float ClipWidth { get; private set; }
				public float ClipHeight { get; private set; }
				public float PaddingTop { get; private set; }
				public float PaddingBottom { get; private set; }
				public float ScalePerPaper { get; set; }

				public int DelegateNumOfCells()
				{
						return mNumOfTreeBoards;
				}

				/// <summary>
				/// Reuses one working Rect whose size was set in AddTableView. Only the position
				/// changes per index.
				/// </summary>
				public Rect DelegateCellRect( int index)
				{
						Vector2 position = CalculateCellPosition( index );
						mRectPerTreeBoard.x = position.x;
						mRectPerTreeBoard.y = position.y;
						return mRectPerTreeBoard;
				}

				public DisplayObject DelegateCreateCell( int index, object reuseCell )
				{
						DisplayObject mc = null;
						// A cell handed back by the table is reused as-is. Otherwise a new scaled
						// strip is created.
						if( reuseCell == null )
						{
								mc = this.CreateTreePaper( index );
						}
						else
						{
								mc = reuseCell as DisplayObject;
						}
						return mc;
				}

				protected override void Layout()
				{
					// Centres the clip horizontally on the stage.
					x = (LayoutUtils.STAGE_W - ClipWidth) * 0.5f;
					base.Layout();
				}

				private void AddChildren( DisplayObjectContainer item_mc, float contentWidth, float contentHeight )
				{
						AddAsset( LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "TreeBoardScrollView" ) );
						mHeader_mc = AsMovieClip( mAsset_mc, "header_mc" );
						mFooter_mc = AsMovieClip( mAsset_mc, "footer_mc" );
						AddTableView( item_mc, contentWidth, contentHeight );
				}

				private void AddTableView( DisplayObjectContainer item_mc, float contentWidth, float contentHeight )
				{
						// For example, a clip width of 818.25 gives a scale of 0.75 and a strip
						// height of 305 × 0.75 - 2 = 226.75.
						ScalePerPaper = ClipWidth / PSD_TABLE_WIDTH;
						mRectPerTreeBoard.width = ClipWidth;
						mRectPerTreeBoard.height = PSD_TREE_BOARD_HEIGHT * ScalePerPaper - 2;

						Scale( mHeader_mc, ScalePerPaper );
						Scale( mFooter_mc, ScalePerPaper );

						mTableView_mc = new TableView( ClipWidth, ClipHeight, PaddingTop, PaddingBottom );
						mTableView_mc.MaskEnabled = true;
						mTableView_mc.AddItem( mHeader_mc );
						mTableView_mc.AddItem( mFooter_mc );
						// Index 0 puts the table behind the asset's other children.
						addChildAt( mTableView_mc, 0 );
						mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
						mTableView_mc.DelegateCellRect = DelegateCellRect;
						mTableView_mc.DelegateCreateCell = DelegateCreateCell;
						this.mNumOfTreeBoards = 0;
						// Half of the header plus footer height is subtracted, and the strip count
						// is rounded up. For example, a content height of 1000 with header plus
						// footer of 100 gives 950 / 226.75 ≈ 4.19, so 5 strips.
						contentHeight -= (mHeader_mc.height + mFooter_mc.height) * 0.5f;
						this.mNumOfTreeBoards = Mathf.CeilToInt( contentHeight / this.mRectPerTreeBoard.height );
						this.mNumOfTreeBoards = Mathf.Max( 0, this.mNumOfTreeBoards );
						// The content height is recomputed from whole strips plus the full header
						// and footer: 5 × 226.75 + 100 = 1233.75.
						contentHeight = this.mNumOfTreeBoards * this.mRectPerTreeBoard.height + mHeader_mc.height + mFooter_mc.height;
						this.ContentSize = new Vector2( ClipWidth, contentHeight );
						mTableView_mc.ContentSize = this.ContentSize;
						// Pins the footer to the bottom of the content.
						mFooter_mc.y = ContentSize.y - mFooter_mc.height;
						mTableView_mc.ReloadVisibleCells();
						mTableView_mc.ScrollBarHidden = true;

						mTableView_mc.AddItem( item_mc );
						// Centres the item using its width times ScalePerPaper, and places it at
						// the design y scaled the same way.
						item_mc.x = (ClipWidth - item_mc.width * ScalePerPaper) * 0.5f;
						item_mc.y = PSD_CONTENT_Y * ScalePerPaper;
				}

				private void RemoveTableView()
				{
						if (this.mTableView_mc != null)
						{
								mTableView_mc.Destroy();
								removeChild(mTableView_mc);
								mTableView_mc = null;
						}
				}

				private MovieClip CreateTreePaper( int index )
				{
						MovieClip mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "TreeBoardRepeatView" );
						Scale( mc, ScalePerPaper );
						return mc;
				}

				/// <summary>
				/// Strips start below the header. For example, index 2 with a header of 50 and a
				/// strip height of 226.75 gives y = 453.5 + 50 - 2 = 501.5. A negative index maps
				/// to the origin.
				/// </summary>
				private Vector2 CalculateCellPosition( int index )
				{
						if (index < 0)
						{
								return new Vector2(0, 0);
						}

						// -2 for line
						float y = index * this.mRectPerTreeBoard.height + mHeader_mc.height - 2;
						return new Vector2( 0, y );
				}
		}
}
