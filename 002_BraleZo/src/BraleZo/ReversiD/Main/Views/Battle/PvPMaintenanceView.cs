/*
 * Shows the PvP maintenance clip with a centred title and message laid over it, each text field as
 * wide as maxWidth. The title and message are stored before AddChildren so the fields can be
 * filled when they are created, and Lock(true) is called only once the view is built and laid out.
 */
using pumpkin.display;
using pumpkin.text;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	/// <summary>
	/// PvP メンテナンス mc に、文字要素を追加した View です。
	/// </summary>
	public class PvPMaintenanceView : AppDisplayObjectContainer
	{
		/// <summary>
		/// テキストフィールドの最大横幅。
		/// </summary>
		private float mMaxWidth;

		/// <summary>
		/// タイトル文字列
		/// </summary>
		private string mTitle;

		/// <summary>
		/// 本文文字列
		/// </summary>
		private string mMessage;

		/// <summary>
		/// constructor
		/// </summary>
		public PvPMaintenanceView(float maxWidth, string title, string message)
		{
			this.mMaxWidth = maxWidth;

			this.mTitle = title;
			this.mMessage = message;

			this.AddChildren();
			this.Layout();

			// Lock is applied only after the children and layout are in place.
			this.Lock(true);
		}

		/// <summary>
		/// インスタンスを破棄します。
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}

		#region Layout

		/// <summary> mc のリサイズとレイアウトを実行します。 </summary>
		protected override void Layout()
		{
			base.Layout();
		}
		#endregion

		#region Children
		/// <summary>
		/// 子ディスプレイオブジェクトを追加します。
		/// </summary>
		private void AddChildren()
		{
			this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_TOP, "PvPMaintenanceView"));

			this.AddTitle();
			this.AddMessage();
		}

		/// <summary>
		/// タイトルテキストを追加します。
		/// </summary>
		private void AddTitle()
		{
			// Same font, colour and alignment as the message, but size 36 against 32, with
			// different values in the two trailing arguments.
			TextFormat format = ReversidText.CreateFormat(
				ReversidText.FONT_MINCYO,
				ColorUtils.HexToColor(0xF7E9BA),
				36,
				TextFieldAlign.CENTER,
				false,
				1.2f
			);
			
			pumpkin.swf.UnityTTFBitmapTextField tf = ReversidText.CreateField(format);
			tf.width = mMaxWidth;
			// The title sits at y 155 and the message at y 220, both in the asset's coordinates.
			tf.y     = 155;
			mAsset_mc.addChild(tf);
			// The field is added to the asset before its text is set.
			tf.text = mTitle;
		}

		/// <summary>
		/// 本文テキストを追加します。
		/// </summary>
		private void AddMessage()
		{
			TextFormat format = ReversidText.CreateFormat(
				ReversidText.FONT_MINCYO,
				ColorUtils.HexToColor(0xF7E9BA),
				32,
				TextFieldAlign.CENTER,
				true,
				1.4f
			);

			pumpkin.swf.UnityTTFBitmapTextField tf = ReversidText.CreateField(format);
			tf.width  = mMaxWidth;
			// The message height takes this view's current height, which by now includes the
			// maintenance clip and the title.
			tf.height = this.height;
			tf.y      = 220;
			mAsset_mc.addChild(tf);
			tf.text = mMessage;
		}
		#endregion
	}
}
