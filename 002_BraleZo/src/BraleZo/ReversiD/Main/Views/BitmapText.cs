/*
 * Renders a string as a row of per-character clips from one of four glyph sets chosen by
 * BitmapTextType. Setting Text rebuilds a fresh container of glyphs, lays them out by alignment
 * and baseline, then reapplies the font scale from FontSize and the optional width cap from
 * AdjustMaxWidth. CharRotation, and the font size used for zero-width glyphs, are read while the
 * glyphs are built, so set them before Text.
 */
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class BitmapText : AppDisplayObjectContainer
	{
		public float CharRotation;

		float    mMaxWidth          = -1;
		string   mText              = string.Empty;
		float    LetterSpace;

		string[] mPathAndSwfName;
		string   mLinkageName;
		TextAlignment   Align;
		TextBaseline mBaseline;

		AppDisplayObjectContainer mContainer_mc;
		
		float mScaleByFontSize;
		int   mFontSize;

		public BitmapText(BitmapTextType type, TextAlignment align = TextAlignment.Left, TextBaseline baseline = TextBaseline.MIDDLE)
		{
			Type = type;
			switch (Type)
			{
			case BitmapTextType.COUNTER:
				mPathAndSwfName = LinkageSWF.PVP_READY;
				mLinkageName    = "Counter";
				LetterSpace      = 1f;
				break;
			case BitmapTextType.POWER_UP:
				mPathAndSwfName = LinkageSWF.CARD_DETAIL;
				mLinkageName    = "UpNumbers";
				LetterSpace      = 0.8f;
				break;
			case BitmapTextType.PIECE:
				mPathAndSwfName = LinkageSWF.MAIN_PIECE;
				mLinkageName    = "PieceNumbers";
				LetterSpace      = 0.8f;
				break;
			case BitmapTextType.STAGE_NO:
				mPathAndSwfName = LinkageSWF.MAIN_NUMBERS;
				mLinkageName    = "StageNumbers";
				LetterSpace     = 0.9f;
				break;
			}
			
			Align       = align;
			mBaseline   = baseline;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public BitmapTextType Type
		{
			get;
			private set;
		}

		public AppDisplayObjectContainer Container
		{
			get
			{
				return mContainer_mc;
			}
		}

		public void FontSize(int size, int normal = 100)
		{
			mFontSize = size;
			// The scale is size over normal, so FontSize(50) gives 0.5.
			mScaleByFontSize = mFontSize * 1f / normal;
			Scale(this, mScaleByFontSize);
		}

		public string Text
		{
			get
			{
				return mText;
			}
			
			set
			{
				mText = value;
				
				AddContainer();
				
				var list       = new List<MovieClip>();
				float maxCharWidth = float.MinValue;
				float maxCharHeight   = float.MinValue;
				foreach (char c in mText)
				{
					var mc = LinkageSWF.CreateMovieClip(mPathAndSwfName, mLinkageName);

					var chars_mc = mc.getChildByName<MovieClip>("chars_mc");
					// The glyph frame is the character code, so '5' selects frame 53.
					chars_mc.gotoAndStop((int)c);
					mc.mouseEnabled = false;
					
					mContainer_mc.addChild(mc);
					chars_mc.name = "" + c;
					maxCharWidth  = Mathf.Max(GetWidth(chars_mc),maxCharWidth);
					maxCharHeight = Mathf.Max(mc.height,            maxCharHeight);
					
					list.Add(mc);
				}
				if (Align == TextAlignment.Right)
				{
					// Right alignment lays the glyphs out from the last character backwards.
					list.Reverse();
				}

				Arrange(list, maxCharWidth, maxCharHeight);

				AdjustMaxWidth(mMaxWidth);
			}
		}

		public void AdjustMaxWidth(float maxWidth)
		{
			mMaxWidth = maxWidth;
			if (mScaleByFontSize != 0) Scale(this, mScaleByFontSize);
			// A value of zero or less turns the cap off, and the default -1 keeps the font scale
			// only.
			if (mMaxWidth > 0 && width > mMaxWidth)
			{
				Scale(this, 1);
				// Width is measured at scale 1, so a cap of 200 on an unscaled width of 400 gives
				// 0.5, replacing the font scale.
				float scale = mMaxWidth / width;
				Scale(this, scale);
			}
		}

		void AddContainer()
		{
			if (mContainer_mc != null)
			{
				removeChild(mContainer_mc);
				mContainer_mc = null;
			}

			mContainer_mc = new AppDisplayObjectContainer();
			addChild(mContainer_mc);
		}

		void Arrange(List<MovieClip> list, float maxCharWidth, float maxCharHeight)
		{
			int cursor = 0;

			foreach (MovieClip mc in list)
			{
				// For Right the cursor steps left before each glyph is placed, so the last glyph
				// ends at x 0 and the text grows leftwards.
				if (Align == TextAlignment.Right)
				{
					cursor += UpdateCursor(mc);
				}

				mc.x = cursor;
			
				SetBaseline(mc, maxCharHeight);
				
				mc.rotation = CharRotation;

				if (Align == TextAlignment.Left || Align == TextAlignment.Center)
				{
					cursor += UpdateCursor(mc);
				}
			}

			if (Align == TextAlignment.Center)
			{
				// Center lays out like Left, then shifts every glyph back by half the container
				// width.
				int centering = (int)(mContainer_mc.width * 0.5f);
				foreach (MovieClip mc in list)
				{
					mc.x -= centering;
				}
			}
		}

		int UpdateCursor(MovieClip mc)
		{
			int cursor = 0;

			float charWidth = GetWidth(mc);
			
			switch (Align)
			{
			case TextAlignment.Left:
			case TextAlignment.Center:
				// The advance is the glyph width times LetterSpace truncated to an int, so 40 ×
				// 0.8 gives 32.
				cursor += mc != null ? (int)(charWidth * LetterSpace) : 0;
				break;
			case TextAlignment.Right:
				cursor -= (int)(charWidth * LetterSpace);
				break;
			}

			return cursor;
		}

		float GetWidth(MovieClip mc)
		{
			if (mc == null)
			{
				return 0;
			}
			
			float width = mc.width;
			
			// MEMO Pumpkinのバグでスケールを変えると１度目は文字が見えない
			if (width == 0)
			{
				// The fallback is half the scaled font size, so FontSize(50) gives 50 × 0.5 × 0.5
				// = 12.5.
				return mFontSize * mScaleByFontSize * 0.5f;
			}

			return width;
		}
		
		void SetBaseline(MovieClip mc, float maxCharHeight)
		{
			switch (mBaseline)
			{
			case TextBaseline.MIDDLE:
				mc.y = -mc.height * 0.5f;
				break;
			case TextBaseline.BOTTOM:
				// The net result is y = -height, so every glyph's bottom sits at 0; other
				// baselines leave y untouched.
				mc.y  = -maxCharHeight;
				mc.y +=  maxCharHeight - mc.height;
				break;
			}
		}
	}
}
