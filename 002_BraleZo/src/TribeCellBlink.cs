/*
 * Pulses a renderer's _Shininess between maxShiness and minShiness along a cosine, and stays
 * disabled after Start until something enables it.
 */
using BraleZo.ReversiD.Utils;
using UnityEngine;

public class TribeCellBlink : MonoBehaviour {
    public float speed = 0.05f;
    public float maxShiness = 0.05f;
    public float minShiness = 0f;

    Material mat;
    float t;
    float n;
    float diffShiness;

    void Start()
    {
        mat = GetComponent<Renderer>().material;
        Reset();
    }

    void Update()
    {
        // n runs from 1 at t = 0 down to 0 at t = π; with speed 0.05 per frame, one full cycle
        // takes about 126 frames.
        n = (Mathf.Cos(t) + 1f) * 0.5f;
        diffShiness = maxShiness - minShiness;
        mat.SetFloat("_Shininess", n * diffShiness + minShiness);
        t += speed;
    }

    void OnDestroy()
    {
        Destroy(gameObject);
    }

    public void Reset()
    {
        t = 0;
        if (mat != null)
        {
            mat.SetFloat("_Shininess", maxShiness);
        }

        enabled = false;
    }
}
