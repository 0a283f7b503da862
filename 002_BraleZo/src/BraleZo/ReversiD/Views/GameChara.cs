/*
 * A pooled board-character view that shows a character image on a child "Plane" mesh, fades it in
 * and out through the shader floats "_Tm" and "_Transparent", and holds fireballs taken from a
 * pool to shoot later. Awake caches the plane, its mesh and material instance, and the child
 * particle system, and adds a disabled Billboard. Show and Hide return tween routines and keep
 * them in anim, so starting one stops the other. PrepareShoot must run before ShowFireBall or
 * Shoot. Line plays a timed combo-line effect between two characters.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
    public class GameChara : MonoBehaviour, ILayoutElement, IResetable
    {
        /// <summary>
        /// Child named "Plane" that carries the character image; Awake finds it.
        /// </summary>
        GameObject img;
        /// <summary>
        /// Used only by Vertices3DTo2D.
        /// </summary>
        Mesh mesh;
        /// <summary>
        /// Material instance that ResetShader, Show and Hide write to; SetTex(Material) replaces
        /// it.
        /// </summary>
        UnityEngine.Material charaMat;
        Billboard billboard;

        /// <summary>
        /// Last Show or Hide routine; StopAnim stops it so only one fade drives the shader at a
        /// time.
        /// </summary>
        private Routine2 anim;

        [SerializeField]
        public AnimationCurve AnimationCurve = new AnimationCurve();
        
        /// <summary>
        /// Stays null until PrepareShoot runs; while it is null, Hide also deactivates the object.
        /// </summary>
        List<FireBall> fireballs;

        public ParticleSystem Particle { get; private set; }

        /// <summary>
        /// The children must be named "Plane" and "Particle", or the lookups here fail.
        /// </summary>
        void Awake()
        {
            img = this.transform.FindChild("Plane").gameObject;
            mesh = img.GetComponent<MeshFilter>().mesh;
            charaMat = img.GetComponent<Renderer>().material;
            Particle = this.transform.FindChild("Particle").GetComponent<ParticleSystem>();

            // The billboard starts disabled. Only ValidateRotation in CAMERAZOOM mode turns it on,
            // and Hide and Reset turn it off.
            billboard = gameObject.AddComponent<Billboard>();
            billboard.Offset = Vector3.up * 3.0f;
            billboard.enabled = false;

            // Layer 15 is also the layer PrepareShoot gives each fireball.
            UnityUtils.SetLayer(this.gameObject, 15);
        }

        void OnDestroy()
        {
            gameObject.SetActive(false);

            // Reading Renderer.material created a per-renderer copy, so that copy is destroyed
            // here along with the objects.
            Destroy(img.GetComponent<Renderer>().material);
            Destroy(img);
            Destroy(gameObject);

            fireballs = null;

            // The Unity null check skips unregistering when the CameraWork singleton is already
            // gone.
            if (CameraWork.Instance)
            {
                CameraWork.Instance.UnRegisterLayoutObj(this);
            }
        }

        public void Reset()
        {
            // The animation stops first, so a running tween cannot write shader values again after
            // ResetShader zeroes them.
            StopAnim();
            ResetShader();
            this.billboard.enabled = false;

            gameObject.SetActive(false);
            img.GetComponent<Renderer>().material.mainTexture = null;

            fireballs = null;
        }

	/// <summary>
	/// Zeroes both floats, which is the same end state Hide tweens to.
	/// </summary>
	public void ResetShader()
	{
            charaMat.SetFloat("_Tm", 0f);
            charaMat.SetFloat("_Transparent", 0f);
	}

        public void ReturnToPool()
        {
            BattleObjectPool.CharaPool.Return(this);
        }

        public void PrepareShoot(int shootAmount)
        {
            // Takes shootAmount fireballs from the pool, parents them here and starts their
            // particles. For example, 3 gives indexes 0 to 2. A value of 0 gives an empty list,
            // not null. ToList runs the pool pulls once, right away.
            this.fireballs = Enumerable.Range(0, shootAmount).Select(i =>
            {
                var fireball = BattleObjectPool.FBPool.New();


                fireball.transform.parent = this.transform;
                fireball.transform.localRotation = Quaternion.identity;
                UnityUtils.SetLayer(fireball.gameObject, 15);
				

                ParticleManager.PlayParticle(fireball.gameObject.GetComponent<ParticleSystem>(), false);

                return fireball;
            }).ToList();
        }

        public override string ToString()
        {
            return string.Format("GameChara[{0}]", gameObject.name);
        }

        #region ILayoutElement

        /// <summary>
        /// Show sets this to true and Hide sets it to false.
        /// </summary>
        public bool ReqLayout { get; set; }
        public Dictionary<Vector3, Vector2> Vertices3DTo2D
        {
            get
            {
                // Each mesh vertex is moved into world space through the plane's transform.
                // Distinct removes shared vertices, since ToDictionary fails on a duplicate key.
                // With no parent, the result is empty.
                return transform.parent == null
                    ? new Dictionary<Vector3, Vector2>()
                    : mesh.vertices.Select(v => img.transform.TransformPoint(v)).Distinct().ToDictionary(
                        v => v,
                        v => UnityUtils.WorldToScreen(v, null)
                    );
            }
        }

        #endregion

        /// <summary>
        /// Checks the loader once per frame until it stops waiting, then puts the loaded texture on
        /// the plane.
        /// </summary>
        public IEnumerator SetTex(string charaID)
        {
            var wait = AssetBundleUtils.LoadChara(charaID, "512");

            while(wait.keepWaiting)
            {
                yield return null;
            }
            
            img.GetComponent<Renderer>().material.mainTexture = wait.GetAsset<Texture2D>();

        }

        public IEnumerator SetTex(UnityEngine.Material mat)
        {
            // Nothing happens until the routine runs. Reading .material after assigning the shared
            // material makes a per-renderer copy, so later shader writes leave the shared asset
            // alone.
            return Routine2.Func(() =>
            {
                img.GetComponent<Renderer>().sharedMaterial = mat;
                this.charaMat = img.GetComponent<Renderer>().material;
            });
          
        }

        public float Transparent
        {
            set
            {
                // A running Show or Hide tween writes this same property on each update.
                if (img.GetComponent<Renderer>().material.HasProperty("_Transparent"))
                {
                    img.GetComponent<Renderer>().material.SetFloat("_Transparent", value);
                }
                else
                {
                    Debug.LogWarning("current shader has no prop '_Transparent'");
                }
            }
        }

        /// <summary>
        /// The three assets load one after another, and each load is waited on before its object is
        /// made. The line runs from this character to dest, raised 0.5. The point effect sits at
        /// loc, raised 1, with a z scale of length/15 (a length of 30 gives 2). Circles are placed
        /// under both parents.
        /// </summary>
        public IEnumerator Line(Transform dest, Vector3 loc, Quaternion rot, float length, bool isPlayersTurn)
        {
            // 線を生成
            var wait = AssetBundleUtils.LoadBattleParticle("ComboLine", false);
            while (wait.keepWaiting)
            {
                yield return null;
            }

            var lineGo = UnityUtils.CreateParticle(wait.GetAsset<GameObject>(), 0);
            var lr = lineGo.GetComponent<LineRenderer>();
            lr.SetWidth(0.5f, 0.5f);
            lr.SetVertexCount(2);
            lr.SetPosition(0, transform.position + new Vector3(0f, 0.5f, 0f));
            lr.SetPosition(1, dest.position + new Vector3(0f, 0.5f, 0f));

            var wait2 = AssetBundleUtils.LoadBattleParticle("ComboLineFire", true);
            while (wait2.keepWaiting)
            {
                yield return null;
            }

            // 点を生成
            var pointGo = UnityUtils.CreateParticle(wait2.GetAsset<GameObject>(), 0);
            var pointGoTransform = pointGo.transform;
            pointGoTransform.position = loc + new Vector3(0f, 1f, 0f);
            pointGoTransform.localRotation = rot;
            pointGoTransform.localScale = new Vector3(0.1f, 1f, length / 15);
            var pointPs = pointGo.GetComponent<ParticleSystem>();
            

            // 円を生成
            var wait3 = AssetBundleUtils.LoadBattleParticle("ComboCircle", true);
            while (wait3.keepWaiting)
            {
                yield return null;
            }

            var from = UnityUtils.CreateParticle(wait3.GetAsset<GameObject>(), 0);
            from.transform.parent = transform.parent;
            from.transform.localPosition = new Vector3(0f, 1.092734f, 0f);

            var to = UnityUtils.CreateParticle(wait3.GetAsset<GameObject>(), 0);
            to.transform.parent = dest.parent;
            to.transform.localPosition = new Vector3(0f, 1.092734f, 0f);

            var timer = 0f;
            // The effect holds for 3 seconds on the player's turn and 2 seconds otherwise. The
            // line is then removed and the point's particles stop.
            while(timer < (isPlayersTurn ? 3f : 2f))
            {
                timer += Time.deltaTime;
                yield return null;
            }
            GameObject.Destroy(lineGo);
            

            // 点を消す
            pointPs.Stop();
            timer = 0f;
            // This short wait (1 second or 0.5 seconds) lets the stopped particles fade before
            // everything left is destroyed.
            while(timer < (isPlayersTurn ? 1f : 0.5f))
            {
                timer += Time.deltaTime;
                yield return null;
            }
            

            GameObject.Destroy(pointGo);
            GameObject.Destroy(from);
            GameObject.Destroy(to);
        }
        
        /// <summary>
        /// 画像を非表示にして、アイテムだけ表示
        /// </summary>
        public void ActiveOnlyFireBall()
        {
            // The root stays active so the child fireballs can still render while the image and
            // the particle are hidden.
            gameObject.SetActive(true);
            this.img.SetActive(false);
            this.Particle.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// ActiveOnlyFireBallの巻き戻し
        /// </summary>
        public void Revert_ActiveOnlyFireBall()
        {
            gameObject.SetActive(false);
            this.img.SetActive(true);
            this.Particle.gameObject.SetActive(true);
        }
        

        public void ShowFireBall(int index, bool withAnim)
        {
            // Calls before PrepareShoot are ignored, as are indexes past the end; with 3
            // fireballs, index 3 returns here.
            if (this.fireballs == null) { return; }
            if (this.fireballs.Count <= index){ return; } // 範囲外はブロック

            var fb = this.fireballs[index];
            fb.Show(withAnim);
        }

        public IEnumerator Shoot(int index, Vector3 dest, bool withStar, bool isSecret)
        {
            // Lazy waits to read fireballs[index] until the serial routine reaches that step. When
            // isSecret is set, the hidden object is turned on only for the length of the shot.
            return Routine.Serial(
            isSecret
                ? Routine2.Func(() =>
                {
                    this.gameObject.SetActive(true);
                })
                : Routine2.Empty(),
            Routine.Lazy(() => this.fireballs[index].Shoot(dest, withStar)),
            isSecret
                ? Routine2.Func(() =>
                {
                    this.gameObject.SetActive(false);
                })
                : Routine2.Empty());
        }

        public IEnumerator Show()
        {
            // Turns the object and component on before the tween, so the shader changes can be
            // seen.
            ReqLayout = true;
            this.enabled = true;
            gameObject.SetActive(true);
            StopAnim();
            // A linear 0.7-second tween; the curve reshapes its value for "_Tm" while
            // "_Transparent" stays at 1.
            anim = Tween.Create(0f, 1f, 0.7f, 0f, Easing.linear)
                .OnUpdate(v =>
                {
                    charaMat.SetFloat("_Tm", AnimationCurve.Evaluate(v));
                    charaMat.SetFloat("_Transparent", 1f);
                }).ToRoutine();
            return anim;
        }

        public IEnumerator Hide(bool disableAfterHidding = false)
        {
            ReqLayout = false;
            StopAnim();
            // A 0.4-second easeOutQuad fade that takes both floats from 1 to 0.
            anim = Tween.Create(1f, 0f, 0.4f, 0f, Easing.easeOutQuad)
                .OnUpdate(v =>
                {
                    charaMat.SetFloat("_Tm", v);
                    charaMat.SetFloat("_Transparent", v);
                })
                .OnComplete(delegate 
                {
                    this.enabled = false;
                    this.billboard.enabled = false;
                    // A character with prepared fireballs stays active after hiding unless the
                    // caller asks otherwise, so its fireballs can still be shown.
                    if (disableAfterHidding || this.fireballs == null)
                    {
                        gameObject.SetActive(false);
                    }
                })
                .ToRoutine();
            return anim;
        }

        #region Play

        void StopAnim()
        {
            if (anim != null) anim.Stop();
        }

        public void ShowParticles()
        {
            // Turns the component and object back on, since Hide may have turned them off.
            this.enabled = true;
            gameObject.SetActive(true);

            ParticleManager.PlayParticle(Particle, false);
        }

        public void ValidateRotation(SubstanceMode mode)
        {
            if (mode == SubstanceMode.NORMAL)
            {
                // In NORMAL mode the character faces a point 5 units below the camera; a camera at
                // (0,10,-10) gives a target of (0,5,-10). In every mode the plane's local position
                // goes back to zero.
                var p = Camera.main.transform.position;
                p.y -= 5;
                transform.LookAt(p);
            }
            else if(mode == SubstanceMode.CAMERAZOOM)	
			{
                billboard.enabled = true;
            }
            img.transform.localPosition = new Vector3(0f, 0f, 0f);
        }

        #endregion
    }

}
