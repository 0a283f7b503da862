/*
 * Letter-paper background that grows with its dialog. Header and footer are fixed clips taken from
 * the asset; AdjustHeight fills the gap between them with repeated middle strips that overlap by
 * 3, then moves the footer below the last strip. Reset removes the old strips so the height can be
 * worked out again on each Layout.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Alerts
{

	/**
	 * 便せん
	 */
	public class AlertPaper : AppDisplayObjectContainer
	{

		private MovieClip mHeader_mc;
		private MovieClip mFooter_mc;
		private List<MovieClip> mRepeats;

		public AlertPaper(MovieClip asset) : base(asset)
		{
			this.AddChildren ();
			this.Layout ();

		}

		public override void Destroy()
		{
			base.Destroy ();
			this.mHeader_mc = null;
			this.mFooter_mc = null;
		}

		/// <summary>
		/// Does nothing when the header or footer clip is missing.
		/// </summary>
		public void Reset()
		{
			if (this.mFooter_mc == null || this.mHeader_mc == null) {
				return;
			}
			if (this.mRepeats != null) {
				foreach (var rep in this.mRepeats) {
					this.mAsset_mc.removeChild (rep);
				}
			}
			this.mFooter_mc.y = 0;
			this.mRepeats = new List<MovieClip> ();
		}

		public void AdjustHeight(float toHeight)
		{
			if (this.mFooter_mc == null || this.mHeader_mc == null) {
				return;
			}

			this.Reset ();
			float headerH = this.mHeader_mc.height;
			float footerH = this.mFooter_mc.height;
			// An extra strip is created only to measure its height.
			float repH = LinkageSWF.CreateMovieClip (LinkageSWF.EMBED_ALERT, "AlertViewPaperRepeat").height;

			float repasteH = toHeight - headerH - footerH;
			// Example: toHeight 1000, header 200, footer 200 and strip 100 give 6 strips; the
			// surplus 6*100 + 400 - 1000 = 0 is under 40, so a seventh is added.
			int numOfReps = Mathf.CeilToInt(repasteH / repH);
			if (numOfReps < 0) {
				numOfReps = 0;
			}
			if (numOfReps*repH + headerH + footerH - toHeight < repH*0.4f) {
				numOfReps ++;
			}
			float overlap = 3;
			// Each strip starts 3 above the end of the last one; with a header of 200 and strips
			// of 100 they sit at 197, 294 and so on, and the footer lands at the final curY.
			var curY = headerH - overlap; 
			for (int i = 0; i < numOfReps; ++i) {
				var rep = LinkageSWF.CreateMovieClip (LinkageSWF.EMBED_ALERT, "AlertViewPaperRepeat");
				this.mAsset_mc.addChild (rep);
				rep.y = curY;
				curY += repH - overlap;
				this.mRepeats.Add (rep);
			}
			this.mFooter_mc.y = curY;
		}


		protected override void Layout ()
		{
			base.Layout ();
		}

		private void AddChildren()
		{
			mHeader_mc =  AsMovieClip (mAsset_mc, "header_mc");
			mFooter_mc =  AsMovieClip (mAsset_mc, "footer_mc");
		}
	}
}
