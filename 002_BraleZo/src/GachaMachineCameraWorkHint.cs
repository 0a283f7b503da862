/*
 * Debug helper around a camera. The constructor switches the camera's Animator on or off, Update
 * adds elapsed time and logs the sum, and Dump logs the camera's position and rotation.
 */
using UnityEngine;

public class GachaMachineCameraWorkHint
{
  public Camera MainCamera { get; private set; }
  private float mTotalDuration;

  public GachaMachineCameraWorkHint(Camera camera, bool enabled)
  {
    MainCamera = camera;
    var anim = MainCamera.GetComponent<Animator>();
    anim.enabled = enabled;
  }

  public void Update(float duration)
  {
    mTotalDuration += duration;
    Debug.LogWarning($"Total Duration :{mTotalDuration}");
  }

  public void Dump()
  {
    var cam = MainCamera;
    Debug.LogWarning($"Pos: {cam.transform.position}\nRot: {cam.transform.rotation}");
  }
}
