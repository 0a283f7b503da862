/*
 * Shows a positive whole number as "+N" bitmap text whose opacity keeps pulsing between fully
 * shown and hidden. For a value of zero or less the constructor returns before any asset or text
 * is added, so the view stays empty. For a positive value, AddChildren builds the text and
 * registers a per-frame handler that drives the pulse.
 */
using UnityEngine;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// "+9"などの、[+]付き数値表示ビュー。
	/// 数値が 0以下の場合には表示されない。
	/// </summary>
	public class PlusNumberView : AppDisplayObjectContainer
	{
		private BitmapText mNum_mc;
		private int mNum;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name='num'>
		/// 表示数値
		/// </param>
		public PlusNumberView(int num)
		{
			mNum = num;
			// Returning here skips AddChildren, so mNum_mc stays null for values of 0 or below.
			if(mNum <= 0){
				return;
			}
			AddChildren();
		}
		
		// ------------------------------------------------------------//
		// PRIVATE METHODS
		// ------------------------------------------------------------//
		
		/// <summary>
		/// アセットに表示物を追加する
		/// </summary>
		private void AddChildren()
		{
			AddAsset(null);
			(mAsset_mc as MovieClip).mouseEnabled = false;
			
			mNum_mc = new BitmapText(BitmapTextType.POWER_UP, TextAlignment.Right, TextBaseline.MIDDLE);
			mAsset_mc.addChild(mNum_mc);
			mNum_mc.Text = "+" + mNum;
			
			// 点滅
			float value = 0;
			float loop = 0;
			addEventListener( CEvent.ENTER_FRAME, ( CEvent e )=>{
				// Alpha is |sin(loop)|, so it falls back to 0 every π / 0.09 ≈ 35 frames.
				loop += 0.09f;
				value =  Mathf.Sin( loop );
				mNum_mc.alpha = Mathf.Abs( value );
			} );
		}
	}
}
