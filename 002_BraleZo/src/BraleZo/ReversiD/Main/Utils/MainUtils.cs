/*
 * Static helpers for the main screens. Piece textures are drawn at once from a cached material
 * when one exists; otherwise they are loaded from an asset bundle on a coroutine and drawn when
 * the bundle arrives. The other card and item textures, power-up sound effects, background music
 * and rectangle conversions are thin forwards to the asset, audio and display layers. BundleInfo
 * turns a linkage SWF path into a bundle name.
 */
using System;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Audio;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;
using Sprite = pumpkin.display.Sprite;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Utils
{
		internal class BundleInfo
		{
				public BundleInfo(bool asPrimary, string linkageSwfName)
				{
						this.AsPrimary = asPrimary;
						this.SwfName = linkageSwfName;
						// Every "swf/" is removed and each remaining '/' becomes '@', so
						// "swf/battle/top" gives the bundle name "battle@top".
						this.BundleName = this.SwfName.Replace("swf/", string.Empty);
						this.BundleName = this.BundleName.Replace('/', '@');
				}

				public bool AsPrimary { get; private set; }
				public string SwfName { get; private set; }
				public string BundleName { get; private set; }

				public override string ToString()
				{
						return string.Format("[BundleInfo: AsPrimary={0}, SwfName={1}, BundleName={2}]",
						                     this.AsPrimary, this.SwfName, this.BundleName);
				}
		}

	public static class MainUtils
	{
		public const float GACHA_BGM_VOLUME = 0.75f;
		public const float POWER_UP_BGM_VOLUME = 0.5f;
		public const float TRIBE_TEST_BGM_VOLUME = 0.5f;
		public const float BGM_VOLUME = 1f;
		/// <summary>
		/// UV rectangle that spans the whole texture, passed to drawRectUV on every piece draw.
		/// </summary>
		static Rect RECT_IDINTITY = new Rect(0, 0, 1, 1);
		/// <summary>
		/// A zero width marks this as unset. DrawPiece fills it from the first material it draws
		/// and reuses that size for every later piece.
		/// </summary>
		static Rect RECT_CHARA = new Rect(0, 0, 0, 0);

		/// <summary>
		/// Returns null when cardId is null, or when a cached material was found and drawn at once;
		/// otherwise returns the running load coroutine.
		/// </summary>
		public static Coroutine LoadPieceTexture(string cardId, Sprite sprite)
		{
			if (cardId == null) { return null; }

			AssetVersion assetVersion = AssetsVersions.Instance.PIECE_BUNDLE(cardId);
			// The sprite's name records the piece that was requested last, so the load callback
			// can tell whether the sprite was given another card in the meantime.
			sprite.name = assetVersion.Bundle;

			// キャッシュからロードを試します
			Material mat = UniSWFUtils.GetCachedMaterial(assetVersion.Bundle);
			if (mat != null)
			{
				// キャッシュが取れた場合は同期描画します (チラつき防止)
				DrawPiece(mat, sprite);
				return null;
			}

			// 非同期でロードした後、描画を開始します
			return UnityUtils.StartCoroutine(AssetBundleUtils.LoadPieceTexture(cardId, (AssetBundle bundle) =>
			{
				// If the sprite's name no longer equals the loaded texture's name, the sprite was
				// retargeted during the download and this result is dropped without drawing.
				var tex = bundle.mainAsset as Texture2D;

				// ダウンロード中にスプライト名(あらかじめセットされている)が変化した場合、描画中止
				if (sprite.name != tex.name) { return; }
					
				mat = UniSWFUtils.LoadMaterial(tex, false);
				DrawPiece(mat, sprite);

			}));
		}

		public static void DrawPiece(Material mat, Sprite sprite)
		{
			// Only the first call measures a material. With a 128×128 texture, RECT_CHARA becomes
			// (0, 0, 128, 128) and stays that way for all later draws.
			if (RECT_CHARA.width == 0)
			{
				RECT_CHARA = GetRect(mat);
			}

			// Clearing first leaves the graphics holding only the newest piece instead of stacking
			// draws.
			sprite.graphics.clear();
			sprite.graphics.drawRectUV(mat, RECT_IDINTITY, RECT_CHARA);
		}

		public static Coroutine UnloadPieceTexture(string cardId)
		{
			if (cardId == null) { return null; }
			return UnityUtils.StartCoroutine(AssetBundleUtils.UnloadPieceTexture(cardId));
		}

		public static Coroutine LoadCharacter512Texture(string cardId, Sprite sprite, Action<AssetBundle> callback, Action<string> errorCallback)
		{
			return UnityUtils.StartCoroutine(AssetBundleUtils.LoadCharaTextureAndDraw(cardId, sprite, callback, errorCallback));
		}

		public static Coroutine UnloadCharacter512Texture(string cardId)
		{
			return UnityUtils.StartCoroutine(AssetBundleUtils.UnloadCharaTexture(cardId));
		}

		public static Coroutine LoadCharacter1024Texture(string cardId, Sprite sprite, Action<AssetBundle> callback, Action<string> errorCallback)
		{
			return UnityUtils.StartCoroutine(AssetBundleUtils.LoadChara1024TextureAndDraw(cardId, sprite, callback, errorCallback));
		}

		public static Coroutine UnloadCharacter1024Texture(string cardId)
		{
			return UnityUtils.StartCoroutine(AssetBundleUtils.UnloadChara1024Texture(cardId));
		}

		public static Coroutine LoadEvolutionItemTexture(string itemId, Sprite sprite)
		{
			return UnityUtils.StartCoroutine(AssetBundleUtils.LoadItemTextureAndDraw(itemId, sprite));
		}

		public static Coroutine UnloadEvolutionItemTexture(string itemId)
		{
			return UnityUtils.StartCoroutine(AssetBundleUtils.UnloadItemTexture(itemId));
		}

		public static void PlayPowerUpSE(PowerUpDegree degree)
		{
			// Each successful degree plays the sound one step above its own name: NORMAL plays
			// UPGRADE_SUCCESS and MARVELOUS plays UPGRADE_SUCCESS_EXCELLENT. FAILURE plays
			// nothing, and any other value only logs an error.
			switch (degree)
			{
			case PowerUpDegree.NORMAL: { AudioManager.Instance.PlaySE(SE_MAIN.UPGRADE_SUCCESS); } break;
			case PowerUpDegree.SUCCESS: { AudioManager.Instance.PlaySE(SE_MAIN.UPGRADE_SUCCESS_BETTER); } break;
			case PowerUpDegree.EXCELLENT: { AudioManager.Instance.PlaySE(SE_MAIN.UPGRADE_SUCCESS_GREAT); } break;
			case PowerUpDegree.MARVELOUS: { AudioManager.Instance.PlaySE(SE_MAIN.UPGRADE_SUCCESS_EXCELLENT); } break;
			case PowerUpDegree.FAILURE: break;
			default:
				Debug.LogError("Invalid degree.");
				break;
			}
		}

		public static Rect GetBounds(DisplayObject mc, DisplayObjectContainer container)
		{
			// Measures the display object in the container's coordinate space and copies the
			// result into a Unity Rect.
			var bounds = mc.getBounds(container);
			return new Rect(bounds.x, bounds.y, bounds.width, bounds.height);
		}

		public static Rect GetRect(Material material)
		{
			// Rectangle at the origin with the size of the material's main texture in pixels.
			return new Rect(0, 0, material.mainTexture.width, material.mainTexture.height);
		}

		public static void ChangeBGM(BGM bgm, float volume = -1, float fadeInTime = 0)
		{
			// The volume and fade time are passed on unchanged, with 0 as the last argument; how a
			// volume of -1 is handled is up to AudioManager.
			AudioManager.Instance.PlayBGM(bgm, volume, fadeInTime, 0);
		}

		public static void ChangeBGMVolume(float volume = BGM_VOLUME)
		{
			AudioManager.Instance.SetBGMVolume(volume);
		}
	}
}
