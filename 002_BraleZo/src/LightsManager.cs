/*
 * Controls scene lighting through one global brightness multiplier. Initialize records each light
 * under the given parent with its original intensity and limits its culling mask. Once per
 * lifetime, it also clones the active lights under a new child of the world scene with a different
 * mask. ChangeLight tweens the multiplier and applies it to the recorded lights only, never to the
 * clones. A new tween stops the running one, and Destroy removes the clones and the records.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Utils;
using UniLinq;
using UnityEngine;

/// <summary>
/// LightsManager
/// </summary>
public static class LightsManager
{
    // light copier
    const string INFINITY_LIGHTS_NAME = "InfinityLights";
    /// <summary>
    /// Each value is the light's intensity at recording time; SetIntensity multiplies it, so 0.1 ×
    /// 2.0 gives 0.2.
    /// </summary>
    static Dictionary<Light, float> _light; // ライトとその本来の光度(組み込み値)
    static GameObject _infinityLights;
    static float _intensity;
    static Routine2 _tween;

    public static bool IsInitialize
    {
        get { return _infinityLights != null; }
    }

    public static void Initialize(GameObject lights, Transform worldSceneTrans)
    {
        // init
        _intensity = 1.0f;

        // The multiplier is reset to 1 even when no lights are passed, but the lights themselves
        // are left as they are.
        if (lights == null) {
            Debug.LogWarning("couldn't find lights !!");
            return;
        }

        RemindLightsInfo(lights.transform);

        // The clones are built only when none exist, so re-initializing re-records the lights but
        // keeps the old clones.
        if (!IsInitialize) {
            CreateInfinityLights(worldSceneTrans);
        }
    }

    public static void Destroy()
    {
        // The original lights keep whatever intensity the last tween left.
        GameObject.Destroy(_infinityLights);
        _infinityLights = null;
        _light = null;
    }

    /// <summary>
    /// シーン内の照明情報を記録.
    /// </summary>
    static void RemindLightsInfo(Transform lightsTrans)
    {
        _light = new Dictionary<Light, float>();
        foreach (Transform child in lightsTrans) {
            Light light = child.gameObject.GetComponent<Light>();
            if (light == null) continue;

            light.cullingMask = 127; // layerがdefaultとInifityLights以外を写さないように
            _light[light] = light.intensity; // 元の照度を保存
        }
    }

    private static void CreateInfinityLights(Transform worldSceneTrans)
    {
        _infinityLights = new GameObject(INFINITY_LIGHTS_NAME);
        _infinityLights.transform.parent = worldSceneTrans;// 座標管理しやすいので、ChangeBackPlaneの下に合成層あてる

        // Only lights active by their own flag are cloned, and the clones are not added to _light,
        // so brightness changes never reach them.
        _light.Keys
            .Where(l => l.gameObject.activeSelf)
            .Select(l => GameObject.Instantiate(l.gameObject))
            .ToList()
        .ForEach(copied => {
            copied.transform.parent = _infinityLights.transform;
            copied.GetComponent<Light>().cullingMask = 16384; // layerがInifityLightsを写すように
        });
    }

    private static void SetIntensity(float value)
    {
        if (_light == null) {
            return;
        }

        // Skipped when the value equals the current multiplier, as judged by
        // ReversidUtils.IsEqualsDouble.
        if (ReversidUtils.IsEqualsDouble(value, _intensity)) {
            return; // 計算を削減
        }

        _intensity = value;

        foreach (KeyValuePair<Light, float> lights in _light) {
            lights.Key.intensity = value * lights.Value;
        }
    }

    public static IEnumerator Revert()
    {
        // Revert goes back to full brightness over 0.3; ToDark goes to 10% over 0.5.
        return ChangeLight(1.0f, 0.3f);
    }

    public static IEnumerator ToDark()
    {
        return ChangeLight(0.1f, 0.5f);
    }

    public static IEnumerator ChangeLight(float dest, float time)
    {
        // If the multiplier is already exactly at dest, an empty routine is returned. During a
        // tween the multiplier holds the intermediate value.
        if (_intensity == dest) {
            return Routine2.Empty();
        }

        if (_tween != null) {
            // The previous tween is stopped so that two tweens do not write the multiplier
            // alternately.
            _tween.Stop();
        }

        // The tween starts from the current multiplier, so a change that interrupts another
        // continues smoothly; the caller must run the returned routine for it to progress.
        _tween = Tween.Create(_intensity, dest, time, 0f, Easing.easeInOutExpo)
            .OnUpdate(SetIntensity)
            .ToRoutine();

        return _tween;
    }

}
