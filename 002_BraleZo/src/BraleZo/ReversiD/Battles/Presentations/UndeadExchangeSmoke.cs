/*
 * Create is a coroutine that waits for the UNDEADSMOKE battle particle to load, instantiates it
 * with a two-second LifeTime and attaches it to the overlay particle camera over the given display
 * object. The component itself eases its local x toward a fifth of the overlay camera's
 * orthographic size, on the side given by Direction, and destroys its object after two seconds.
 */
using System.Collections;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Presentations {
    public class UndeadExchangeSmoke : MonoBehaviour {
        public float rangeX;
        public float Direction = 1;
        public float Speed = 0.1f;

        public static IEnumerator Create(pumpkin.display.DisplayObject targetDisp) {
            var load = BraleZo.ReversiD.AssetBundles.AssetBundleUtils
                .LoadBattleParticle("UNDEADSMOKE");
			while (load.keepWaiting) {
				yield return null;
			}
            // 演出をInstantiate
			var prefab = load.GetAsset<GameObject>();
			var particle = GameObject.Instantiate(prefab) as GameObject;
			var lifeTime = particle.AddComponent<LifeTime>();
			lifeTime.Time = 2f;
            BraleZo.ReversiD.Presentations.OverlayParticlesCamera.AddGameObject(particle, targetDisp);
        }

        void Start() {
            rangeX = BraleZo.ReversiD.Presentations.OverlayParticlesCamera.OVLParticleCam.orthographicSize * 0.2f;

            Destroy(this.gameObject, 2f);
        }

        void Update() {
            var pos = this.transform.localPosition;
            var ran = rangeX * this.Direction;
            // Each frame closes Speed of the remaining gap: with Speed 0.1, target 1 and x 0, x
            // goes 0.1, then 0.19, approaching 1.
            var s = ran - pos.x;
            
            pos.x = pos.x + s * Speed;
            this.transform.localPosition = pos;
        }
    }
}
