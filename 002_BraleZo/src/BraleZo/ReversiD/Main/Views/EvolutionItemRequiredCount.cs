/*
 * Shows a "now / required" item count as bitmap text on each side of a slash clip. Update writes
 * both numbers, lays the three parts out from left to right and centres the group on the view's
 * origin.
 */
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Common;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
		public class EvolutionItemRequiredCount : AppDisplayObjectContainer
		{
				// children
				private MovieClip mSlash_mc;
				private BitmapText mNow_mc;
				private BitmapText mRequired_mc;

				public EvolutionItemRequiredCount()
				{
						AddChildren();

						Layout();
				}

				public override void Destroy()
				{
						base.Destroy();
				}

				public void Update( int now, int required )
				{
						// Numbers below 10 get a leading zero. For example, 7 becomes "07", while
						// 12 stays "12".
						mNow_mc.Text = now < 10 ? "0" + now : now.ToString();
						mRequired_mc.Text = required < 10 ? "0" + required : required.ToString();
						// The slash follows the current count and the required count follows the
						// slash, so the layout adapts to the width of the text.
						mSlash_mc.x = mNow_mc.width;
						mRequired_mc.x = mSlash_mc.x + mSlash_mc.width;
						// Shifts the asset left by half its width so the group is centred on x 0.
						mAsset_mc.x = mAsset_mc.width * -0.5f;
				}

				private void AddChildren()
				{
						AddAsset( LinkageSWF.CreateMovieClip(LinkageSWF.CARD_EVOLVE, "RequiredCount" ) );

						mSlash_mc = AsMovieClip( mAsset_mc, "slash_mc" );

						mNow_mc = new BitmapText( BitmapTextType.EVO_ITEM, UnityEngine.TextAlignment.Left, TextBaseline.TOP );
						mAsset_mc.addChild( mNow_mc );

						mRequired_mc = new BitmapText( BitmapTextType.EVO_ITEM, UnityEngine.TextAlignment.Left, TextBaseline.TOP );
						mAsset_mc.addChild( mRequired_mc );
				}
		}
}
