/*
 * Shows a right-aligned, single-line caption inside a supplied movie clip and hides itself
 * whenever the caption is empty. Text fields come from a static queue shared by every instance.
 * Construction takes one from the queue, creating a new field only when the queue is empty, and
 * Destroy clears the field and puts it back for the next instance.
 */
using System.Collections.Generic;
using UnityEngine;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class NavigationBarSubTitle : AppDisplayObjectContainer {

		private static Queue<UnityTTFBitmapTextField> mCachedTexts = new Queue<UnityTTFBitmapTextField>();

		public NavigationBarSubTitle(MovieClip asset) : base(asset) {
			AddChildren();
			visible = false;
		}

		static UnityTTFBitmapTextField CreateText() {
			if(mCachedTexts.Count == 0) {
				TextFormat format = new TextFormat();
				format.size = 36f;
				format.color = ColorUtils.HexToColor(0x111312);
				format.font = ReversidText.FONT_MINCYO;
				format.align = TextFieldAlign.RIGHT;
				UnityTTFBitmapTextField txt = ReversidText.CreateField(format);
				txt.width = 300f;
				mCachedTexts.Enqueue(txt);
			}
			return mCachedTexts.Dequeue();
		}

		/// <summary>
		/// Guarded by mDestroy so that a second call cannot enqueue the same field twice.
		/// </summary>
		public override void Destroy () {
			if(mDestroy) return;
			mDestroy = true;
			mCachedTexts.Enqueue(m_txt);
			m_txt.text = string.Empty;
			base.Destroy ();
		}

		#region properties 

		public string Text {
			get {
				return m_txt.text;
			}
			set {
				// A null or empty value hides the view and stores string.Empty, and any other
				// value shows it.
				if(m_txt.text == value) return;
				visible = !string.IsNullOrEmpty(value);
				m_txt.text = visible ? value : string.Empty;
			}
		}

		#endregion



		bool mDestroy = false;

		private UnityTTFBitmapTextField m_txt = null;


		#region functions
		private void AddChildren() {
			AddText();
		}

		private void AddText() {
			m_txt = CreateText();
			mAsset_mc.addChild(m_txt);
			m_txt.x = -15f;
			m_txt.y = 17f;
		}
		
		#endregion
	}
}
