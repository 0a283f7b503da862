/*
 * Draws a navigation-bar title as drop-shadowed text inside the container's asset, with an
 * optional icon frame before it. Text views are pooled in a static queue shared by all instances.
 * The constructor reuses a queued view, or creates one when the queue is empty, and Destroy
 * returns it. After the first UpdateIcon call the text sits at x 10 with no icon, or at x 106 when
 * an icon clip is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class NavigationBarTitle : AppDisplayObjectContainer {

		#region properties

		public string Text {
			get { return mText_mc.Text; }
			set { mText_mc.Text = value; }
		}

		public Color TitleColor {
			get { return mText_mc.Label.textFormat.color; }
			set {
				// Reads the label's format, changes its color and writes it back through the
				// textFormat setter. An equal color skips the write.
				if(TitleColor == value) return;
				TextFormat format = mText_mc.Label.textFormat;
				format.color = value;
				mText_mc.Label.textFormat = format;
			}
		}

		public NavigationBarTitleIcon Icon { get; private set; }

		#endregion
		
		public NavigationBarTitle() {
			AddChildren();
		}

		static DropshadowTextView CreateText() {
			if(mCachedTexts.Count == 0) {
				TextFormat format = new TextFormat();
				format.size = 48f;
				format.color = ReversidText.COLOR_BROWN_LIGHT;
				format.font = ReversidText.FONT_MINCYO;
				DropshadowTextView mText = new DropshadowTextView(format, 1024f,
				                                                  format.size * 3f,
				                                                  0f,
				                                                  4f);
				mCachedTexts.Enqueue(mText);
			}
			return mCachedTexts.Dequeue();
		}

		public override void Destroy () {
			if(mDestroy) return;
			mDestroy = true;
			mCachedTexts.Enqueue(mText_mc);
			base.Destroy ();
		}

		public void ChangeStyle(float size, Color labelColor, Color shadowColor, bool dropShadow) {
			mText_mc.Label.textFormat.color = labelColor;
			mText_mc.Shadow.textFormat.color = shadowColor;
			mText_mc.Label.textFormat.size = size;
			mText_mc.Shadow.textFormat.size = size;
			mText_mc.Shadow.visible = dropShadow;
		}

		public void UpdateIcon(NavigationBarTitleIcon newIcon) {
			AddIcon(newIcon);
		}

		#region variables

		bool mDestroy = false;

		private DropshadowTextView mText_mc;
		private MovieClip mIcon_mc;
		private static Queue<DropshadowTextView> mCachedTexts = new Queue<DropshadowTextView>();

		#endregion

		#region functions

		/// <summary>
		/// AddAsset must run first because AddText adds the text view to mAsset_mc.
		/// </summary>
		private void AddChildren() {
			AddAsset();
			AddText();
		}

		private void AddText() {
			mText_mc = CreateText();
			mAsset_mc.addChild(mText_mc);
			mText_mc.x = 0f;
			mText_mc.y = 36f;
		}

		/// <summary>
		/// Icon is stored before RemoveIcon runs, so an UNKNOWN icon or a failed clip creation
		/// leaves Icon set with no clip shown and the text at x 10. Otherwise the enum value is
		/// used directly as the frame number of the icon clip.
		/// </summary>
		private void AddIcon(NavigationBarTitleIcon newIcon) {
			if(Icon == newIcon) return;
			Icon = newIcon;
			RemoveIcon();
			if(Icon == NavigationBarTitleIcon.UNKNOWN) return;
			mIcon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_NavigationBar");
			if(mIcon_mc == null) return;
			mAsset_mc.addChild(mIcon_mc);
			mIcon_mc.gotoAndStop((int)Icon);
			mText_mc.x = 106f;
		}

		private void RemoveIcon() {
			if(mIcon_mc != null) {
				mAsset_mc.removeChild(mIcon_mc);
				mIcon_mc = null;
			}
			mText_mc.x = 10f;
		}
		
		#endregion
	}
}
