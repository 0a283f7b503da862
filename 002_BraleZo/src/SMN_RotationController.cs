/*
 * Drives this object's Animator from the main camera's height. At start a camera above 20 units
 * triggers fxOff, and each frame afterwards checks the height, triggering startRotate the first
 * time it is above 20 and then disabling this component so it fires only once.
 */
using UnityEngine;
using BraleZo.ReversiD.Utils;

using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Skills;

public class SMN_RotationController : MonoBehaviour
{
    private Camera mainCam;

    // Use this for initialization
    void Start()
    {
        mainCam = CameraWork.Camera;
        if (mainCam.transform.position.y > 20.0f)
        {
            this.GetComponent<Animator>().SetTrigger("fxOff");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (mainCam.transform.position.y > 20.0f)
        {
            this.GetComponent<Animator>().SetTrigger("startRotate");
            // Disabling the component stops Update, so startRotate is not triggered again.
            this.enabled = false;
            return;
        }
    }
}
