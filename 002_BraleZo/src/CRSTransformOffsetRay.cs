/*
 * Attaches this object to the main camera with identity rotation and unit scale, then each frame
 * places it 19 units ahead on local z while the camera is above y 20, otherwise 8 units. Both
 * object and component are destroyed after two seconds.
 */
using UnityEngine;

public class CRSTransformOffsetRay : MonoBehaviour {

    Camera _parent;

    void Start() {

        _parent = Camera.main;

        transform.parent = _parent.transform;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        Destroy(gameObject, 2);

        // The Component script is also disposed to protect against duplication.
        Destroy(this, 2);
    }


    /// <summary>
    /// Upper position
    /// </summary>
    private static readonly Vector3 upPosition = new Vector3(0, 0, 19.0f);

    /// <summary>
    /// Lower position
    /// </summary>
    private static readonly Vector3 downPosition = new Vector3(0, 0, 8.0f);
    void Update() {
        transform.localPosition = _parent.transform.position.y > 20f ? upPosition : downPosition;
    }
}
