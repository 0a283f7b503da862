/*
 * Loads the background texture and its highlight texture for a tribe from Resources when
 * constructed. The constructor uses only the 1024x256 loaders; each loader maps DEMON, GOD and
 * DRAGON to their own asset names and sends any other tribe to the DEMON images. Resources.Load
 * with an "as Texture2D" cast leaves a property null if the asset is missing or is not a texture.
 */
using System;
using BraleZo.ReversiD.Common;
using UnityEngine;
using pumpkin.display;

namespace BraleZo.ReversiD.Views
{
	public class BackgroundDataobject
	{
		/// <summary>
		/// Prefix under a Resources folder that each asset name below is appended to.
		/// </summary>
		private readonly String ImagePath = "Masks/Images/";
		public Texture2D Background { get; set; }
		public Texture2D BackgroundEffect { get; set; }

		/// <summary>
		/// Both properties are filled here and are also publicly settable afterwards.
		/// </summary>
		public BackgroundDataobject(Tribe tribe)
		{
			Background = TargetBGImage256(tribe);
			BackgroundEffect = TargetEffectImage256(tribe);
		}

		private Texture2D TargetBGImage(Tribe tribe){

			switch ( tribe ) {
				case Tribe.DEMON:
					return(Resources.Load(ImagePath+ "bg_evil_1280x248") as Texture2D);
				case Tribe.GOD:
					return(Resources.Load(ImagePath + "bg_god_1280x248") as Texture2D);
				case Tribe.DRAGON:
					return(Resources.Load(ImagePath +  "bg_dragon_1280x248") as Texture2D);
				default :
					return (Resources.Load(ImagePath + "bg_evil_1280x248") as Texture2D) ;
			}

		}

		/// <summary>
		/// Chooses the 1024x256 background; the default branch means an unlisted tribe value still
		/// gets the DEMON background rather than null.
		/// </summary>
		private Texture2D TargetBGImage256(Tribe tribe)
		{

			switch ( tribe ) {
				case Tribe.DEMON:
					return(Resources.Load(ImagePath+ "bg_evil_1024x256") as Texture2D);
				case Tribe.GOD:
					return(Resources.Load(ImagePath + "bg_god_1024x256") as Texture2D);
				case Tribe.DRAGON:
					return(Resources.Load(ImagePath +  "bg_dragon_1024x256") as Texture2D);
				default :
					return (Resources.Load(ImagePath + "bg_evil_1024x256") as Texture2D) ;
			}

		}

		private Texture2D TargetEffectImage(Tribe tribe){

			switch ( tribe ) {
				case Tribe.DEMON:
					return(Resources.Load(ImagePath + "bg_evil_highlight_1280x248") as Texture2D);
				case Tribe.GOD:
					return(Resources.Load(ImagePath + "bg_god_highlight_1280x248") as Texture2D);
				case Tribe.DRAGON:
					return(Resources.Load(ImagePath + "bg_dragon_highlight_1280x248") as Texture2D);
				default :
					return( Resources.Load(ImagePath + "bg_evil_highlight_1280x248") as Texture2D);
			}

		}

		/// <summary>
		/// Same mapping as the background loader but for the highlight layer, with the same DEMON
		/// fallback.
		/// </summary>
		private Texture2D TargetEffectImage256(Tribe tribe) {
			switch ( tribe ) {
				case Tribe.DEMON:
					return(Resources.Load(ImagePath + "bg_evil_highlight_1024x256") as Texture2D);
				case Tribe.GOD:
					return(Resources.Load(ImagePath + "bg_god_highlight_1024x256") as Texture2D);
				case Tribe.DRAGON:
					return(Resources.Load(ImagePath + "bg_dragon_highlight_1024x256") as Texture2D);
				default :
					return( Resources.Load(ImagePath + "bg_evil_highlight_1024x256") as Texture2D);
			}
		}

	}
}
