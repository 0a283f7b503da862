/*
 * Card thumbnail for a reference card. While it is disabled, it clears the card art and shows a
 * question-mark overlay instead. Darkness and Normal are emptied, so the owned/unowned styling of
 * the base class does not apply.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Assets;
using pumpkin.display;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class ReferenceThumbnail : CardThumbnail
	{
		private MovieClip mQuestion_mc;

		public override bool Enabled
		{
			get {
				return base.Enabled;
			}
			set {
				base.Enabled = value;

				// Clearing the graphics and the name removes the card art that was drawn, so only
				// the question mark stays visible.
				if (!Enabled) {
					mChara_mc.graphics.clear();	// 既存のCardAssetを消す
					mChara_mc.name = string.Empty;
				}
				mQuestion_mc.visible = !Enabled;
			}
		}

		public ReferenceThumbnail(Action<CardThumbnail> selectedCallback, bool enabledCardFlag) : base(selectedCallback, enabledCardFlag)
		{
			// Set before AddQuestion, as the first step after the base constructor.
			mCached = false;
			AddQuestion();
		}

		protected override void Darkness()
		{
			// 参照カードは未所持の表現が無い、ランダム音声は効かない
		}

		protected override void Normal()
		{
			// 参照カードは未所持の表現が無い、ランダム音声は効かない
		}

		private void AddQuestion()
		{
			mQuestion_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceQuestion");
			mAsset_mc.addChild(mQuestion_mc);
			// The overlay takes no mouse input, so clicks reach the thumbnail below it.
			mQuestion_mc.mouseEnabled = false;
		}
	}
}
