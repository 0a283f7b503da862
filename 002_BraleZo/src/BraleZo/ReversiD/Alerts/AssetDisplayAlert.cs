/*
 * Shows one material, loaded asynchronously and centred in a box of fixed size, with a close
 * button below and a loading indicator until the load succeeds. The constructor stores the size
 * and offset, builds every child through InitBody, lays them out, and only then starts the load
 * coroutine, so the display fields exist before loaded data arrives. LoadAsset draws the result
 * and removes the indicator; Destroy removes each child, stops the coroutine, then runs the base
 * teardown.
 */
using UnityEngine;
using System.Collections;
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Alerts {
	public class AssetDisplayAlert : AbstractAlert {
		private string mAssetPath;
		private string mAssetName;
		private Vector2 mAssetSize;
		private float mCloseButtonOffset;
		private Routine2 mLoadTask;
		
		private ActivityIndicator mIndicator_mc;
		private BackgroundView mAssetBg_mc;
		private MovieClip mAssetDisplay_mc;
		
		/*========================================================
		 * PUBLIC
		 *=======================================================*/
		public AssetDisplayAlert(string assetPath, string assetName, float assetSizeW, float assetSizeH, float closeBottomOffset = 0f, System.Action<IAlert, int> callback = null) : base(callback) {
			mAssetPath = assetPath;
			mAssetName = assetName;
			mAssetSize = new Vector2(assetSizeW, assetSizeH);
			mCloseButtonOffset = closeBottomOffset;
			
			InitBody();
			Layout();
			StartLoadTask();
		}
		
		public override void Destroy() {
			RemoveAssetDisplay();
			RemoveAssetDisplayBg();
			RemoveIndicator();
			
			// Stopping here matters because a resumed LoadAsset would call DrawDetail on
			// mAssetDisplay_mc, which RemoveAssetDisplay has just set to null.
			UnityUtils.StopCoroutine(mLoadTask);
			mLoadTask = null;
			
			base.Destroy();
		}
		
		/*========================================================
		 * PROTECTED
		 *=======================================================*/
		protected override MovieClip CreateBody() {
			return new MovieClip();
		}
		
		protected override void AlignAssets() {
			// The indicator sits at the centre of the asset box, e.g. a 400x300 box puts it at
			// (200, 150); the footer starts mCloseButtonOffset below the background's bottom edge.
			mIndicator_mc.x = mAssetSize.x * 0.5f;
			mIndicator_mc.y = mAssetSize.y * 0.5f;
			mFooter_mc.y = mAssetBg_mc.y + mAssetBg_mc.height + mCloseButtonOffset;
		}
		
		
		/*========================================================
		 * PRIVATE
		 *=======================================================*/
		private void InitBody() {
			AddAssetDisplayBg();
			AddAssetDisplay();
			AddCloseButton();
			AddIndicator();
		}
		
		/*--------------------------------------------------------
		 * Asset display background
		 *-------------------------------------------------------*/
		private void AddAssetDisplayBg() {
			mAssetBg_mc = new BackgroundView(BackgroundStyle.DEBUG);
			mAssetBg_mc.width = mAssetSize.x;
			mAssetBg_mc.height = mAssetSize.y;
			mBody_mc.addChild(mAssetBg_mc);
		}
		
		private void RemoveAssetDisplayBg() {
			if(mAssetBg_mc == null) {
				return;
			}
			
			mAssetBg_mc.Destroy();
			mAssetBg_mc = null;
		}
		
		/*--------------------------------------------------------
		 * Asset
		 *-------------------------------------------------------*/
		private void AddAssetDisplay() {
			mAssetDisplay_mc = new MovieClip();
			// Mouse input is turned off on the drawn asset and its children so it does not take
			// clicks meant for the alert.
			mAssetDisplay_mc.mouseEnabled = false;
			mAssetDisplay_mc.mouseChildrenEnabled = false;
			mBody_mc.addChild(mAssetDisplay_mc);
		}
		
		private void RemoveAssetDisplay() {
			if(mAssetDisplay_mc == null) {
				return;
			}
			mAssetDisplay_mc.graphics.clear();
			mBody_mc.removeChild(mAssetDisplay_mc);
			mAssetDisplay_mc = null;
		}
		
		/*--------------------------------------------------------
		 * Indicator
		 *-------------------------------------------------------*/
		private void AddIndicator() {
			mIndicator_mc = new ActivityIndicator(ActivityIndicatorStyle.LOADING);
			mBody_mc.addChild(mIndicator_mc);
			mIndicator_mc.StartAnimation();
		}
		
		private void RemoveIndicator() {
			// The null check lets Destroy run after LoadAsset has already removed the indicator on
			// a successful load.
			if(mIndicator_mc == null) {
				return;
			}
			mIndicator_mc.StopAnimation();
			mIndicator_mc.Destroy();
			mBody_mc.removeChild(mIndicator_mc);
			mIndicator_mc = null;
		}
		
		/*--------------------------------------------------------
		 * CloseButton
		 *-------------------------------------------------------*/
		private void AddCloseButton() {
			AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, null, true, CLOSE_LABEL);
		}
		
		/*--------------------------------------------------------
		 * SubFunctions
		 *-------------------------------------------------------*/
		private void StartLoadTask() {
			mLoadTask = Routine2.Serial(
				this.LoadAsset(),
				Routine2.Func(()=>{})
			);
			
			UnityUtils.StartCoroutine(mLoadTask);
		}
		
		private IEnumerator LoadAsset() {
			// The material is requested by path joined with name, e.g. path "cards" and name "c01"
			// give "cards/c01", with the name also passed as the second argument.
			LoadMaterialOperation request = MaterialManager.LoadMaterialAsync(mAssetPath + "/" + mAssetName, mAssetName);
			yield return request;
			Material mat = request.GetMaterial();
			DrawDetail(mat);
			// With no material the display stays empty and the indicator keeps running until
			// Destroy.
			if(mat != null) {
				RemoveIndicator();
			}
		}
		
		private void DrawDetail(Material material) {
			// Clearing first keeps a second draw from stacking on the previous one.
			mAssetDisplay_mc.graphics.clear();
			if(material != null) {
				UniSWFUtils.DrawMaterial(material, mAssetDisplay_mc);
				// Centres the drawing in the box: a 400x300 box holding a 200x100 drawing puts it
				// at (100, 100); a drawing larger than the box gets a negative offset.
				mAssetDisplay_mc.x = (mAssetSize.x - mAssetDisplay_mc.width) * 0.5f;
				mAssetDisplay_mc.y = (mAssetSize.y - mAssetDisplay_mc.height) * 0.5f;
			}
		}
	}
}
