/*
 * Runs a two-stage penetrate effect held entirely in static fields. Create loads the effect, hands
 * it to OverlayParticlesCamera with a display object and remembers the direction;
 * ChangeToShockWave later swaps the ripple for a rotated shockwave and tears everything down.
 * Create's coroutine must finish before ChangeToShockWave is called, and only one effect exists at
 * a time because all calls share the fields.
 */
using pumpkin.display;
using UnityEngine;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.AssetBundles;
using Routine2 = BraleZo.ReversiD.Utils.Routine2;

namespace BraleZo.ReversiD.Battles.Presentations
{
    public static class PenetrateEffect
    {
        private static GameObject effect;
        private static GameObject ripple;
        private static GameObject shockwave;
        private static ParticleSystem shockwave_internal1;
        private static ParticleSystem shockwave_internal2;
        private static bool directionToEnemy;

        /// <summary>
        /// Destroying the root also removes the ripple and shockwave children, so only the
        /// references need resetting; with no effect it just clears them.
        /// </summary>
        public static void Destroy()
        {
            if (effect != null)
            {
                Object.Destroy(effect);
            }

            effect = null;
            ripple = null;
            shockwave = null;
            shockwave_internal1 = null;
            shockwave_internal2 = null;
        }

        public static IEnumerator Create(DisplayObject disp, bool toEnemy)
        {
            directionToEnemy = toEnemy;

            var loader = AssetBundleUtils.LoadBattleParticle("PEN_EFFECT", true);
            while (loader.keepWaiting)
            {
                yield return null;
            }

            var obj = loader.GetAsset<GameObject>();
            // A missing asset leaves effect null, which makes a later ChangeToShockWave log an
            // error and do nothing.
            if (obj == null)
            {
                UnityEngine.Debug.LogError("PEN_SC1_NumberFXの生成に失敗");
                yield break;
            }

            effect = Object.Instantiate(obj);
            // Children are found by name, so the prefab needs NumberFX_Ripple and ShockWave, with
            // a ShockWave child under ShockWave holding a Trail.
            ripple = effect.transform.FindChild("NumberFX_Ripple").gameObject;
            shockwave = effect.transform.FindChild("ShockWave").gameObject;
            shockwave_internal1 = shockwave.transform.FindChild("ShockWave").GetComponent<ParticleSystem>();
            shockwave_internal2 = shockwave.transform.FindChild("ShockWave").transform.FindChild("Trail").GetComponent<ParticleSystem>();
            OverlayParticlesCamera.AddGameObject(effect, disp);
        }

        public static IEnumerator ChangeToShockWave()
        {
            // This method is not an iterator, so the null check runs when it is called, not when
            // the returned routine starts.
            if (effect == null)
            {
                UnityEngine.Debug.LogError("there's no penetrate effect.");
                return Routine2.Empty();
            }

            // 浮遊表現終了頃に爆発させる
            return Routine2.Then(
                0.25f,
                Routine2.Func(
                    () =>
                    {
                        Object.Destroy(ripple);
                        ripple = null;
                        shockwave.SetActive(true);
                        var sync = effect.GetComponent<SyncLocation3D>();
                        Object.Destroy(sync);

                        var loc = shockwave.transform.position;
                        loc.y = 0; // 爆発地点を映像平面に沿わせる
                        shockwave.transform.position = loc;

                        // Toward the enemy, -π/2 gives deg = -90 + 90 = 0 and a z rotation of 0;
                        // otherwise π/2 gives deg = 180 and a z rotation of -180. startRotation
                        // takes the radian value directly.
                        var angle = directionToEnemy ? -Mathf.PI * 0.5f : Mathf.PI * 0.5f;
                        var deg = (angle / Mathf.PI) * 180f + 90;

                        // emitterの行列回転は正の値を右回りでz＋90度) が行列回転値と一致しないため、符号を反転
                        shockwave.transform.localEulerAngles = new Vector3(0, 0, -deg);
                        shockwave_internal1.startRotation = angle;
                        shockwave_internal2.startRotation = angle;
                        AudioManager.PlayAudioEvent("sfx_btl040");
                    }
                )
                , Routine2.Wait(2f)
                , Routine2.Func(Destroy)
            );
        }
    }
}
