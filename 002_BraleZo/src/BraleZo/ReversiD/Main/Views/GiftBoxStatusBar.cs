/*
 * Shows a status bar for the gift box with a title label, a bitmap-font count and a receive-all
 * button. The constructor adds the labels and then wires the button found in the asset to the
 * caller's callback. SetNumber updates the count, and Destroy releases the labels and the button
 * before the base class.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.text;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// ギフトボックスを開いた際に、上部に表示されるこの画面常設のステータスバーです。
	/// </summary>
	public class GiftBoxStatusBar : AppDisplayObjectContainer
	{
		/// <summary>
		/// バーが上部に喰い込む距離です。
		/// PSD上での座標に、画面外だった分の座標を足したものです。
		/// </summary>
		public static readonly float PSD_NEGATIVE_MARGIN_TOP = 18;

		/// <summary>
		/// ギフトのステータスバーの高さです。
		/// </summary>
		public static readonly float PSD_BAR_HEIGHT = 62 + PSD_NEGATIVE_MARGIN_TOP;

		private static readonly string NUMBER_TITLE = "未受取ギフト数:";

		/// <summary>
		/// ギフトの上限数です。
		/// </summary>
		private static readonly int MAX_NUMBER = 500;

		/// <summary>
		/// 未受取ギフト数のラベルです。
		/// </summary>
		private DropshadowTextView mNumberTitleText;

		/// <summary>
		/// 未受取ギフト数の数値です。
		/// </summary>
		private BitmapFontDisplay mNumberText;

		/// <summary>
		/// 『すべて受取』のボタンです。
		/// </summary>
		private UIControls.UIShiftDownButton mReceiveAllButton;

		public GiftBoxStatusBar( pumpkin.display.MovieClip asset , Action<UIControls.UIButton> receiveAllcallback )
			: base( asset )
		{
			// ラベルを追加します。
			AddLabels();
			// ボタンを初期化します。
			InitButton( receiveAllcallback );
		}

		/// <summary>
		/// 破棄します。
		/// </summary>
		public override void Destroy()
		{
			DestroyLabels();
			DestroyButton();

			base.Destroy();
		}

		/// <summary>
		/// The text is the count over the fixed limit, so 37 shows as "37/500". The value is not
		/// clamped, so 600 shows as "600/500". After DestroyLabels the call does nothing.
		/// </summary>
		public void SetNumber( int number )
		{
			if ( mNumberText != null )
			{
				// 『xxx/500』のフォーマットでセットします。
				mNumberText.String = number + "/" + MAX_NUMBER;
			}
		}

		#region ステータスラベルの構築

		private void AddLabels()
		{
			// タイトル文言
			var format = new TextFormat();
			format.size = 34;
			format.color = ReversidText.COLOR_BROWN_LIGHT;
			format.font = ReversidText.FONT_MINCYO;
			// The number is placed right after the title, at x = 20 + 265 = 285.
			int numberTitleWidth = 265;		// 未受取ギフト数の文言は幅が265であることが保証されているので、それを指定します。
			var dropColor = 0x000000;
			var dropSize = 4;
			// The label box is 265 wide and 34 × 3 = 102 high, with a black shadow of size 4.
			mNumberTitleText = new DropshadowTextView( format , numberTitleWidth , format.size * 3 , dropColor , dropSize );
			mAsset_mc.addChild( mNumberTitleText );
			mNumberTitleText.x = 20;
			mNumberTitleText.y = 40;
			mNumberTitleText.Text = NUMBER_TITLE;

			// 未受取ギフト数
			mNumberText = BitmapFontDisplay.Create( LinkageSWF.MAIN_NUMBERS , NumberStyle.BEIGE100 , Align.LEFT );
			mAsset_mc.addChild( mNumberText );
			mNumberText.x = numberTitleWidth + 20;
			mNumberText.y = 40;
			mNumberText.Size = 36;

			// The bar starts out showing "0/500" until the caller sets a real count.
			SetNumber( 0 );
		}

		private void DestroyLabels()
		{
			if ( mNumberTitleText != null )
			{
				mNumberTitleText.Destroy();
				mNumberTitleText = null;
			}

			if ( mNumberText != null )
			{
				mNumberText.Destroy();
				mNumberText = null;
			}
		}

		#endregion

		/// <summary>
		/// ボタンを初期化します。
		/// </summary>
		private void InitButton( System.Action<UIControls.UIButton> callback )
		{
			var btn = mAsset_mc.AsMovieClip( "receiveall_btn" );

			// The callback is passed through as is, so it receives the UIButton that was pressed.
			mReceiveAllButton = new UIControls.UIShiftDownButton( btn , callback );
		}

		private void DestroyButton()
		{
			if ( mReceiveAllButton != null )
			{
				mReceiveAllButton.Destroy();
				mReceiveAllButton = null;
			}
		}
	}
}
