/*
 * Reads one menu-top banner's unlock threshold, image, link, title and size from a JSON node, with
 * empty or zero defaults.
 */
using SimpleJSON;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableMenuTopBannerModel : AppModel
	{
		public ImmutableMenuTopBannerModel(JSONNode node)
		{
			Parse(node);
		}

		public double DayThreshold { get; private set; }

		public string ImageUrl { get; private set; }
		
		public string Link { get; private set; }

		public string Title { get; private set; }

		public float Width { get; private set; }

		public float Height { get; private set; }

		private void Parse(JSONNode node) 
		{
			// Converts days to milliseconds (days × 86,400,000), so 2 becomes 172,800,000. A
			// missing key gives 0, which GetCurrentBanner treats as passed at any moment after
			// joinTime.
			this.DayThreshold = ParseJSONValue<double>(node, "day_threshold", 0) * 24 * 60 * 60 * 1000;
			this.ImageUrl = ParseJSONValue<string>(node, "image_url", string.Empty);
			this.Link = ParseJSONValue<string>(node, "link", string.Empty);
			this.Title = ParseJSONValue<string>(node, "title", string.Empty);
			this.Width = ParseJSONValue<float>(node, "width", 0);
			this.Height = ParseJSONValue<float>(node, "height", 0);
		}
	}
}
