/*
 * Holds one battle world as static state. Initialize builds it once, Show and Hide switch it on
 * and off, and DestroyWorld tears it down and clears the flag so that Initialize can build it
 * again. Show dereferences World and Scene without checks, so Initialize must run first.
 */
using BraleZo.ReversiD.Battles.Views;
using UnityEngine;
using BraleZo.ReversiD.Battles;

namespace BraleZo.ReversiD.Stages
{
    public static class WorldScene
    {
        public static bool IsInitialized{ get; set; }

        public static GameObject World {get; private set; }
        public static GameObject Scene {get; private set; }
        public static GameObject Wall {get; private set; }
        public static GameObject AreaBlocks {get; private set; }
        public static GameObject Lights {get; private set; }

        public static void Initialize()
        {
            if (IsInitialized)
            {
                return;
            }

            IsInitialized = true;

            World = new GameObject("World");

            // When a Battle object exists, both World and Scene are parented under it; otherwise
            // they stay at the root.
            var battle = GameObject.Find("Battle");
            if (battle != null)
            {
                World.transform.parent = battle.transform;
            }

            World.transform.rotation = Quaternion.Euler(new Vector3(270f, 180f, 0f));
            World.SetActive(false);

            Scene = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.WorldScene);
            Scene.name = "WorldScene";

            // GameObject.Find only returns active objects, so these lookups come before the scene
            // is deactivated.
            AreaBlocks = GameObject.Find("AreaBlocks");
            Lights = GameObject.Find("Lights");
            Wall = GameObject.Find("WorldWall");

            Scene.SetActive(false);
            if (battle != null)
            {
                Scene.transform.parent = battle.transform;
            }
        }

        public static void DestroyWorld()
        {
            // Wall, AreaBlocks and Lights are only cleared here, not destroyed.
            Object.Destroy(World);
            Object.Destroy(Scene);

            World = null;
            Scene = null;
            Wall = null;
            AreaBlocks = null;
            Lights = null;
            IsInitialized = false;

        }

        public static void Hide()
        {
            if (World != null)
            {
                World.SetActive(false);
            }

            if (Scene != null)
            {
                Scene.SetActive(false);
            }
        }


        public static void Show()
        {
            World.SetActive(true);
            Scene.SetActive(true);

            var t = Scene.transform;
            // Every direct child of the scene is activated, not just the scene root.
            for(int i=0;i<t.childCount;i++)
            {
                var child = t.GetChild(i).gameObject;
                child.SetActive( true );
            }

            // AreaBlocks is looked up by name again after activation, and each direct child that
            // has a Renderer gets it enabled.
            var transform = GameObject.Find("AreaBlocks").transform;
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i).gameObject;
                var renderer = child.GetComponent<Renderer>();
                if (renderer != null)
                {
                    renderer.enabled = true;
                }
            }
        }
    }
}
