/*
 * Keeps a Unity GameObject over a display-tree object. Each frame it maps Target's x/y through its
 * parent's localToGlobal to a screen point, then to a world position through the camera found as
 * "OVLP Camera". On destroy it removes itself from AuraDisplay.allAuras.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using pumpkin.display;

namespace BraleZo.ReversiD.Views
{
    public class AuraLocationSync : MonoBehaviour
    {
        public DisplayObject Target { get; set; }

        Camera cam;
        Vector2 screen;
        Vector3 loc;

        void Awake()
        {
            // Only with exactly two children does the second one (index 1) get a RotZ2 with Val
            // -0.2; any other child count leaves the children untouched.
            if(transform.childCount == 2)
            {
                GameObject Effect = gameObject.transform.GetChild(1).gameObject;
                RotZ2      RotZ   = Effect.AddComponent<RotZ2>();
                RotZ.Val = -0.2f;
            }
        }

        void Start()
        {
            GameObject cam_object = GameObject.Find("OVLP Camera");
            // With no object of that name, cam stays null and Update returns early every frame.
            if(cam_object == null) return;
            
            cam = cam_object.GetComponent<Camera>();
        }
        
        void Update()
        {
            if(Target == null)      return; 
            if(Target.parent == null) return; 
            if(cam == null)        return; 

            screen   = new Vector2(Target.x, Target.y);
            // Target's x/y are in its parent's coordinates, so the parent converts them to global
            // ones before ScreenToWorld maps them through cam.
            screen   = Target.parent.localToGlobal(screen);
            loc      = UnityUtils.ScreenToWorld(screen, cam);
            transform.position = loc;
        }
        
        void OnDestroy()
        {
            if(AuraDisplay.allAuras.Contains(this)) AuraDisplay.allAuras.Remove(this);
            GameObject.Destroy(gameObject);
        }
    }
}
