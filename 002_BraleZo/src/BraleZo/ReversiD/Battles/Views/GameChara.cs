/*
 * A pooled battle character view made of a child "Plane" image mesh, a child particle system and a
 * list of pooled fireballs. Awake caches these children and the renderer's material and adds a
 * disabled Billboard. Show and Hide tween the shader properties _Tm and _Transparent through one
 * tracked routine, and StopAnim cancels the running one before a new one starts. PrepareShoot
 * fills the fireball list, and ShowFireBall and Shoot then index into it. Reset clears the tween,
 * the shader values, the texture and the list, and the object exposes screen positions of its
 * image corners for layout.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Battles.Views
{
    public class GameChara : MonoBehaviour, ILayoutElement, IResetable
	{
        GameObject img;

        Mesh mesh;
        Material charaMat;
        public ParticleSystem Particle { get; private set; }

        Billboard billboard;

        /// <summary>
        /// The tween from the latest Show or Hide, kept so StopAnim can end it before another tween
        /// writes the same shader properties.
        /// </summary>
        Routine2 anim;

        /// <summary>
        /// Stays null until PrepareShoot runs. Hide deactivates the whole object only when this is
        /// null, so a character holding fireballs stays active for them.
        /// </summary>
        List<FireBall> fireballs;

        [SerializeField]
        public AnimationCurve AnimationCurve = new AnimationCurve();

        void Awake() {
            img = transform.FindChild("Plane").gameObject;
            mesh = img.GetComponent<MeshFilter>().mesh;
            charaMat = img.GetComponent<Renderer>().material;
            Particle = transform.FindChild("Particle").GetComponent<ParticleSystem>();
            billboard = gameObject.AddComponent<Billboard>();
            // Offset three units up; the billboard stays off until ValidateRotation is called with
            // CAMERAZOOM.
            billboard.Offset = Vector3.up * 3;
            billboard.enabled = false;
            gameObject.SetLayer(UnityLayer.CharaTarget);
        }

        void OnDestroy() {
            gameObject.SetActive(false);
            // Renderer.material hands back a per-renderer copy, so that copy is destroyed here
            // along with the image.
            Destroy(img.GetComponent<Renderer>().material);
            Destroy(img);
            Destroy(gameObject);
            fireballs = null;
            // Skips unregistering when no CameraWork instance exists.
            if (CameraWork.Instance)
            {
                CameraWork.Instance.UnRegisterLayoutObj(this);
            }
        }

        public void Reset() {
            StopAnim();
            ResetShader();
            billboard.enabled = false;
            gameObject.SetActive(false);
            img.GetComponent<Renderer>().material.mainTexture = null;
            fireballs = null;
        }

        public void ResetShader()
        {
            charaMat.SetFloat("_Tm", 0);
            charaMat.SetFloat("_Transparent", 0);
        }

        public void ReturnToPool() {
            BattleObjectPool.CharaPool.Return(this);
        }

        /// <summary>
        /// Builds one pooled fireball per shot under this transform, with its rotation reset and
        /// its particles playing. With shootAmount 0 the list is empty but not null, so Hide leaves
        /// the object active.
        /// </summary>
        public void PrepareShoot(int shootAmount) {
            fireballs = Enumerable.Range(0, shootAmount)
                .Select(i => {
                    var fireball = BattleObjectPool.FBPool.New();
                    fireball.transform.parent = transform;
                    fireball.transform.localRotation = Quaternion.identity;
                    fireball.gameObject.SetLayer(UnityLayer.CharaTarget);
                    ParticleManager.PlayParticle(fireball.gameObject.GetComponent<ParticleSystem>());
                    return fireball;
                }).ToList();
        }

        public override string ToString() {
            return string.Format("GameChara[{0}]", gameObject.name);
        }

        #region ILayoutElement

        public bool ReqLayout { get; set; }

        /// <summary>
        /// Every corner of the image mesh goes to world space and then to screen space. Distinct
        /// drops repeated world points, because ToDictionary throws on duplicate keys. An
        /// unparented character returns an empty map.
        /// </summary>
        public Dictionary<Vector3, Vector2> Vertices3DTo2D {
            get {
                if (transform.parent == null) {
                    return new Dictionary<Vector3, Vector2>();
                }
                return mesh.vertices
                    .Select(v => img.transform.TransformPoint(v))
                    .Distinct()
                    .ToDictionary(v => v, v => v.WorldToScreen());
            }
        }
        #endregion

        /// <summary>
        /// Waits for the 512-size bundle to finish loading before putting its texture on the image
        /// material.
        /// </summary>
        public IEnumerator SetTex(string charaID) {
            var loadAsset = AssetBundleUtils.LoadChara(charaID, AssetBundleSize.Size512);
            yield return loadAsset;
            img.GetComponent<Renderer>().material.mainTexture = loadAsset.GetAsset<Texture2D>();
        }

        /// <summary>
        /// Assigns the shared material and then reads .material, which makes a per-renderer copy.
        /// That keeps later shader writes in Show and Hide off the shared asset.
        /// </summary>
        public IEnumerator SetTex(Material mat) {
            return Routine2.Func(() => {
                img.GetComponent<Renderer>().sharedMaterial = mat;
                charaMat = img.GetComponent<Renderer>().material;
            });
        }

        public float Transparent {
            set {
                // Shaders without the property only log a warning, so the call never throws.
                if (img.GetComponent<Renderer>().material.HasProperty("_Transparent")) {
                    img.GetComponent<Renderer>().material.SetFloat("_Transparent", value);
                } else {
                    Debug.LogWarning("current shader has no prop '_Transparent'");
                }
            }
        }

        /// <summary>
        /// Draws a line between this character and dest, both 0.5 units up. A fire effect at loc
        /// has its z scale set to length/15, so length 30 gives 2. Circles go at a fixed height
        /// under both parents. On the player's turn the line lasts 3 seconds and the rest 1 more;
        /// otherwise 2 and 0.5.
        /// </summary>
        public IEnumerator Line(Transform dest, Vector3 loc, Quaternion rot, float length, bool isPlayersTurn) {
            var linePrefab = BattleEmbededResourceLoader.Load<GameObject>(BattleEmbededResource.ComboLine);
            var line = linePrefab.CreateParticle(0, 0f);
            var lineR = line.GetComponent<LineRenderer>();
            lineR.SetWidth(.5f, .5f);
            lineR.SetVertexCount(2);
            lineR.SetPosition(0, transform.position + new Vector3(0, .5f, 0));
            lineR.SetPosition(1, dest.position + new Vector3(0, .5f, 0));
            var lineFirePrefab = BattleEmbededResourceLoader.Load<GameObject>(BattleEmbededResource.ComboLineFire);
            var line_fire = lineFirePrefab.CreateParticle(0, 0f);
            var lineFireTf = line_fire.transform;
            lineFireTf.position = loc + new Vector3(0, 1f, 0);
            lineFireTf.localRotation = rot;
            lineFireTf.localScale = new Vector3(.1f, 1f, length / 15f);
            var lineP = line_fire.GetComponent<ParticleSystem>();

            var circlePrefab = BattleEmbededResourceLoader.Load<GameObject>(BattleEmbededResource.ComboCircle);
            var circle1 = circlePrefab.CreateParticle(0, 0f);
            circle1.transform.parent = transform.parent;
            circle1.transform.localPosition = new Vector3(0, 1.092734f, 0);

            var circle2 = circlePrefab.CreateParticle(0, 0f);
            circle2.transform.parent = dest.parent;
            circle2.transform.localPosition = new Vector3(0, 1.092734f, 0);

            float accum = 0f;
            // Adds up frame time each frame until the turn's limit is reached.
            while (accum < (isPlayersTurn ? 3f : 2f)) {
                yield return null;
                accum += Time.deltaTime;
            }
            Destroy(line);
            // Emission stops here, and the second wait lets live particles finish before their
            // objects are destroyed.
            lineP.Stop();

            accum = 0f;
            while (accum < (isPlayersTurn ? 1f : .5f)) {
                yield return null;
                accum += Time.deltaTime;
            }
            Destroy(line_fire);
            Destroy(circle1);
            Destroy(circle2);
        }

        /// <summary>
        /// Keeps the object active so the child fireballs render, but hides the image and the
        /// character particles.
        /// </summary>
        public void ActiveOnlyFireBall() {
            gameObject.SetActive(true);
            img.SetActive(false);
            Particle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Restores the image and particles but leaves the object inactive.
        /// </summary>
        public void Revert_ActiveOnlyFireBall() {
            gameObject.SetActive(false);
            img.SetActive(true);
            Particle.gameObject.SetActive(true);
        }

        public void ShowFireBall(int index, bool withAnim) {
            if (fireballs == null) {
                return;
            }

            // A missing list or an index past the end is ignored without error.
            if (fireballs.Count <= index) {
                return;
            }
            var fb = fireballs[index];
            fb.Show(withAnim);
        }

        /// <summary>
        /// Lazy defers the list lookup until that step runs. For a secret shot the object is active
        /// only for the duration of the shot.
        /// </summary>
        public IEnumerator Shoot(int index, Vector3 dest, bool withStar, bool isSecret) {
            return Routine.Serial(
                isSecret ? Routine2.Func(() => gameObject.SetActive(true)) : Routine2.Empty(),
                Routine.Lazy(() => fireballs[index].Shoot(dest, withStar)),
                isSecret ? Routine2.Func(() => gameObject.SetActive(false)) : Routine2.Empty()
            );
        }

        public IEnumerator Show() {
            ReqLayout = true;
            enabled = true;
            img.SetActive(true);
            gameObject.SetActive(true);
            StopAnim();
            // Runs 0 to 1 over 0.7 seconds, and AnimationCurve reshapes the value for _Tm while
            // _Transparent is held at 1.
            anim = Tween.Create(0f, 1f, .7f, 0f, Easing.linear).OnUpdate(v => {
                charaMat.SetFloat("_Tm", AnimationCurve.Evaluate(v));
                charaMat.SetFloat("_Transparent", 1);
            }).ToRoutine();
            return anim;
        }

		public IEnumerator Hide(bool disableAfterHidding = false) {
			ReqLayout = false;
            StopAnim();
			// Runs 1 to 0 over 0.4 seconds on both properties. On completion it disables the
			// component, the billboard and the image.
			anim = Tween.Create(1f, 0f, .4f, 0f).OnUpdate(v => {
				charaMat.SetFloat("_Tm", v);
                charaMat.SetFloat("_Transparent", v);
			}).OnComplete(() => {
				enabled = false;
                billboard.enabled = false;
				img.SetActive(false);
                if (disableAfterHidding || fireballs == null) {
                    gameObject.SetActive(false);
                }
			}).ToRoutine();
			return anim;
		}

        void StopAnim() {
            if (anim != null) {
                anim.Stop();
            }
        }

        public IEnumerator ShowParticles() {
            // Plays the character particles, then deactivates their object after 5 seconds.
            return Routine2.Serial(
                Routine2.Func(() => {
                    enabled = true;
                    gameObject.SetActive(true);
                    ParticleManager.PlayParticle(Particle);
                }),
                Routine2.Then(5f,
                    Routine2.Func(() => Particle.gameObject.SetActive(false))
                ).EndTime(0)
            );
        }

        public void ValidateRotation(SubstanceMode mode)
        {
            // In BOARD mode the character turns toward a point 5 units below the camera. In
            // CAMERAZOOM mode the billboard takes over facing instead. In both cases the image is
            // re-centred.
            if (mode == SubstanceMode.BOARD)
            {
                var pos = Camera.main.transform.position;
                pos.y -= 5;
                this.transform.LookAt(pos);
            }
            else if (mode == SubstanceMode.CAMERAZOOM)
            {
                this.billboard.enabled = true;
            }
            this.img.transform.localPosition = new Vector3(0, 0, 0);
        }
	}
}
