/*
 * Chooses a background texture and a matching highlight texture for a battle screen from the given
 * tribe, loading each through Unity's Resources.Load under a fixed folder prefix. The constructor
 * fills both properties from the 1024x256 variants. The 1280x248 methods map tribes to files in
 * the same way. In every switch, a tribe other than DEMON, GOD or DRAGON falls back to the evil
 * assets. Resources.Load returns null when no asset exists at the path, so either property can end
 * up null.
 */
using BraleZo.ReversiD.Common;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Views
{
    public class BackgroundDataobject
    {
        /// <summary>
        /// The prefix is joined directly to each file name, so its trailing slash is what separates
        /// folder from file.
        /// </summary>
        private readonly string ImagePath = "Masks/Images/";
        public BackgroundDataobject(Tribe tribe)
        {
            // Both textures are loaded once, when the object is built; changing the tribe later
            // means building a new instance or assigning the properties directly.
            Background = TargetBGImage256(tribe);
            BackgroundEffect = TargetEffectImage256(tribe);
        }

        public Texture2D Background { get; set; }
        public Texture2D BackgroundEffect { get; set; }

        /// <summary>
        /// Uses the same tribe-to-file mapping as the 256 version, but with the 1280x248 file
        /// names.
        /// </summary>
        private Texture2D TargetBGImage(Tribe tribe)
        {
            switch (tribe)
            {
                case Tribe.DEMON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_1280x248");
                case Tribe.GOD:
                    return Resources.Load<Texture2D>(ImagePath + "bg_god_1280x248");
                case Tribe.DRAGON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_dragon_1280x248");
                default:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_1280x248");
            }
        }

        // flashに合わせて規格をk256に変更
        // Textureの大きさによる影響でなくなっていた部分の対応
        private Texture2D TargetBGImage256(Tribe tribe)
        {
            switch (tribe)
            {
                case Tribe.DEMON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_1024x256");
                case Tribe.GOD:
                    return Resources.Load<Texture2D>(ImagePath + "bg_god_1024x256");
                case Tribe.DRAGON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_dragon_1024x256");
                // An unlisted tribe gets the evil background rather than null.
                default:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_1024x256");
            }
        }

        private Texture2D TargetEffectImage(Tribe tribe)
        {

            switch (tribe)
            {
                case Tribe.DEMON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_highlight_1280x248");
                case Tribe.GOD:
                    return Resources.Load<Texture2D>(ImagePath + "bg_god_highlight_1280x248");
                case Tribe.DRAGON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_dragon_highlight_1280x248");
                default:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_highlight_1280x248");
            }
        }

        /// <summary>
        /// Returns the highlight layer for the same tribe, which pairs with the texture from
        /// TargetBGImage256.
        /// </summary>
        private Texture2D TargetEffectImage256(Tribe tribe)
        {

            switch (tribe)
            {
                case Tribe.DEMON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_highlight_1024x256");
                case Tribe.GOD:
                    return Resources.Load<Texture2D>(ImagePath + "bg_god_highlight_1024x256");
                case Tribe.DRAGON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_dragon_highlight_1024x256");
                default:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_highlight_1024x256");
            }
        }

    }

}
