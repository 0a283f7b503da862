/*
 * Draws card character images into 1024×1024 atlas textures split into a 4×4 grid of 256-pixel
 * cells. It can blend a tribe emblem into the translucent pixels of an area near the lower middle
 * of each image. CreateEmptyTexture makes a blank atlas, Bake copies one character image into the
 * cell given by index, and Clear wipes a cell. DrawTribeColorToTexture applies the same emblem
 * blending in place to a single texture. The three emblem textures are static, loaded on the first
 * Bake or DrawTribeColorToTexture call and shared afterwards.
 */
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Presentations
{
	public static class PieceAtlasGenerator
	{
        // 透過率のしきい値
        private const float THRESHOLD_ABSOLUTELY_DRAW_ALPHA_VALUE = 0.5f;
        /// <summary>
        /// Character pixels at or above alpha 0.5 are drawn as they are. Inside the emblem area,
        /// pixels below 0.3 are replaced by the emblem, and those in between are blended or
        /// cleared.
        /// </summary>
        private const float THRESHOLD_DISPOSE_ALPHA_VALUE = 0.3f;

		static readonly int HorizontalNumber = 4;
		static readonly int VerticalNumber   = 4;

		static readonly int TextureWidth  = 1024;
		static readonly int TextureHeight = 1024;

		static readonly int CharaTextureWidth  = 256;
		static readonly int CharaTextureHeight = 256;

		/// <summary>
		/// RGBA4444 stores 4 bits per channel, half the memory of RGBA32 at the cost of color
		/// depth.
		/// </summary>
		static readonly TextureFormat DefaultFormat = TextureFormat.RGBA4444;

		// カード族表現のサイズ
		static readonly int TribeTextureWidth  = 80;
		static readonly int TribeTextureHeight = 80;

		// 表示オフセット
		static readonly int TribeHPos = 34;
		static readonly int TribeVPos = 10; // 一番下から見たy座標

		/// <summary>
		/// These stay null until first loaded; only TribeGodTexture is checked to decide whether to
		/// load all three.
		/// </summary>
		static Texture2D TribeGodTexture   {get; set;}
		static Texture2D TribeEvilTexture  {get; set;}
		static Texture2D TribeDragonTexture{get; set;}

		public static Texture2D CreateEmptyTexture()
		{
			var ret = new Texture2D(TextureWidth, TextureHeight, DefaultFormat, false);

			// Every pixel is set to transparent black so unused cells show nothing.
			var clears = ret.GetPixels32();
			var color = Color.clear;
			for(var i = 0; i < clears.Length; ++i)
			{
				ref var pixel = ref clears[i];
				pixel = color;
			}

			ret.SetPixels32(clears);
			ret.Apply();
            return ret;
        }

		/// <summary>
		/// Returns null without drawing when the target is missing, when a texture check fails, or
		/// when chara is null (after clearing the cell). Otherwise it returns the same target
		/// texture it was given.
		/// </summary>
		public static Texture2D Bake(Texture2D texture, Texture2D chara, Tribe tribe, int index)
		{
			if (TribeGodTexture == null)
			{
				TribeGodTexture    = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.TribeGod);
				TribeEvilTexture   = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.TribeEvil);
				TribeDragonTexture = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.TribeDragon);
            }

            if(texture == null)
			{
                // ターゲット画像がないので処理を終了する
                UnityEngine.Debug.LogError("texture is null");
				return null;
			}

			if(chara == null)
			{
				// このタイミングでクリアフラグが来た時に、該当のアトラスインデックスをクリアして終了
				Clear(texture, index);
				return null;
			}

			if(isInvalidTexFormat(chara))
			{
				Debug.LogWarning(string.Format("unsupported texture format[chara]: {0}, index: {1}", chara.format, index));
				return null;
			}

			if(isInvalidTexFormat(texture))
			{
				Debug.LogWarning(string.Format("unsupported texture format[texture]: {0}, index: {1}", texture.format, index));
				return null;
			}

			var tribeTexture = TribeTexture(tribe);
			// A tribe with no emblem gives null here, which is allowed and turns the overlay off.
			if(tribeTexture != null && isInvalidTexFormat(tribeTexture))
			{
				Debug.LogWarning(string.Format("unsupported texture format[tribe]: {0}", tribeTexture.format));
				return null;
			}

			// ターゲットとなる焼き付けるアトラス(4x4)の中で左下始点として番号を振ったとき
			// テクスチャピクセルの左下始点での座標を取得
			var charaHIndex = TextureWidth  / HorizontalNumber;
			var charaVIndex = TextureHeight / VerticalNumber;
			// With 256-pixel cells, index 5 gives h = 256 × 1 = 256 and v = 1024 − 256 × 2 = 512.
			// Index 0 gives v = 768, the top row, since Unity pixel y grows upward, so indices run
			// left to right from the top.
			var h           = charaHIndex * (index % HorizontalNumber);
			var v           = TextureHeight - charaVIndex * (index / HorizontalNumber + 1);

			// カード族座標
			var tribeHBase   = (int)((chara.width - TribeTextureWidth) * 0.5f) + TribeHPos;
			var tribeHLast   = tribeHBase + TribeTextureWidth;
			var tribeVBase   = (int)(chara.height * 0.25f) - TribeVPos;
			var tribeVLast   = tribeVBase + TribeTextureHeight;

			try
			{
				// キャラクタ画像全ピクセルをターゲットテクスチャから焼き付ける
				for(short y = 0; y < chara.height; ++y)
				{
					for(short x = 0; x < chara.width; ++x)
					{
						// The image is written at its own size from the cell origin, so an image
						// larger than 256 pixels writes past its cell.
						var colChara  = chara.GetPixel(x, y);
						var tribeFlag = tribeTexture != null            &&
										x >= tribeHBase && x <= tribeHLast &&
										y >= tribeVBase && y <= tribeVLast;

						// Only pixels inside the emblem area with alpha below 0.5 reach the
						// blending branches.
						if(colChara.a >= THRESHOLD_ABSOLUTELY_DRAW_ALPHA_VALUE || !tribeFlag)
						{
							// 元画像が確実に描画対象の場合
							texture.SetPixel(h + x, v + y, colChara);
						}
						else if(tribeFlag && tribeTexture != null)
						{
							// 元画像が半透明で、カードに族を被せて描画する場合
							var colTribe = tribeTexture.GetPixel(x - tribeHBase, y - tribeVBase);
							if(colChara.a < THRESHOLD_DISPOSE_ALPHA_VALUE)
							{
								// 族の画像の透過を除いた上に、完全に透過領域の場合、そのまま族を描画する
								texture.SetPixel(h + x, v + y, colTribe);
							}
							else if(colTribe.a > THRESHOLD_ABSOLUTELY_DRAW_ALPHA_VALUE)
							{
								// Color subtraction works per channel, alpha included: a character
								// alpha of 0.4 under an emblem alpha of 0.9 leaves alpha 0.5.
								texture.SetPixel(h + x, v + y, colTribe - colChara);
							}
							else
							{
								texture.SetPixel(h + x, v + y, Color.clear);
							}
						}
						else
						{
							texture.SetPixel(h + x, v + y, Color.clear);
						}
					}
				}
				// On an exception the loop stops midway and the error and index are logged. The
				// texture is still returned, but this Apply does not run.
				texture.Apply();
			}
			catch(System.Exception e)
			{
				Debug.LogError(e);
				Debug.LogError(string.Format("Bakeに失敗:{0}", index));
			}

			return texture;
		}

		public static void DrawTribeColorToTexture(Texture2D texture, Tribe tribe)
		{
			if (TribeGodTexture == null)
			{
				TribeGodTexture = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.TribeGod);
				TribeEvilTexture = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.TribeEvil);
				TribeDragonTexture = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.TribeDragon);
			}

            // Reads and writes the same texture in place, using its own size for the emblem area;
            // none of Bake's null checks run here.
            var chara_w = texture.width;
			var chara_h = texture.height;


			var tribeTexture = TribeTexture(tribe);

			// カード族座標
			var tribeHBase = (int)((chara_w - TribeTextureWidth) * 0.5f) + TribeHPos;
			var tribeHLast = tribeHBase + TribeTextureWidth;
			var tribeVBase = (int)(chara_h * 0.25f) - TribeVPos;
			var tribeVLast = tribeVBase + TribeTextureHeight;

			for (short y = 0; y < chara_h; ++y)
			{
				for (short x = 0; x < chara_w; ++x)
				{
					var colChara = texture.GetPixel(x, y);
					var tribeFlag = tribeTexture != null &&
									x >= tribeHBase && x <= tribeHLast &&
									y >= tribeVBase && y <= tribeVLast;

					if (colChara.a >= THRESHOLD_ABSOLUTELY_DRAW_ALPHA_VALUE || !tribeFlag)
					{
						// 元画像が確実に描画対象の場合
						texture.SetPixel(x, y, colChara);
					}
					else if (tribeFlag && tribeTexture != null)
					{
						// 元画像が半透明で、カードに族を被せて描画する場合
						var colTribe = tribeTexture.GetPixel(x - tribeHBase, y - tribeVBase);
						if (colChara.a < THRESHOLD_DISPOSE_ALPHA_VALUE)
						{
							// 族の画像の透過を除いた上に、完全に透過領域の場合、そのまま族を描画する
							texture.SetPixel(x, y, colTribe);
						}
						else if (colTribe.a > THRESHOLD_ABSOLUTELY_DRAW_ALPHA_VALUE)
						{
							texture.SetPixel(x, y, colTribe - colChara);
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

		static bool isInvalidTexFormat(Texture2D texture)
		{
			// Only a null texture counts as invalid; no format is rejected.
			if(texture == null)
				return true;

            return false;
		}

		// テクスチャを引数で指定されたアトラスインデックスの場所に画像を焼き付けるよう
		// 初期値で上書いて焼き付けを解除する
		public static void Clear(Texture2D texture, int index)
		{
			// ターゲットとなる焼き付けるアトラス(4x4)の中で左下始点として番号を振ったとき
			// テクスチャピクセルの左下始点での座標を取得
			var charaHIndex = TextureWidth  / HorizontalNumber;
			var charaVIndex = TextureHeight / VerticalNumber;
			// Uses the same cell arithmetic as Bake, so index 5 clears x 256–511 and y 512–767.
			var beginX      = charaHIndex * (index % HorizontalNumber);
			var beginY      = TextureHeight - charaVIndex * (index / HorizontalNumber + 1);
			var endX        = beginX + CharaTextureWidth;
			var endY        = beginY + CharaTextureHeight;

			var clearColor = Color.clear;
			for(var j = beginY; j < endY; ++j)
			{
				for(var i = beginX; i < endX; ++i)
				{
					texture.SetPixel(i, j, clearColor);
				}
			}
			texture.Apply();
		}

		static Texture2D TribeTexture(Tribe tribe)
		{
			// Any other tribe yields null, which turns the emblem overlay off.
			switch(tribe)
			{
			case Tribe.GOD:    return TribeGodTexture;
			case Tribe.DEMON:  return TribeEvilTexture;
			case Tribe.DRAGON: return TribeDragonTexture;
			default:           return null;
			}
		}
	}
}
