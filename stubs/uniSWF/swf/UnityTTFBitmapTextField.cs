// Stand-in for uniSWF (pumpkin.swf.UnityTTFBitmapTextField): a bitmap text field whose glyphs come
// from a TrueType font through Unity. Nothing is drawn.
using pumpkin.text;

namespace pumpkin.swf
{
	public class UnityTTFBitmapTextField : BitmapTextField
	{
		/// <summary>Whether the glyphs a frame needs are asked of the font each frame; kept only.</summary>
		public static bool enableRequestCharactersInTexturePerFrame = true;
	}
}
