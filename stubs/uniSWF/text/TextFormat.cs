// Stand-in for uniSWF (pumpkin.text.TextFormat, TextFieldAlign, TextFieldType): how a text field's
// text looks. Nothing is drawn; size, line height and letter spacing are used to measure the text.
using UnityEngine;

namespace pumpkin.text
{
	public class TextFormat
	{
		public string font;
		public float size = 12;
		public Color color = Color.black;
		public int align = TextFieldAlign.LEFT;
		public float letterSpacing;
		public bool wordWrap;
		public bool italic;
		/// <summary>Whether glyphs are clipped to the field's box.</summary>
		public bool charClip = true;
		/// <summary>Line height as a multiple of the size.</summary>
		public float swfTTFLineMultiplier = 1;

		public TextFormat clone()
		{
			return (TextFormat)MemberwiseClone();
		}
	}

	public static class TextFieldAlign
	{
		public const int LEFT = 0;
		public const int CENTER = 1;
		public const int RIGHT = 2;
	}

	public static class TextFieldType
	{
		public const string DYNAMIC = "dynamic";
		public const string INPUT = "input";
	}
}
