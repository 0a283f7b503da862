// Stand-in for uniSWF (pumpkin.swf.MovieClipPlayer, BuiltinResourceLoader, TextureManager): where the
// player finds swf files and their textures. No swf is read here (a clip made from a symbol is a
// blank placeholder), so loading and unloading only keep the lists the code reads back.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.swf
{
	public static class MovieClipPlayer
	{
		static readonly Dictionary<string, Type> sLinkages = new Dictionary<string, Type>();

		public static BuiltinResourceLoader rootResourceLoader = new BuiltinResourceLoader();

		/// <summary>
		/// The class that clips of this linkage name are made as when a swf is read; kept only, as no
		/// swf is read here.
		/// </summary>
		public static void registerGlobalLinkage(string linkage, Type type)
		{
			sLinkages[linkage] = type;
		}

		public static void unloadSwf(string swf)
		{
		}

		public static void preloadSWFTextures(string swf)
		{
		}
	}

	/// <summary>Finds swf files in the asset bundles it is given.</summary>
	public class BuiltinResourceLoader
	{
		public readonly List<AssetBundle> bundles = new List<AssetBundle>();

		public void addAssetBundle(AssetBundle bundle)
		{
			if (!bundles.Contains(bundle)) {
				bundles.Add(bundle);
			}
		}

		public void removeAssetBundle(AssetBundle bundle)
		{
			bundles.Remove(bundle);
		}

		public void unloadSWF(string swf)
		{
		}
	}

	public class TextureManager
	{
		public static readonly TextureManager instance = new TextureManager();

		/// <summary>The shader that bitmap fills are drawn with.</summary>
		public static Shader baseBitmapShader;

		/// <summary>How many dynamic materials may gather before they are purged.</summary>
		public int dynamicMaterialPurgeTrigger;
	}
}
