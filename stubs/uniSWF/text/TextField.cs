// Stand-in for uniSWF (pumpkin.text.TextField, BitmapTextField): a box of text. Nothing is drawn;
// the text is measured from its format (a character outside ASCII is as wide as the size, one
// inside half of it), so layout that follows the text's height works.
using System;
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;

namespace pumpkin.text
{
	public class TextField : DisplayObject
	{
		float mWidth = 100;
		float mHeight = 100;
		string mText = string.Empty;

		public TextFormat textFormat = new TextFormat();
		public bool multiline;
		public string type = TextFieldType.DYNAMIC;
		public int maxChars;

		public string text
		{
			get { return mText; }
			set { mText = value ?? string.Empty; }
		}

		public override float width
		{
			get { return mWidth * scaleX; }
			set { mWidth = scaleX != 0 ? value / scaleX : value; }
		}

		public override float height
		{
			get { return mHeight * scaleY; }
			set { mHeight = scaleY != 0 ? value / scaleY : value; }
		}

		public int numLines
		{
			get { return Lines().Count; }
		}

		/// <summary>What the text covers, in this field's space.</summary>
		public DisplayObjectContainer getTextContainer()
		{
			var lines = Lines();
			float w = 0;
			foreach (var line in lines) {
				w = Math.Max(w, Measure(line));
			}
			var block = new TextBlock();
			block.mWidth = w;
			block.mHeight = lines.Count * LineHeight;
			return block;
		}

		internal override void AddBounds(Affine m, ref Box box)
		{
			box.Add(m, 0, 0, mWidth, mHeight);
		}

		float LineHeight
		{
			get { return textFormat.size * textFormat.swfTTFLineMultiplier; }
		}

		float Measure(string line)
		{
			float w = 0;
			foreach (char c in line) {
				w += (c < 128 ? textFormat.size * 0.5f : textFormat.size) + textFormat.letterSpacing;
			}
			return w;
		}

		/// <summary>The text's lines, wrapped at the box width when the format wraps.</summary>
		List<string> Lines()
		{
			var result = new List<string>();
			if (mText.Length == 0) {
				return result;
			}
			foreach (var line in mText.Replace("\r\n", "\n").Split('\n')) {
				if (!textFormat.wordWrap || mWidth <= 0) {
					result.Add(line);
					continue;
				}
				int start = 0;
				float w = 0;
				for (int i = 0; i < line.Length; i++) {
					float cw = Measure(line.Substring(i, 1));
					if (w + cw > mWidth && i > start) {
						result.Add(line.Substring(start, i - start));
						start = i;
						w = 0;
					}
					w += cw;
				}
				result.Add(line.Substring(start));
			}
			return result;
		}

		class TextBlock : DisplayObjectContainer
		{
			public float mWidth;
			public float mHeight;

			internal override void AddBounds(Affine m, ref Box box)
			{
				box.Add(m, 0, 0, mWidth, mHeight);
			}
		}
	}

	/// <summary>A text field drawn from bitmap glyphs; characters can take their own colour.</summary>
	public class BitmapTextField : TextField
	{
		readonly List<KeyValuePair<int, Color>> mCharColors = new List<KeyValuePair<int, Color>>();

		/// <summary>Colours the characters from start to end (both included).</summary>
		public void addCharColor(int start, int end, Color color)
		{
			for (int i = start; i <= end; i++) {
				mCharColors.Add(new KeyValuePair<int, Color>(i, color));
			}
		}

		public void clearCharColors()
		{
			mCharColors.Clear();
		}
	}
}
