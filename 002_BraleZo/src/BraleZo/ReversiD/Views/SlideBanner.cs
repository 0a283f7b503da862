/*
 * Shows a horizontally sliding strip of banners, loaded one by one as images from ImageStore. The
 * constructor builds a clipped container holding a strip of empty clips, one per URL and spaced by
 * the banner width plus 0.5. The container starts transparent, and the page indicator starts
 * hidden. Load shows a loading indicator and then walks mLoadIndex through the URLs. Each image is
 * drawn when ImageStore has it, and otherwise the store's event retries. The first image fades the
 * container in. After the last one, a self-restarting coroutine slides the strip to the next
 * banner every switch interval. mDestroy is shared so that a late load finish does nothing after
 * Destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views
{
	/// <summary>
	/// スライドされるバナー
	/// </summary>
	public class SlideBanner : Banner
	{
		// 破棄された BANNER インスタンスに遅く呼ばれていないかを確認するためのフラグ
		private bool mDestroy = false;
		// フェード時間
		private float mFadeTime;
		// バナー切り替わる時間
		private float mSwitchTime = 0;
		// 現在のバナー番号
		private int mCurrentBannerIndex = 0;
		// ロードするインデックス
		private int mLoadIndex = 0;
		// バナーの縦横ピクセル
		private Vector2 mSize;
		// ページごとの管理
		private bool mPageControlEnabled;
		
		/// <summary>
		/// バナーのURLリスト
		/// </summary>
		public List<string> BannerURLs {private set; get;}
		
		/// <summary>
		/// 各バナーの画像データがロードされるクリップ
		/// </summary>
		private List<MovieClip> mImages_mc;
		
		/// <summary>
		/// タイマー
		/// </summary>
		private IEnumerator mAutoSlideTimer;
		
		/// <summary>
		/// バナー容器
		/// バナーを読み込んだりスクロールさせたりマスクをかけてたり...
		/// </summary>
		private MovieClip mBannerContainer_mc;
		
		/// <summary>
		/// スライドするバナー
		/// </summary>
		private MovieClip mBannerSlides_mc;
		
		/// <summary>
		/// スライドするバナー管理ページ
		/// </summary>
		private PageControl mPageControl_mc;
		
		/// <summary>
		/// 生成
		/// </summary>
		/// <param name='urls'>バナーのURLリスト</param>
		/// <param name='size'>バナーの縦横のサイズ</param>
		/// <param name='switchTime'>バナー切り替わる時間</param>
		/// <param name='fadeTime'>バナーが出たり消えたりする時間</param>
		/// <param name='pageControlEnabled'>ページごとの管理</param>
		public SlideBanner(List<string> urls, Vector2 size, float switchTime = 4.0f, float fadeTime = 0.2f, bool pageControlEnabled=false) :
			base(string.Empty, fadeTime)
		{
			BannerURLs = urls;
			mSize = size;
			mSwitchTime = switchTime;
			mFadeTime = fadeTime;
			mPageControlEnabled = pageControlEnabled;
			
			mBannerContainer_mc = new MovieClip();
			addChild(mBannerContainer_mc);
			// The clip rect limits the view to one banner-sized area, hiding the rest of the
			// strip.
			mBannerContainer_mc.clipRect = new Rect(0, 0, mSize.x, mSize.y);
			
			mBannerSlides_mc = new MovieClip();
			mBannerContainer_mc.addChild(mBannerSlides_mc);
			
			mImages_mc = new List<MovieClip>();
			int i;
			MovieClip image_mc;
			for(i = 0; i < urls.Count; i++)
			{
				image_mc = new MovieClip();
				mImages_mc.Add(image_mc);
				// With a 600 px banner the clips sit at 0, 600.5, 1201 and so on, the same spacing
				// AutoSlideImage scrolls by.
				image_mc.x = i * (mSize.x + 0.5f);
				mBannerSlides_mc.addChild(image_mc);
			}
			// Stays transparent until the first image triggers ShowBannerTemp.
			mBannerContainer_mc.alpha = 0;
			
			mPageControl_mc = new PageControl(urls.Count);
			// The indicator is centred horizontally and placed 40 px above the bottom edge.
			mPageControl_mc.x = (size.x - mPageControl_mc.width) / 2;
			mPageControl_mc.y = Size.y - 40;
			mPageControl_mc.visible = false;
			addChild(mPageControl_mc);
		}
		
		/// <summary>
		/// バナー表示領域
		/// </summary>
		public Vector2 Size
		{
			get
			{
				return mSize;
			}
		}
		
		/// <summary>
		/// 破棄
		/// </summary>
		public override void Destroy ()
		{
			// This is set first so a LoadEnd reached after destruction returns immediately.
			mDestroy = true;
			// ロード処理解除
			ImageStore.Instance.ImageStoreEvent -= OnImageStore;
			// タイマーを停止する
			if(mAutoSlideTimer != null){
				UnityUtils.StopCoroutine( mAutoSlideTimer );
			}
			// ページごと表示削除
			if(mPageControl_mc != null){
				removeChild( mPageControl_mc );
				mPageControl_mc.Destroy();
				mPageControl_mc = null;
			}
			
			// バナーリストの解除
			for(int i = 0; i < mImages_mc.Count; i++)
			{
				mBannerSlides_mc.removeChild(mImages_mc[i]);
			}
			
			// バナー表示解除
			if(mBannerSlides_mc != null){
				mBannerContainer_mc.removeChild( mBannerSlides_mc );
			}
			// バナー領域表示解除
			if(mBannerContainer_mc != null){
				removeChild( mBannerContainer_mc );
			}
			
			// マテリアル管理解除
			SetMaterial( null );
			
			// ロダー表示を解除する
			RemoveIndicator();
			
			// バナー破棄
			base.Destroy();
		}
	
		/// <summary>
		/// ロード開始
		/// </summary>
		/// <param name='indicatorX'>ロード中のインジゲータの横のずれ位置調整</param>
		/// <param name='indicatorY'>ロード中のインジゲータの縦のずれ位置の調整</param>
		public void Load(float indicatorX, float indicatorY)
		{
			// ローダー表示
			AddIndicator(indicatorX, indicatorY);
				
			// A null or empty list logs an error and no load starts.
			if( BannerURLs == null || BannerURLs.Count == 0 ){
				Debug.LogError("BannerURLs.Count is null or Zero.\n");
				return;
			}
			// ロード開始
			LoadStart();
		}
		
		
		// ロード開始
		private void LoadStart()
		{
			// 一度クリアする
			mImages_mc[mLoadIndex].graphics.clear();
			// Only the clip at the current mLoadIndex is cleared, which is the first one on a
			// fresh load.
			LoadLoop();
		}
		
		// ロード中
		private void LoadLoop()
		{	
			if( ImageStore.Instance == null ){
				Debug.LogError("ImageStore not found.\n");
				return;
			}
			
			// 画像ストアのイベントを登録
			ImageStore.Instance.ImageStoreEvent += OnImageStore;
			
			// 次の画像を表示
			ShowImage();
		}
		
		// 画像表示
		private void ShowImage()
		{
			// A null material means the image is not ready, so the handler stays subscribed and
			// nothing advances.
			Material material = ImageStore.Instance.GetImage(BannerURLs[mLoadIndex]);
			// 画像取得出来ているので
			if( material != null ){
				// 取得したマテリアルを教える
				SetMaterialAt(material);
				// 最初のバナー表示はテンポラリエフェクトを付ける
				if(mLoadIndex == 0)
				{
					// Only the first image fades the container in.
					ShowBannerTemp();
				}
				
				// The increment comes after SetMaterialAt, which draws into the clip at the
				// current mLoadIndex.
				mLoadIndex++;

				ImageStore.Instance.ImageStoreEvent -= OnImageStore;
			
				// 全部のロード作業が終わったら終わる
				if( mLoadIndex == BannerURLs.Count ){
					// When the index reaches the URL count, every banner is drawn and sliding can
					// start.
					LoadEnd();
				}
				else // ロードし続ける
				{
					LoadLoop();
				}
			}
		}
		
		// 画像ストアのイベント
		private void OnImageStore( object sender, ImageStoreEventArgs args )
		{
			ShowImage();
		}
		
		// バナー表示(テンポラリ側)
		private void ShowBannerTemp()
		{
			FadeIn(mBannerContainer_mc, mFadeTime, 0, true, "linear");
			if(mPageControl_mc != null)
			{
				mPageControl_mc.visible = false;
			}
		}
		
		// ロード完了
		private void LoadEnd()
		{
			// 破棄されている場合はまったく処理を行わない
			if(mDestroy){
				// A load that finishes after Destroy starts no timer and touches no children.
				return;
			}
			
			// タッチ可能かボタンに聞いてみる
			if(mButton != null)
			{
				// The banner's touch state follows the button, if there is one.
				Enabled = mButton.Enabled;
			}
			
			// ロダー表示を解除する
			RemoveIndicator();
			
			// バナーを切り替える
			mAutoSlideTimer = AutoSlideImage();
			UnityUtils.StartCoroutine(mAutoSlideTimer);
			
			// 画像切り替わり表示
			mPageControl_mc.visible = mPageControlEnabled;
		}
		
		// バナー設定
		private void SetMaterialAt(Material material)
		{
			if( material == null ) return;
			
			// マテリアルの描画
			UniSWFUtils.DrawMaterial(material, mImages_mc[mLoadIndex]);
		}

		/// バナー 自動スライドタイマー
		private IEnumerator AutoSlideImage()
		{
			yield return new WaitForSeconds(mSwitchTime);
			mCurrentBannerIndex++;
			// The index wraps around; with 3 banners it runs 1, 2, 0, 1 and so on.
			if(mCurrentBannerIndex >= mImages_mc.Count)
			{
				mCurrentBannerIndex = 0;
			}
			mPageControl_mc.SelectedIndex = mCurrentBannerIndex;
			// The strip moves left by index × (width + 0.5), matching the clip spacing, over 0.6 s
			// with easeOutExpo.
			MoveTo(mBannerSlides_mc, -mCurrentBannerIndex * (mSize.x + 0.5f), mBannerSlides_mc.y,
				0.6f, 0, false, "easeOutExpo");
			mPageControl_mc.SelectedIndex = mCurrentBannerIndex;
			// Each run starts a fresh coroutine and stores it in mAutoSlideTimer, so Destroy can
			// stop whichever one is pending.
			UnityUtils.StopCoroutine(mAutoSlideTimer);
			mAutoSlideTimer = AutoSlideImage();
			UnityUtils.StartCoroutine(mAutoSlideTimer);
		}
	}
}
