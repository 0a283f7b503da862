/*
 * Initializes asset bundles, waits for a Fire1 press, then preloads bundles while a label shows
 * the current stage and a slider tracks progress. Start is a coroutine that runs these stages in
 * order. Preload reports through OnProgress and OnFailure.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Dev
{
	public class PreloadTest : MonoBehaviour
	{
		[SerializeField]
		private Text m_Text = null;
		[SerializeField]
		private Slider m_Slider = null;

		private IEnumerator Start()
		{
			// 初期化
			m_Text.text = "AssetBundleの初期化中・・・";
			yield return StartCoroutine(AssetBundleSetup.Setup());

			// クリックまで待つ
			m_Text.text = "画面クリックでプリロード開始";
			// WaitUntil re-checks every frame, and GetButtonDown is true only on the frame the
			// button goes down.
			yield return new WaitUntil(() => Input.GetButtonDown("Fire1"));

			// プリロードやつ
			StartCoroutine(Preload());
		}


		IEnumerator Preload()
		{
			Debug.Log("Start Preloading!!!");

			// The lambda passes on only the error message and drops the error type.
			yield return StartCoroutine(AssetBundlePreloader.Preload(false, OnProgress, (error, errorType) => OnFailure(error)));

			Debug.Log("End Preloading :)");
		}

		//--------------------------------------------------
		//
		//
		// プリロード用コールバック
		//
		//
		//--------------------------------------------------
		private void OnProgress(float progress)
		{
			m_Slider.value = progress;
		}
		private void OnFailure(string error)
		{
			Debug.Log("Failure... error:" + error);
		}

	}
}
