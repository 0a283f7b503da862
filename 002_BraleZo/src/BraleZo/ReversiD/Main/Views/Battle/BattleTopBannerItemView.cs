/*
 * Shows one top-screen banner as a clickable image. Setup caches components and wires the button
 * to pass the current banner to the callback, so it must run before UpdateBanner. UpdateBanner
 * switches to a new banner, enables the button only when the banner has a transition type, and
 * restarts a coroutine that checks BattleTopBannerView's loaded textures every frame, showing the
 * indicator until the texture appears.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UGUI;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	public class BattleTopBannerItemView : MonoBehaviour
	{
		private ITopBanner mBanner;

		private Button mButton;

		private RawImage mRawImage;

		private Transform mIndicator;

		private UnityEngine.Events.UnityAction<ITopBanner> mSelectCallback;

		/// <summary>
		/// 画像読み込み完了待ちCoroutine
		/// </summary>
		private IEnumerator mWaiting;

		public void Setup(UnityEngine.Events.UnityAction<ITopBanner> selectCallback)
		{
			mSelectCallback = selectCallback;
			mRawImage = GetComponent<RawImage>();
			mIndicator = transform.Find("Indicator");
			
			GetComponent<ButtonSE>().Setup();
			mButton = GetComponent<Button>();
			mButton.onClick.AddListener(OnSelect);
		}

		public void UpdateBanner(ITopBanner banner)
		{
			// The same banner object returns early, so the image is not reloaded.
			if(banner == mBanner)
			{
				return;
			}
			mBanner = banner;
			mButton.interactable = mBanner.TransitionType != TopBannerTransitionType.NONE;
			// 読み込みを開始
			if (mWaiting != null)
			{
				// Only one wait runs at a time, so an older banner's texture cannot overwrite the
				// new one.
				StopCoroutine(mWaiting);
			}
			mWaiting = WaitForLoading();
			StartCoroutine(mWaiting);
		}

		/// <summary>
		/// テクスチャ読み込み待ち
		/// </summary>
		private IEnumerator WaitForLoading()
		{
			mIndicator.gameObject.SetActive(true);
			var textureName = BattleTopBannerView.GetTextureName(mBanner);
			Texture texture;
			// There is no time limit; the indicator stays visible until the texture is loaded.
			while (!BattleTopBannerView.TryGetLoadedTexture(textureName, out texture))
			{
				yield return null;
			}
			mIndicator.gameObject.SetActive(false);
			mRawImage.texture = texture;
			mWaiting = null;
		}

		private void OnSelect()
		{
			if (mSelectCallback != null)
			{
				mSelectCallback(mBanner);
			}
		}
	}
}
