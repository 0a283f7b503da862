/*
 * Spins the object about z by Val per frame, scaled by 60 over the target frame rate, while
 * tilting it about x back and forth between 0 and length.
 */
using UnityEngine;

public class CNFStarRotation : MonoBehaviour
{
    public float Val = 1;

    private float rotz;
    private float sumTime;
    public float duration = 1f;
    public float length = 3;

    void Start()
    {
        rotz = 0;
    }

    void Update()
    {
        sumTime += Time.deltaTime;
        float rate = 60f / Application.targetFrameRate;

        float rotx = Mathf.PingPong(sumTime * length / duration * 2f, length);

        transform.localRotation = Quaternion.Euler(rotx, rotz, 0);

        rotz += Val * rate;
    }
}
