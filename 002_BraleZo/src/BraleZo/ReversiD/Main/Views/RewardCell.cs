/*
 * Shows a reward as a thumbnail and a name. The constructor builds the thumbnail once. Each Update
 * stores the reward, rebuilds the name field with the given font size and width, and refreshes the
 * thumbnail.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Common;
using pumpkin.swf;

namespace BraleZo.ReversiD.Main.Views
{
	public class RewardCell : AbstractCell
	{
		private RewardThumbnail mThumb_mc;
		private UnityTTFBitmapTextField mName_txt;

		public RewardCell() {
			AddChildren();
			Layout();
		}

		public BraleZo.ReversiD.Models.ImmutableRewardModel Reward {
			get;
			set;
		}

		public float CellHeight {
			get {
				// Reads Reward, so Update must have run first. Card rewards get a height of 260,
				// all other rewards 230.
				return ( Reward.Type == RewardType.CARD ) ? 260f : 230f;
			}
		}

		public override void Destroy() {
			RemoveThumb();
			base.Destroy();
		}

		public void Update( BraleZo.ReversiD.Models.ImmutableRewardModel reward, int nameFontSize = 36, float nameWidth = 430 ) {

			Reward = reward;

			// The name field is recreated on every call, so the previous one is removed first to
			// avoid stacking duplicates.
			if ( null != mName_txt ) {
				mAsset_mc.removeChild( mName_txt );
			}
			mName_txt = CreateName( Reward.DetailName, nameFontSize, nameWidth );
			mName_txt.x = 200;
			mName_txt.y = 12;
			mAsset_mc.addChild( mName_txt );

			mThumb_mc.Update( Reward );
		}

		private void AddChildren() {
			AddAsset( null );
			AddThumb();
		}

		private void AddThumb() {
			// Clears any existing thumbnail, so calling this twice does not leave two.
			RemoveThumb();
			mThumb_mc = new RewardThumbnail( false, true, true, null );
			mAsset_mc.addChild( mThumb_mc );
		}
		private void RemoveThumb() {
			if ( null != mThumb_mc ) {
				mThumb_mc.Destroy();
				// Destroyed and then detached from the asset, so the clip also leaves the display
				// list.
				mAsset_mc.removeChild ( mThumb_mc );
				mThumb_mc = null;
			}
		}

		private UnityTTFBitmapTextField CreateName( string name, int fontSize, float width ) {
			var format = ReversidText.CreateFormat( ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, fontSize, pumpkin.text.TextFieldAlign.LEFT, true, 1.2f );
			var txt = ReversidText.CreateField( format );
			txt.width = width;
			txt.text = name;
			return txt;
		}
	}
}
