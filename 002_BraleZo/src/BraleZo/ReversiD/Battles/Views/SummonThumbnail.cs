/*
 * Drives the board piece for a summon: a mesh renderer added to the given GameObject, with its
 * material taken from the summon registry. Initialize fades the piece in through a per-instance
 * copy of the material, then swaps back to the shared material so the fade never changes it.
 * SetTexture switches between the summon material and a question-mark material shared by all
 * instances. Hiding and Back only toggle the renderer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Views
{
    public class SummonThumbnail : IGamePieceThumbnail
    {
        public GameObject gameObject { get; private set; }
        private MeshRenderer renderer;

        public SummonThumbnail(GameObject go)
        {
            gameObject = go;
            // The renderer is added here rather than looked up on the GameObject.
            renderer = gameObject.AddComponent<MeshRenderer>();
        }

        public bool IsHidden
        {
            get { return false; }
        }

        public void Reset()
        {
            Hide();
        }

        public void SetParent(Transform t)
        {
            gameObject.transform.parent = t;
        }

        public void Initialize(string charaId, string charaUqId, bool isPlayersPiece)
        {
            // 実装しない
        }

        public void Initialize(string charaId, BraleZo.ReversiD.Common.Tribe tribe)
        {
            _mat = SummonsRegistory.GetPieceMaterial(charaId);
            // Without a registry material, the piece falls back to a plain material on the
            // transparent unlit shader.
            if (_mat == null) _mat = new Material(dummyMaterialShader);
            // The question material is static and built once, by copying the first material seen
            // and swapping in the question texture; later pieces reuse it.
            if (_question == null)
            {
                _question = new Material(_mat);
                _question.mainTexture = (Texture)Object.Instantiate(BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.question));
            }

            _currentSharedMaterial = _mat;
            // The fade animates this copy's _Transparent value from 0 to 1, leaving the shared
            // material untouched.
            _currentTempMaterial = (Material)Object.Instantiate(_mat);
            renderer.sharedMaterial = _currentTempMaterial;
            renderer.sharedMaterial.SetFloat("_Transparent", 0);

            ActivateRenderer();
            SetTransform(
                new Vector3(0, 0.12f, 0),
                Quaternion.identity,
                new Vector3(2.0f, 2.0f, 2.0f),
                null
                );
            gameObject.layer = 14;// BATTLE_OVERLAY

            //コマを出すためのトゥイーン.本体のTextureマテリアルはいじらない
            Tween.Create(0, 1, 0.8f, 0, Easing.easeInOutExpo)
            .OnUpdate(v =>
            {
                // The renderer is null after Destroy, so a fade still running stops touching the
                // piece.
                if (renderer == null) return;
                if (renderer.sharedMaterial != _currentTempMaterial) renderer.sharedMaterial = _currentTempMaterial; 
                ActivateRenderer();
                _currentTempMaterial.SetFloat("_Transparent", v);
            }).OnComplete(() => { if (renderer == null) return; renderer.sharedMaterial = _currentSharedMaterial; }).Play();
        }

        public void Sync(bool isInit)
        {
            // 同期しない
        }

        public void Hide()
        {
            DeActivateRenderer();
        }

        public IEnumerator Back(SubstanceMode mode)
        {
            DeActivateRenderer();
            // The renderer is switched back on by the returned routine after 0.3, so the piece
            // comes back only if the caller runs it.
            return Routine2.Then(0.3f,
                Routine2.Func(ActivateRenderer)
                );
        }

        private void DeActivateRenderer()
        {
            renderer.enabled = false;
        }

        private void ActivateRenderer()
        {
            renderer.enabled = true;
        }

        #region class/property/method

        private static Shader dummyMaterialShader = Shader.Find("Custom/Unlit_Trans_Both");
        private static Material _question = null; //はてなコマ用
        private Material _mat;
        private Material _currentSharedMaterial, _currentTempMaterial;

        public void SetTexture(Texture2D tex, Tribe tribe)
        {
            // Only the texture name picks the material: a texture named question selects the
            // shared question material, and any other texture selects the summon's own.
            bool isQuestion = tex.name == "question";
            _currentSharedMaterial = isQuestion ? _question : _mat;
            // A fresh temporary copy is made for later fades, while the renderer shows the shared
            // material directly.
            _currentTempMaterial = (Material)Object.Instantiate(_currentSharedMaterial);
            renderer.sharedMaterial = _currentSharedMaterial;
        }

        public void SetTransform(Vector3 localPosition, Quaternion localRotation, Vector3 localScale, Transform parent)
        {
            gameObject.transform.localPosition = localPosition;
            gameObject.transform.localRotation = localRotation;
            gameObject.transform.localScale = localScale;

            if (parent != null)
            {
                gameObject.transform.parent = parent;
            }
        }

        public void Destroy()
        {
            Object.Destroy(gameObject);
            // Clearing these references lets the fade callbacks detect destruction through the
            // null renderer.
            gameObject = null;
            renderer = null;
        }
        #endregion
    }
}
