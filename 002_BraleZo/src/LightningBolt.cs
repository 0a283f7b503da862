/*
 * Gives each instance's material a random _StartSeed between 0 and 1000 when it starts.
 */
using UnityEngine;

public class LightningBolt : MonoBehaviour
{
    void Start()
    {
        Material material = GetComponent<Renderer>().material;
        material.SetFloat("_StartSeed", UnityEngine.Random.value * 1000);
        GetComponent<Renderer>().material = material;
    }

    void Update()
    {
    }
}
