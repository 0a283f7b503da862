/*
 * Runs a two-stage penetrate effect held in static fields. Create loads the PEN_EFFECT bundle
 * asset, instantiates it, caches its ripple and shock-wave children and attaches it to the overlay
 * camera at a display object. ChangeToShockWave then swaps the ripple for a shock wave aimed by
 * the direction stored in Create, and calls Destroy once it has played. Create must finish before
 * ChangeToShockWave is called, and the fields describe one effect at a time.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Presentations {
    
    public static class PenetrateEffect {
        private static GameObject effect;
        private static GameObject ripple;
        private static GameObject shockwave;
        private static ParticleSystem shockwave_internal1;
        private static ParticleSystem shockwave_internal2;
        /// <summary>
        /// Set by Create and read when the shock wave is aimed.
        /// </summary>
        private static bool directionToEnemy;

        /// <summary>
        /// Destroying the root removes its children too, so only the root is destroyed before every
        /// reference is cleared.
        /// </summary>
        public static void Destroy() {
            if (PenetrateEffect.effect != null) {
                GameObject.Destroy(PenetrateEffect.effect);
            }
            PenetrateEffect.effect = null;
            PenetrateEffect.ripple = null;
            PenetrateEffect.shockwave = null;
            PenetrateEffect.shockwave_internal1 = null;
            PenetrateEffect.shockwave_internal2 = null;
        }

        /// <summary>
        /// Coroutine that waits for the bundle load and logs and stops if no asset came back. It
        /// then looks up children by name, so the prefab must contain NumberFX_Ripple,
        /// ShockWave/ShockWave and ShockWave/ShockWave/Trail.
        /// </summary>
        public static IEnumerator Create(DisplayObject disp, bool toEnemy) {

            PenetrateEffect.directionToEnemy = toEnemy;

            var op = AssetBundleUtils.LoadBattleParticle("PEN_EFFECT", true);
            while (op.keepWaiting) {
                yield return null;
            }

            var asset = op.GetAsset<GameObject>();
            if (asset == null) {
                Debug.LogError("PEN_SC1_NumberFXの生成に失敗");
                yield break;
            }

            PenetrateEffect.effect = GameObject.Instantiate(asset) as GameObject;
            PenetrateEffect.ripple = PenetrateEffect.effect.transform.FindChild("NumberFX_Ripple").gameObject;
            PenetrateEffect.shockwave = PenetrateEffect.effect.transform.FindChild("ShockWave").gameObject;
            PenetrateEffect.shockwave_internal1 = PenetrateEffect.shockwave.transform.FindChild("ShockWave").GetComponent<ParticleSystem>();
            PenetrateEffect.shockwave_internal2 = PenetrateEffect.shockwave.transform.FindChild("ShockWave").transform.FindChild("Trail").GetComponent<ParticleSystem>();

            OverlayParticlesCamera.AddGameObject(PenetrateEffect.effect, disp);
        }

        /// <summary>
        /// Checks effect when called, not when the delayed step runs. After 0.25 seconds it
        /// destroys the ripple, shows the shock wave, removes SyncLocation3D from the root, drops
        /// the wave to y 0, aims it and plays a sound. Destroy removes everything 2.0 seconds
        /// later.
        /// </summary>
        public static IEnumerator ChangeToShockWave() {
            if (PenetrateEffect.effect == null) {
                Debug.LogError("there's no penetrate effect.");
                return Routine2.Empty();
            }

            return Routine2.Then(0.25f, Routine2.Func(() => {
                GameObject.Destroy(PenetrateEffect.ripple);
                PenetrateEffect.ripple = null;

                PenetrateEffect.shockwave.SetActive(true);
                var syncLocation3D = PenetrateEffect.effect.GetComponent<SyncLocation3D>();
                GameObject.Destroy(syncLocation3D);

                var pos = PenetrateEffect.shockwave.transform.position;
                pos.y = 0;
                PenetrateEffect.shockwave.transform.position = pos;

                // startRotation is in radians and angle in degrees. Toward the enemy, -π/2 gives
                // angle 0; otherwise π/2 gives 180, so the wave is turned by 0 or -180 degrees
                // around Z.
                var startRotation = PenetrateEffect.directionToEnemy ? -Mathf.PI / 2 : Mathf.PI / 2;
                var angle = (startRotation / Mathf.PI) * 180 + 90;

                PenetrateEffect.shockwave.transform.localEulerAngles = new Vector3(0, 0, -angle);
                PenetrateEffect.shockwave_internal1.startRotation = startRotation;
                PenetrateEffect.shockwave_internal2.startRotation = startRotation;

                AudioManager.PlayAudioEvent("sfx_btl040", false);
            }), Routine2.Wait(2.0f), Routine2.Func(PenetrateEffect.Destroy));
        }
    }

}
