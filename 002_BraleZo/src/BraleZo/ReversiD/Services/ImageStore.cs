/*
 * Downloads images by URL into materials and caches them in one persistent singleton component.
 * GetImage returns a cached material at once; otherwise it starts a download coroutine and returns
 * null, and callers get the result through ImageStoreEvent, which carries either the new material
 * or the download error. While a download runs, its URL maps to null, so repeated requests neither
 * start a second download nor return a material.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using pumpkin.swf;


namespace BraleZo.ReversiD.Services
{
	public class ImageStoreEventArgs : EventArgs
	{
		public ImageStoreEventArgs(string url, Material material)
		{
			Url = url;
			Mat = material;
		}

		public ImageStoreEventArgs(string url, string error)
		{
			Url = url;
			Error = error;
		}

		public string Url { get; private set; }

		public Material Mat { get; private set; }

		public string Error { get; private set; }
	}

	public class ImageStore : MonoBehaviour
	{
		const int MAX_CACHE_COUNT = 50;
		EventHandler<ImageStoreEventArgs> imageStoreEvent = (sender, args) => { };
		static ImageStore mInstance;
		static bool mIsQuit;
		Dictionary<string, Material> mMaterials;

		public event EventHandler<ImageStoreEventArgs> ImageStoreEvent
		{
			add { imageStoreEvent += value; }
			remove { imageStoreEvent -= value; }
		}

		public static ImageStore Instance
		{
			get { return mInstance; }
		}

		protected void Awake()
		{
			// A later instance destroys its own GameObject, so the first one created stays as
			// Instance.
			if (mInstance != null)
			{
				Destroy(gameObject);
				return;
			}

			DontDestroyOnLoad(gameObject);
			mInstance = this;
			mMaterials = new Dictionary<string, Material>();
		}

		protected void OnApplicationQuit()
		{
			mIsQuit = true;
		}

		protected void OnDestroy()
		{
			// After quitting, or once the singleton is destroyed, ClearAll returns without
			// touching the cache.
			if (mInstance == this) mIsQuit = true;
		}

		public Material GetImage(string url)
		{
			if (url == null) return null;

			if (mMaterials.ContainsKey(url))
			{
				return mMaterials[url];
			}

			// Unity runs Load up to its first yield during this call, so the URL's null
			// placeholder already exists before this method returns.
			StartCoroutine("Load", url);

			// CacheClear
			if (mMaterials.Count > MAX_CACHE_COUNT)
			{
				var key = mMaterials.First();
				Destroy(mMaterials[key.Key]);
				mMaterials.Remove(key.Key);
			}
			
			return null;
		}

		public void ClearAll()
		{
			try
			{
				if (mIsQuit) return;
				mMaterials.Values.ToList().ForEach(mat =>
				{
					Destroy(mat);
				});
				mMaterials.Clear();
				StopAllCoroutines();
			}
			catch (Exception e)
			{
				Debug.LogWarning(e.Message);
			}
		}

		public void Dump()
		{
			foreach (var key in mMaterials.Keys)
			{
				Debug.LogError(string.Format("{0}\n{1}", key, mMaterials[key] != null ? mMaterials[key].ToString() : "null"));
			}
		}

		IEnumerator Load(string url)
		{
			using (var www = new WWW(url))
			{
				mMaterials.Add(url, null);

				yield return www;

				ImageStoreEventArgs args = null;

				if (www.error != null)
				{
					args = new ImageStoreEventArgs(url, www.error);
					// A failed URL is removed, so a later GetImage starts a new download.
					mMaterials.Remove(url);
				}
				else
				{
					var mat = new Material(TextureManager.baseBitmapShader);
					mat.name = url;
					mat.mainTexture = www.texture;
					mMaterials[url] = mat;
					args = new ImageStoreEventArgs(url, mat);
				}

				imageStoreEvent(this, args);
			}
		}
	}
}
