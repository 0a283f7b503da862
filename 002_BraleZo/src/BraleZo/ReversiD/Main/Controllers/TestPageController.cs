/*
 * Provides a test page controller that, on Appear, adds its children and one white rectangle movie
 * clip at (30, 50) as page content. It reports five horizontal pages.
 */
using UnityEngine;

using pumpkin.display;
using pumpkin.events;


using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class TestPageController : PageViewController
	{
		public TestPageController(DisplayObjectContainer container) : base(container, 3, 1)
		{
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			AddChildren();

			MovieClip mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "WhiteRectangle");
			// Width and height both take UNLOCK_DELAY_TIME's value, so the rectangle is square.
			mc.width = UNLOCK_DELAY_TIME;
			mc.height = UNLOCK_DELAY_TIME;
			mc.x = 30f;
			mc.y = 50f;
			AddPageContent(mc);
		}

		protected override int GetTotalHorizontalPages()
		{
			return 5;
		}
	}
}
