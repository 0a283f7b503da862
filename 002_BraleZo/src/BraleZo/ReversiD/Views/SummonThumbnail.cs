/*
 * Shows a summon piece by giving a GameObject a MeshRenderer. Initialize picks the material from
 * the summon registry, or builds a plain one from the dummy shader. It then fades the piece in on
 * a per-instance copy of that material and switches back to the shared material when the fade
 * ends. SetTexture switches between that material and a static "question" material. Several
 * interface members do nothing here. Destroy clears the references that the tween callbacks check.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Common;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	public class SummonThumbnail : IGamePieceThumbnail
	{
		public GameObject gameObject{ get; private set; }
		private MeshRenderer renderer;
		/// <summary>
		/// This is shared by all instances and built once, from the material of whichever instance
		/// initializes first, with a copy of the question texture.
		/// </summary>
		private static Material _question;
		private Material _mat;
		/// <summary>
		/// The shared material is what shows once the fade is over. The temp copy is the one whose
		/// "_Transparent" value is animated, so the shared material is never changed.
		/// </summary>
		private Material _currentSharedMaterial, _currentTempMaterial;
		private static Shader dummyMaterialShader = Shader.Find ("Custom/Unlit_Trans_Both");

		public SummonThumbnail(GameObject go){
			gameObject = go;
			renderer = gameObject.AddComponent<MeshRenderer> ();

		}

		/// <summary>
		/// This reports false whatever the renderer's enabled state is.
		/// </summary>
		public bool IsHidden {
			get{return false;}
		}

		public void Reset()
		{
			Hide ();
		}

		public void SetParent(Transform t)
		{
			gameObject.transform.parent = t;
		}

		public void Initialize (string charaId, string charaUqId, int indexInAtlas, bool isPlayersPiece, int battleId)
		{
		}	

		public void Initialize (string charaId, Tribe tribe)
		{
			_mat = SummonsRegistory.GetPieceMaterial(charaId);
			if(_mat == null) _mat = new Material(dummyMaterialShader);

			if (_question == null) {
				_question = new Material (_mat);
				var tex = ResourceLoader.Load<Texture2D> (BattleEmbededResource.question);
				_question.mainTexture = UnityEngine.GameObject.Instantiate (tex) as Texture2D;
			}

			_currentSharedMaterial = _mat;
			_currentTempMaterial = GameObject.Instantiate (_mat) as Material;

			renderer.sharedMaterial = _currentTempMaterial;
			// The fade starts at 0 and the tween below raises "_Transparent" to 1 over 0.8 s.
			renderer.sharedMaterial.SetFloat("_Transparent", 0);
			ActivateRenderer ();
			SetTransform(new Vector3(0f, 0.12f, 0f),Quaternion.identity, new Vector3(2.0f, 2.0f, 2.0f), null);

			gameObject.layer = 14;
			Tween.Create (0, 1, 0.8f, 0, Easing.easeInOutExpo).OnUpdate ((v) => {
				if(renderer == null) return;
				// If the material was replaced mid-fade, for example by SetTexture, the fade
				// continues on the current temp copy.
				if(renderer.sharedMaterial != _currentTempMaterial) {
					renderer.sharedMaterial = _currentTempMaterial;
				}
				ActivateRenderer();
				_currentTempMaterial.SetFloat("_Transparent", v);
			}).OnComplete (() => {
				// Destroy nulls the renderer, so callbacks that fire after destruction do nothing.
				if(renderer == null) return;
				renderer.sharedMaterial = _currentSharedMaterial;
			}).Play ();
		}

		public void Sync(bool isInit)
		{
		}

		public void Hide()
		{
			DeActivateRenderer ();
		}

		public IEnumerator Back(SubstanceMode mode)
		{
			// The renderer is disabled as soon as Back is called. It comes back only when the
			// returned routine runs, 0.3 s after that.
			DeActivateRenderer();
			return Routine2.Then(
				0.3f,
				Routine2.Func(ActivateRenderer)
			);
		}

		private void DeActivateRenderer() { renderer.enabled = false; }
		private void ActivateRenderer(){ renderer.enabled = true; }

		public void SetTexture(Texture2D tex, Tribe tribe)
		{
			// A question mark is detected only by the texture name "question". The texture and
			// tribe are otherwise ignored, and the renderer is set straight to the shared material
			// with no fade.
			bool isQuestion = tex.name == "question";
			_currentSharedMaterial = isQuestion ? _question : _mat;
			_currentTempMaterial = GameObject.Instantiate (_currentSharedMaterial) as Material;
			renderer.sharedMaterial = _currentSharedMaterial;
		}
		
		public void SetTransform (Vector3 localPosition, Quaternion localRotation, Vector3 localScale, Transform parent)
		{
			gameObject.transform.localPosition = localPosition;
			gameObject.transform.localRotation = localRotation;
			gameObject.transform.localScale     = localScale;
			if (parent != null)
			{
				gameObject.transform.parent = parent;
			}
		}
		
		public void Destroy ()
		{
			GameObject.Destroy(gameObject);
			gameObject = null;
			renderer = null;
		}
	}
}
