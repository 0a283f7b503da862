/*
 * Shows a gold or star reward panel built from named "item", "title" and "desc" sub-clips. The
 * panel goes onto the "2D Camera Front" stage when that object exists, and onto the overlay layer
 * otherwise. Show zooms the item in and spawns a particle effect at its screen position, then
 * zooms the title and description in with a stagger. Remove fades all three and calls Destroy,
 * which detaches the panel and deletes the particle. front2D and particleObject are static, so
 * they are shared across every instance.
 */
using System.Collections;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Presentations;

namespace BraleZo.ReversiD.Tutorial.Views
{

    public class RewardDisplay : DisplayObjectContainer
    {
        public enum Type
        {
            GOLD,
            STAR
        }

        internal MovieClip asset;
        private MovieClip title;
        private MovieClip desc;
        private MovieClip item;
        private const float DELAY = 0.2f;
        /// <summary>
        /// Static, so it is set by whichever Create last found the front camera, and every Destroy
        /// consults it.
        /// </summary>
        private static MovieClipOverlayCameraBehaviour front2D;
        /// <summary>
        /// Static, so only one reward particle exists at a time across all instances.
        /// </summary>
        private static GameObject particleObject;

        private RewardDisplay(MovieClip mc)
        {
            asset = mc;
            addChild(asset);

            title = asset.getChildByName("title") as MovieClip ;
            desc = asset.getChildByName("desc") as MovieClip;
            item = asset.getChildByName("item") as MovieClip;

            // Starts the three parts at zero scale so ZoomUp in Show can grow them from nothing.
            // The asset must contain all three named children.
            item.scaleX = item.scaleY = desc.scaleX = desc.scaleY = title.scaleX = title.scaleY = 0;
        }

        public static RewardDisplay Create(Type type)
        {
            var file = 
                type == Type.GOLD ? 
                LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "reward_gold_001") 
                : LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "reward_star");

            // Any type other than GOLD uses the star clip.
            var r = new RewardDisplay(file);
            var obj = GameObject.Find("2D Camera Front");
            if (obj != null)
            {
                front2D = GameObject.Find("2D Camera Front").GetComponent<MovieClipOverlayCameraBehaviour>();
                // On the front-camera stage the panel is scaled by the shared fluid scale and
                // inserted at index 0, beneath that stage's existing children.
                r.scaleY = r.scaleX = UniSWFUtils.fluidScale;
                front2D.stage.addChildAt(r, 0);
            }
            else
            {
                UniSWFUtils.AddToDisplayList(r, true, Layer.OVERLAY);
            }
            
            return r;
        }

        public IEnumerator Show()
        {
            // All branches start together, so the item and particle appear at once, the title at
            // 0.2 s and the description at 0.4 s.
            return Routine2.Parallel(
                BasicAnimation.ZoomUp(item, 0f),
                Routine2.Func(() => { ShowParticle(); }),
                Routine2.Then(DELAY, BasicAnimation.ZoomUp(title, 0f)),
                Routine2.Then(DELAY*2, BasicAnimation.ZoomUp(desc, 0f))
            );
        }

        public IEnumerator Remove()
        {
            return Routine2.Serial(
                Routine2.Parallel(
                    Tween.Create(1, 0, 0.4f, 0f, Easing.easeInOutExpo).OnUpdate((float v) =>
                    {
                        item.alpha = title.alpha = desc.alpha = v;
                    }).ToRoutine()
                ),
                Routine2.Func(Destroy)
            );
        }

        public void Destroy()
        {
            // Removes from the front stage if any instance ever found that camera, otherwise from
            // the overlay layer.
            if (front2D != null)
            {
                front2D.stage.removeChild(this);
            }
            else
            {
                UniSWFUtils.RemoveFromDisplayList(this);
            }
            RemoveParticle();
        }

        public void ShowParticle()
        {
            // Replaces any earlier particle so a second Show does not leave a stray effect.
            if (particleObject != null) { Object.Destroy(particleObject); }

            var prefab = Resources.Load<GameObject>("Particles/PowerUpAndEvolution/Get_A");
            particleObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
            UnityUtils.SetLayer(particleObject, 11);

            // Prefers the named back camera and falls back to Camera.main when it is missing or
            // has no Camera.
            var cameraObject = GameObject.Find("OtherCam/Main3DBackCamera");
            var camera = cameraObject != null ? cameraObject.GetComponent<Camera>() : null;
            if (camera == null) { camera = Camera.main; }
            particleObject.transform.rotation = Quaternion.LookRotation(camera.transform.position);
            particleObject.transform.Rotate(Vector3.left * 90);
            // Converts the item's position into global stage coordinates with y negated, then
            // places the particle 10 units in front of the camera at that screen point.
            var vec2 = item.parent.localToGlobal(new Vector2(item.x, -item.y));
            particleObject.transform.position = camera.ScreenToWorldPoint(new Vector3(vec2.x, vec2.y, 10));
        }

        public void RemoveParticle()
        {
            if (particleObject != null) { Object.Destroy(particleObject); }
        }
    }
}
