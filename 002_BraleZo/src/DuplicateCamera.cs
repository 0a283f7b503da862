/*
 * Each frame copies the Target camera's position, rotation and field of view onto this
 * GameObject's Camera, so both render the same view.
 */
using UnityEngine;

public class DuplicateCamera : MonoBehaviour
{
    public Camera Target;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Camera sateliteCam = gameObject.GetComponent<Camera>();
        sateliteCam.transform.position = Target.transform.position;
        sateliteCam.transform.rotation = Target.transform.rotation;
        sateliteCam.fieldOfView = Target.fieldOfView;
    }
}
