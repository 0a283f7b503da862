/*
 * Each frame, rotates this object toward a point offset from the main camera.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    public Vector3 Offset = new Vector3(0.0f, -5.0f, 0.0f);

    void Update()
    {
        Vector3 targetPos = Camera.main.transform.position + Offset;
        this.transform.LookAt(targetPos);
    }
}
