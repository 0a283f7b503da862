/*
 * Keeps glyphs ready for given strings by putting one text field per registered string, in the
 * requested font and size, into a single hidden container on the stage. Initialize must run first,
 * because Register does nothing while the container is null. Register files each field under a
 * SceneKey, and UnRegister takes all of a key's fields off their parent and forgets them. Instance
 * creates the one shared object on first use.
 */
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD
{
	/// <summary>
	/// TTFフォントのキャッシュ.
	/// 登録した文字列ごとに見えないテキストフィールドをステージに置き、その文字のグリフを
	/// 前もってフォントに載せておく. 登録はシーン (SceneKey) ごとにまとめて持つ.
	/// </summary>
	public class TTFFontCacheManager
	{
		public enum SceneKey
		{
			ALERT,
			BATTLE,
		}

		static TTFFontCacheManager sInstance;

		public static TTFFontCacheManager Instance
		{
			get
			{
				if (sInstance == null)
				{
					sInstance = new TTFFontCacheManager();
				}
				return sInstance;
			}
		}

		DisplayObjectContainer mContainer_mc;
		/// <summary>
		/// Register never checks for repeats, so registering the same text twice under one key adds
		/// two fields.
		/// </summary>
		readonly Dictionary<SceneKey, List<UnityTTFBitmapTextField>> mFields = new Dictionary<SceneKey, List<UnityTTFBitmapTextField>>();

		/// <summary>
		/// 見えないコンテナをステージに置く. Register はこの後に呼ぶ.
		/// </summary>
		public void Initialize(Stage stage)
		{
			mContainer_mc = new DisplayObjectContainer();
			mContainer_mc.visible = false;
			stage.addChild(mContainer_mc);
		}

		/// <summary>
		/// text の文字を fontName / size で用意する. Initialize 前や空文字列は何もしない.
		/// </summary>
		public void Register(string text, string fontName, int size, SceneKey key)
		{
			if (mContainer_mc == null || string.IsNullOrEmpty(text))
			{
				return;
			}

			UnityTTFBitmapTextField field = ReversidText.CreateField(ReversidText.CreateFormat(fontName, Color.white, size, 0));
			field.text = text;
			mContainer_mc.addChild(field);

			List<UnityTTFBitmapTextField> fields;
			if (!mFields.TryGetValue(key, out fields))
			{
				fields = new List<UnityTTFBitmapTextField>();
				mFields[key] = fields;
			}
			fields.Add(field);
		}

		/// <summary>
		/// key の登録をすべて外し、そのテキストフィールドをステージから取り除く.
		/// </summary>
		public void UnRegister(SceneKey key)
		{
			List<UnityTTFBitmapTextField> fields;
			if (!mFields.TryGetValue(key, out fields))
			{
				return;
			}
			foreach (var field in fields)
			{
				// A field that was already taken off elsewhere has no parent and is skipped.
				if (field.parent != null)
				{
					field.parent.removeChild(field);
				}
			}
			mFields.Remove(key);
		}
	}
}
