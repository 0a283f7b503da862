using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;

namespace BraleZo.ReversiD.Utils
{
	/// <summary>
	/// The uniSWF stage the views draw on, and the helpers they call on its display objects.
	/// Written from its callers: no file of the project holds it.
	/// Initialize takes the stage of a camera's MovieClipOverlayCameraBehaviour and lays one
	/// container on it for each Layer below STAGE, in drawing order: background, content, overlay.
	/// </summary>
	public static class UniSWFUtils
	{
		static readonly Dictionary<Layer, DisplayObjectContainer> layers = new Dictionary<Layer, DisplayObjectContainer>();
		static readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();
		static readonly List<Material> dynamicMaterials = new List<Material>();

		/// <summary>
		/// The stage Initialize took.
		/// </summary>
		public static Stage StageRef { get; private set; }

		/// <summary>
		/// Screen width over the width the art is laid out for (LayoutUtils.PSD_W).
		/// </summary>
		public static float fluidScale
		{
			get { return Screen.width / LayoutUtils.PSD_W; }
		}

		/// <summary>
		/// False between StopInteraction and StartInteraction.
		/// </summary>
		public static bool CanInteraction
		{
			get { return StageRef != null && StageRef.mouseChildrenEnabled; }
		}

		/// <summary>
		/// Takes the stage of the named camera; an empty name takes the camera behaviour that woke
		/// last. Calling it again for the same stage keeps the layers and what they hold.
		/// </summary>
		public static void Initialize(string cameraName = "2D Camera")
		{
			MovieClipOverlayCameraBehaviour camera = null;
			if (!string.IsNullOrEmpty(cameraName))
			{
				var go = GameObject.Find(cameraName);
				if (go != null) camera = go.GetComponent<MovieClipOverlayCameraBehaviour>();
			}
			if (camera == null) camera = MovieClipOverlayCameraBehaviour.instance;
			if (camera == null)
			{
				Debug.LogError(string.Format("no uniSWF camera: {0}", cameraName));
				return;
			}
			if (StageRef == camera.stage && layers.Count > 0) return;

			StageRef = camera.stage;
			layers.Clear();
			foreach (var layer in new[] { Layer.BACKGROUND, Layer.CONTENT, Layer.OVERLAY })
			{
				var container = new DisplayObjectContainer();
				container.name = layer.ToString();
				StageRef.addChild(container);
				layers[layer] = container;
			}
		}

		public static DisplayObjectContainer GetLayer(Layer layer)
		{
			// Views made before any scene called Initialize go on the stage of the camera that woke last.
			if (StageRef == null) Initialize(string.Empty);
			if (layer == Layer.STAGE) return StageRef;
			DisplayObjectContainer container;
			return layers.TryGetValue(layer, out container) ? container : StageRef;
		}

		/// <summary>
		/// Adds disp on top of the layer. With isFluid its scale becomes fluidScale.
		/// </summary>
		public static void AddToDisplayList(this DisplayObject disp, bool isFluid = false, Layer layer = Layer.CONTENT)
		{
			if (disp == null) return;
			if (isFluid)
			{
				disp.scaleX = disp.scaleY = fluidScale;
			}
			GetLayer(layer).addChild(disp);
		}

		public static void RemoveFromDisplayList(this DisplayObject disp)
		{
			if (disp == null || disp.parent == null) return;
			disp.parent.removeChild(disp);
		}

		public static void StartInteraction()
		{
			if (StageRef == null) return;
			StageRef.mouseChildrenEnabled = true;
		}

		public static void StopInteraction()
		{
			if (StageRef == null) return;
			StageRef.mouseChildrenEnabled = false;
		}

		/// <summary>
		/// Empties every layer.
		/// </summary>
		public static void ClearAll()
		{
			foreach (var container in layers.Values)
			{
				container.removeAllChildren();
			}
		}

		public static List<T> getAllChildren<T>(DisplayObjectContainer container) where T : DisplayObject
		{
			return container.getAllChildren<T>();
		}

		/// <summary>
		/// The children of the container, and theirs, that are named name.
		/// </summary>
		public static IEnumerable<T> GetAllChildrenByName<T>(this DisplayObjectContainer container, string name) where T : DisplayObject
		{
			foreach (var child in container.getAllChildren<DisplayObject>())
			{
				if (child.name == name && child is T) yield return (T)child;
				var inner = child as DisplayObjectContainer;
				if (inner == null) continue;
				foreach (var found in GetAllChildrenByName<T>(inner, name)) yield return found;
			}
		}

		/// <summary>
		/// The children that are containers themselves.
		/// </summary>
		public static IEnumerable<DisplayObjectContainer> IterateContainer(this DisplayObjectContainer container)
		{
			return container.getAllChildren<DisplayObjectContainer>();
		}

		public static void DumpChildren(this DisplayObjectContainer container)
		{
			Debug.Log(string.Join("\n", container.getAllChildren<DisplayObject>().Select(d => string.Format("{0} ({1}) {2},{3}", d.name, d.GetType().Name, d.x, d.y)).ToArray()));
		}

		public static void ScaleToStageScale(this DisplayObject disp)
		{
			LayoutUtils.ScaleToStageScale(disp);
		}

		/// <summary>
		/// Plays the clip's frames over and over, one a frame, until the routine is stopped.
		/// </summary>
		public static IEnumerator PlayLoop(this MovieClip mc)
		{
			while (true)
			{
				mc.gotoAndStop(mc.currentFrame >= mc.totalFrames ? 1 : mc.currentFrame + 1);
				yield return null;
			}
		}

		public static Rect GetBounds(this DisplayObject disp, DisplayObject targetCoordinateSpace)
		{
			var bounds = disp.getBounds(targetCoordinateSpace);
			return new Rect(bounds.x, bounds.y, bounds.width, bounds.height);
		}

		/// <summary>
		/// Scales disp so that it fits the range: AUTO by the side that fills first, HEIGHT or WIDTH
		/// by that side only.
		/// </summary>
		public static void FitToRange(Rect range, DisplayObject disp, FitType type)
		{
			var width = disp.scaleX != 0 ? disp.width / disp.scaleX : 0;
			var height = disp.scaleY != 0 ? disp.height / disp.scaleY : 0;
			var byWidth = width > 0 ? range.width / width : 1f;
			var byHeight = height > 0 ? range.height / height : 1f;
			var scale = type == FitType.WIDTH ? byWidth : type == FitType.HEIGHT ? byHeight : Mathf.Min(byWidth, byHeight);
			disp.scaleX = disp.scaleY = scale;
		}

		/// <summary>
		/// Moves disp back inside the screen where it sticks out.
		/// </summary>
		public static void ForceInStageRect(DisplayObject disp)
		{
			disp.x = Mathf.Clamp(disp.x, 0, Mathf.Max(0, Screen.width - disp.width));
			disp.y = Mathf.Clamp(disp.y, 0, Mathf.Max(0, Screen.height - disp.height));
		}

		/// <summary>
		/// A material that draws tex. Materials are shared by texture name, unless
		/// prohibitSharedTexture asks for one of the texture's own (kept until
		/// ClearAllDynamicMaterials).
		/// </summary>
		public static Material LoadMaterial(Texture2D tex, bool prohibitSharedTexture)
		{
			Material material;
			if (!prohibitSharedTexture && materials.TryGetValue(tex.name, out material)) return material;

			material = new Material(TextureManager.baseBitmapShader);
			material.mainTexture = tex;
			material.name = tex.name;
			if (prohibitSharedTexture)
			{
				dynamicMaterials.Add(material);
			}
			else
			{
				materials[tex.name] = material;
			}
			return material;
		}

		public static Material GetCachedMaterial(string name)
		{
			Material material;
			return materials.TryGetValue(name, out material) ? material : null;
		}

		public static void RemoveMaterial(string name)
		{
			Material material;
			if (!materials.TryGetValue(name, out material)) return;
			materials.Remove(name);
			Object.Destroy(material);
		}

		public static void RemoveAllMaterials()
		{
			foreach (var material in materials.Values) Object.Destroy(material);
			materials.Clear();
		}

		public static void ClearAllDynamicMaterials()
		{
			foreach (var material in dynamicMaterials) Object.Destroy(material);
			dynamicMaterials.Clear();
		}

		/// <summary>
		/// Draws the whole texture of the material onto the target, at the texture's size.
		/// </summary>
		public static void DrawMaterial(Material material, DisplayObject target)
		{
			var sprite = target as pumpkin.display.Sprite;
			if (sprite == null || material == null) return;
			var tex = material.mainTexture;
			sprite.graphics.clear();
			sprite.graphics.drawRectUV(material, new Rect(0, 0, 1, 1), new Rect(0, 0, tex != null ? tex.width : 0, tex != null ? tex.height : 0));
		}

		/// <summary>
		/// Unloads the swf of the asset and returns its uri (swf/folder/name.swf).
		/// </summary>
		public static string DisposeSWF(AssetVersion assetVersion)
		{
			var uri = "swf/" + assetVersion.Bundle.Replace('@', '/').Replace("editor/", string.Empty);
			if (!uri.EndsWith(".swf")) uri += ".swf";
			MovieClipPlayer.rootResourceLoader.unloadSWF(uri);
			MovieClipPlayer.unloadSwf(uri);
			return uri;
		}

		/// <summary>
		/// Starts over with an empty loader: the swf bundles added so far are forgotten.
		/// </summary>
		public static void RefreshBuiltinResourceLoader()
		{
			MovieClipPlayer.rootResourceLoader = new BuiltinResourceLoader();
		}
	}
}
