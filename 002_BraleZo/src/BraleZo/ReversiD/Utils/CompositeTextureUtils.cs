/*
 * Bakes character textures into a 1024 by 1024 RGBA32 atlas laid out as a 4 by 4 grid of 256 by
 * 256 cells. Each character gets a tribe emblem overlaid in a fixed window. Composite creates the
 * atlas and calls Bake for each index. Bake copies pixels into that index's cell, or clears the
 * cell when the character is null. DrawTribeColorToTexture applies the same overlay in place to a
 * single texture. The three tribe textures are static and are loaded on first use by either Bake
 * or DrawTribeColorToTexture, and TribeTexture maps a Tribe to one of them.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections.Generic;
using System;
using UniLinq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles;
using BraleZo.ReversiD.Battles.Views;

namespace BraleZo.ReversiD.Utils
{
	public static class CompositeTextureUtils
	{
		/// <summary>
		/// Character pixels at or above this alpha are always kept, even inside the emblem window.
		/// </summary>
		private const float THRESHOLD_ABSOLUTELY_DRAW_ALPHA_VALUE = 0.5f;

		/// <summary>
		/// Inside the emblem window, character pixels below this alpha are replaced by the emblem
		/// pixel outright.
		/// </summary>
		private const float THRESHOLD_DISPOSE_ALPHA_VALUE = 0.3f;

		private static readonly int HorizontalNumber = 4;
		private static readonly int VerticalNumber = 4;
		private static readonly int TextureWidth = 1024;
		private static readonly int TextureHeight = 1024;

		private static readonly int CharaTextureWidth = 256;
		private static readonly int CharaTextureHeight = 256;

		private static readonly TextureFormat DefaultFormat = TextureFormat.RGBA32;

		private static readonly int TribeTextureWidth = 80;
		private static readonly int TribeTextureHeight = 80;
		private static readonly int TribeHPos = 34;
		private static readonly int TribeVPos = 10;

		private static Texture2D TribeGodTexture { get; set; }
		private static Texture2D TribeEvilTexture { get; set; }
		private static Texture2D TribeDragonTexture { get; set; }

		private static List<TextureFormat> CorrespondenceFormatListForAtlas = new List<TextureFormat>()
		{
			TextureFormat.ARGB32,
			TextureFormat.RGBA32,
			TextureFormat.BGRA32,
			TextureFormat.ARGB4444,
			TextureFormat.RGBA4444,
			TextureFormat.RGB24,
			TextureFormat.Alpha8,
		};

		public static Texture2D Composite(Texture2D[] charas, Tribe[] tribes)
		{
			var targetTexture = new Texture2D(TextureWidth, TextureHeight, DefaultFormat, false);

			// tribes[i] is read for each chara, so tribes must be at least as long as charas.
			// Indices 0 to 15 map to the 16 grid cells.
			charas.Select((tex, i) => new {
				chara = tex,
				tribe = tribes[i],
				index = i

			}).ToList().ForEach(o => {
				Bake(targetTexture, o.chara, o.tribe, o.index);
			});

			return targetTexture;
		}

		public static Texture2D Bake(Texture2D texture, Texture2D chara, Tribe tribe, int index)
		{
			// Only the god texture is tested, since all three are loaded together.
			if (TribeGodTexture == null) {
				TribeGodTexture = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.TribeGod);
				TribeEvilTexture = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.TribeEvil);
				TribeDragonTexture = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.TribeDragon);
			}

			if (texture == null) {
				Debug.LogError("texture is null");
				return null;
			}
			
			// A null chara clears its cell and returns null, but the atlas is still modified.
			if (chara == null) {
				Clear(texture, index);
				return null;
			}

			if (isInvalidTexFormat(chara)) {
				Debug.LogWarning(string.Format("unsupported texture format[chara]: {0}, index: {1}", chara.format, index));
				return null;
			}
			
			if (isInvalidTexFormat(texture)) {
				Debug.LogWarning(string.Format("unsupported texture format[texture]: {0}, index: {1}", texture.format, index));
				return null;
			}
			
			var tribeTexture = TribeTexture(tribe);
			
			// A Tribe without an emblem yields null, and that is allowed. The character is then
			// copied unchanged.
			if (tribeTexture != null && isInvalidTexFormat(tribeTexture)) {
				Debug.LogWarning(string.Format("unsupported texture format[tribe]: {0}", tribeTexture.format));
				return null;
			}

			// 塗る位置を決める
			var originX = TextureWidth / HorizontalNumber * (index % HorizontalNumber);
			var originY = (TextureHeight - (TextureHeight / VerticalNumber * (index / HorizontalNumber + 1)));
			
			// 属性オーバーレイを合成する位置
			var tribeLeft = (int)((chara.width - TribeTextureWidth) * 0.5f) + TribeHPos;

			var tribeRight = tribeLeft + TribeTextureWidth;

			var tribeTop = (int)(chara.height * 0.25f) - TribeVPos; 

			var tribeBottom = tribeTop + TribeTextureHeight;
			
			try {
				for (short y = 0; y < chara.height; y++) {

					for (short x = 0; x < chara.width; x++) {
						var pixcel = chara.GetPixel(x, y);

						var canComposite = tribeTexture != null 
							&& (tribeLeft <= x && tribeRight >= x && tribeTop <= y && tribeBottom >= y);

						// Pixels with enough alpha, and every pixel outside the window, are copied
						// as they are.
						if (THRESHOLD_ABSOLUTELY_DRAW_ALPHA_VALUE <= pixcel.a || !canComposite) {
							
							texture.SetPixel(originX + x, originY + y, pixcel);
							
						} else if (canComposite && tribeTexture != null) {

							// Converts to emblem-local coordinates.
							var tribePixcel = tribeTexture.GetPixel(x - tribeLeft, y - tribeTop);

							// Inside the window, the character alpha picks the result. Below 0.3
							// the emblem pixel is used. From 0.3 up to 0.5, the emblem minus the
							// character is used when the emblem alpha exceeds 0.5 (Color
							// subtraction is per channel, alpha included); otherwise the pixel
							// becomes clear.
							if (THRESHOLD_DISPOSE_ALPHA_VALUE > pixcel.a) {

								texture.SetPixel(originX + x, originY + y, tribePixcel);

							} else if (THRESHOLD_ABSOLUTELY_DRAW_ALPHA_VALUE < tribePixcel.a) {

								texture.SetPixel(originX + x, originY + y, tribePixcel - pixcel);

							} else {

								texture.SetPixel(originX + x, originY + y, Color.clear);
							}

						} else {
							
							texture.SetPixel(originX + x, originY + y, Color.clear);
						}
					}
				}				
				
				// Apply uploads all edits once after the loop. If any pixel call throws, the
				// exception is logged, Apply is skipped and the partly written texture is still
				// returned.
				texture.Apply();

			} catch (Exception e) {
				
				Debug.LogError(e);
				Debug.LogError (string.Format("Bakeに失敗:{0}", index));
			}
			
			return texture;
		}

		/// <summary>
		/// 予め書いてある、ゴッド、ドラゴン、デーモンの属性一覧を元に、テクスチャ内の相応の位置の透明/半透明を書き換え。
		/// 属性を取得したタイミング、且つテクスチャに属性がない時にこちらを利用。
		/// </summary>
		/// <param name="texture">Texture.</param>
		public static void DrawTribeColorToTexture(Texture2D texture, Tribe tribe)
		{
			if (TribeGodTexture == null)
			{
				TribeGodTexture = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.TribeGod);
				TribeEvilTexture = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.TribeEvil);
				TribeDragonTexture = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.TribeDragon);
			}

			// The window is computed from this texture's own size, using the same formulas as
			// Bake.
			var charaTextureWidth = texture.width;
			var charaTextureHeight = texture.height;

			// For a Tribe with no emblem, every pixel is written back unchanged before Apply.
			var tribeTexture = TribeTexture(tribe);

			// 属性オーバーレイを合成する位置
			var tribeLeft = (int)((charaTextureWidth - TribeTextureWidth) * 0.5f) + TribeHPos;

			var tribeRight = tribeLeft + TribeTextureWidth;

			var tribeTop = (int)(charaTextureHeight * 0.25f) - TribeVPos; 

			var tribeBottom = tribeTop + TribeTextureHeight;

			// マイナス座標になる事を許容するため、シンプルな配列にしない
			for (short y = 0; y < charaTextureHeight; y++)
			{
				for (short x = 0; x < charaTextureWidth; x++)
				{
					var charaPixcel = texture.GetPixel(x, y);

					var canComposite = tribeTexture != null 
						&& (tribeLeft <= x && tribeRight >= x && tribeTop <= y && tribeBottom >= y);

					if (THRESHOLD_ABSOLUTELY_DRAW_ALPHA_VALUE <= charaPixcel.a || !canComposite)
					{

						texture.SetPixel(x, y, charaPixcel);

					}
					else if (canComposite && tribeTexture != null)
					{

						var tribePixcel = tribeTexture.GetPixel(x - tribeLeft, y - tribeTop);

						if (THRESHOLD_DISPOSE_ALPHA_VALUE > charaPixcel.a)
						{

							texture.SetPixel(x, y, tribePixcel);

						}
						else if (THRESHOLD_ABSOLUTELY_DRAW_ALPHA_VALUE < tribePixcel.a)
						{

							texture.SetPixel(x, y, tribePixcel - charaPixcel);

						}
						else
						{

							texture.SetPixel(x, y, Color.clear);
						}


					}
					else
					{

						texture.SetPixel(x, y, Color.clear);
					}
				}				
			}

			

			texture.Apply();
		}

		/// <summary>
		/// Returns true only for null; the texture format is not inspected.
		/// </summary>
		private static bool isInvalidTexFormat(Texture2D texture)
		{
			if (texture == null) {
				return true;
			}
			return false;
		}

		public static void Clear(Texture2D texture, int index)
		{
			// Uses the same cell origin as Bake, so clearing index n empties the cell Bake writes
			// for n.
			var originX = TextureWidth / HorizontalNumber * (index % HorizontalNumber);
			var originY = (TextureHeight - ((TextureHeight / VerticalNumber) * (index / HorizontalNumber + 1)));

			// The loops fill CharaTextureWidth by CharaTextureHeight pixels from the origin. top
			// holds the x limit and bottom holds the y limit.
			var top = originX + CharaTextureWidth;
			var bottom = originY + CharaTextureHeight;

			var color = Color.clear;

			for (var y = originY; y < bottom; y++) {
				for (var x = originX; x < top; x++) {

					texture.SetPixel(x, y, color);
				}
			}

			texture.Apply();
		}

		public static Texture2D TribeTexture(Tribe tribe)
		{
			// DEMON maps to the texture loaded as TribeEvil, and other values return null. All
			// three are null until a Bake or DrawTribeColorToTexture call has loaded them.
			switch (tribe) {
				case Tribe.GOD:
					return TribeGodTexture;
				case Tribe.DEMON:
					return TribeEvilTexture;
				case Tribe.DRAGON:
					return TribeDragonTexture;
				default:
					return null;
			}
		}
	}
}
