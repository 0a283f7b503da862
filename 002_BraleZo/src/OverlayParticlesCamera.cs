/*
 * Publishes the Camera on its own GameObject as a static when the object awakens, and clears it
 * when the object is destroyed. The static helpers place GameObjects through that camera and move
 * them to layer 16. Placing by screen position needs an awakened instance, because OVLParticleCam
 * is null otherwise.
 */
using System.Collections;

using BraleZo.ReversiD.Presentations;

using pumpkin.display;

using UnityEngine;

public class OverlayParticlesCamera : MonoBehaviour
{
    public static Camera OVLParticleCam { get; private set; }

    public static float LastCreatedTime { get; private set; }

    void Awake()
    {
        OVLParticleCam = gameObject.GetComponent<Camera>();
    }

    void OnDestroy()
    {
        OVLParticleCam = null;
    }

    public static GameObject AddGameObject(GameObject go, Vector2 screenLoc)
    {
        // Only this overload records LastCreatedTime.
        LastCreatedTime = Time.time;
        SetGoLocation(go, screenLoc);
        go.SetLayer(16);
        return go;
    }

    public static GameObject AddGameObject(GameObject go, DisplayObject target)
    {
        var sync3d = go.AddComponent<SyncLocation3D>();
        sync3d.Target = target;
        go.SetLayer(16);
        return go;
    }

    public static void SetGoLocation(GameObject go, Vector2 screenLoc)
    {
        Vector3 target = screenLoc.ScreenToWorld(OVLParticleCam);
        go.transform.position = target;
    }

    /// <summary>
    /// A coroutine that toggles the camera, then yields one frame.
    /// </summary>
    public static IEnumerator Enabled(bool enabled)
    {
        OVLParticleCam.enabled = enabled;
        yield return null;
    }
}
