using System.Collections;
using UnityEngine;

/// <summary>
/// Engine helpers that the whole game calls: coroutines run outside a MonoBehaviour, particles,
/// screen and world positions, and the platform names in asset paths. Screen positions here are
/// the display list's: x to the right, y down from the top of the screen.
/// </summary>
public static class UnityUtils
{
	private class CoroutineRunner : MonoBehaviour {}

	private static CoroutineRunner mRunner;

	private static CoroutineRunner Runner {
		get {
			if (mRunner == null) {
				var go = new GameObject("UnityUtils");
				GameObject.DontDestroyOnLoad(go);
				mRunner = go.AddComponent<CoroutineRunner>();
			}
			return mRunner;
		}
	}

	public static Coroutine StartCoroutine (this IEnumerator routine) {
		return Runner.StartCoroutine(routine);
	}

	public static void StopCoroutine (Coroutine routine) {
		if (routine != null && mRunner != null) {
			mRunner.StopCoroutine(routine);
		}
	}

	public static void StopCoroutine (this IEnumerator routine) {
		if (routine != null && mRunner != null) {
			mRunner.StopCoroutine(routine);
		}
	}

	public static void StopCoroutineAll () {
		if (mRunner != null) {
			mRunner.StopAllCoroutines();
		}
	}

	/// <summary>
	/// An instance of the particle prefab on the given layer; with a positive lifeTime it is
	/// destroyed after that many seconds.
	/// </summary>
	public static GameObject CreateParticle (this GameObject prefab, int layer = 16, float lifeTime = 0f) {
		var particle = (GameObject)Object.Instantiate(prefab);
		SetLayer(particle, layer);

		if (lifeTime > 0f) {
			Object.Destroy(particle, lifeTime);
		}
		return particle;
	}

	public static void SetLayer (this GameObject target, int layer) {
		SetLayer(target.transform, layer);
	}

	/// <summary>Sets the layer of the object and all its children.</summary>
	public static void SetLayer (this Transform target, int layer) {
		target.gameObject.layer = layer;

		foreach (Transform child in target) {
			SetLayer(child, layer);
		}
	}

	/// <summary>A world position seen by the camera (the main camera when null), as a screen position.</summary>
	public static Vector2 WorldToScreen (this Vector3 position, Camera camera = null) {
		camera = camera ?? Camera.main;
		var screen = camera.WorldToScreenPoint(position);
		return new Vector2(screen.x, Screen.height - screen.y);
	}

	/// <summary>A screen position, as a world position on the plane z = 0 in front of the camera.</summary>
	public static Vector3 ScreenToWorld (this Vector2 position, Camera camera = null) {
		camera = camera ?? Camera.main;
		var distance = -camera.transform.position.z;
		return camera.ScreenToWorldPoint(new Vector3(position.x, Screen.height - position.y, distance));
	}

	/// <summary>A device whose screen is 7 inches or more across.</summary>
	public static bool IsTablet {
		get {
			if (Screen.dpi <= 0f) {
				return false;
			}
			var inches = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
			return inches >= 7f;
		}
	}

	/// <summary>The platform folder of the asset bundles: "ios", "android", or "editor" elsewhere.</summary>
	public static string OSTypeString {
		get {
			switch (Application.platform) {
			case RuntimePlatform.IPhonePlayer:
				return "ios";
			case RuntimePlatform.Android:
				return "android";
			default:
				return "editor";
			}
		}
	}

	/// <summary>The platform folder of the character bundles.</summary>
	public static string OSTypeStringForChara {
		get { return OSTypeString; }
	}

	/// <summary>
	/// Android bundles are built twice, with DXT5 and with ETC2 textures; the DXT5 folder has this
	/// suffix ("android_dxt5"). Other platforms have one build and no suffix.
	/// </summary>
	public static string TextureTypeSuffixByGPU {
		get {
			if (Application.platform == RuntimePlatform.Android && SystemInfo.SupportsTextureFormat(TextureFormat.DXT5)) {
				return "_dxt5";
			}
			return string.Empty;
		}
	}
}
