/*
 * Builds the top panel of the power-up screen from a SWF clip. It holds a status cell for the card
 * being powered up, buttons that open material lists, a grid of selected material thumbnails and
 * an execute button. The constructor stores the card and the selection callback, adds the
 * children, then lays them out. Later calls to Update rebuild the thumbnail grid, enable the
 * execute button only when materials exist, and pass the computed figures to the status cell. Taps
 * on the status cell and on thumbnails go through the same selection callback, with the long-touch
 * flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Cache;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;


namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class PowerUpTopView : AppDisplayObjectContainer
	{
		//	@event
		private Action<ImmutableCardModel, bool> mCardSelectCallback;
		
		//	@data
		private ImmutableCardModel mCard;
		/// <summary>
		/// Thumbnails currently on screen for the selected materials; they are rebuilt on every
		/// Update and destroyed in RemoveMaterials.
		/// </summary>
		private List<CardThumbnail> mMaterials;
		
		//	@view
		private UIShiftDownButton mExecButton;				//	強化ボタン
		private UIShiftDownButton mBulkButton;				//	まとめて強化ボタン
		private MovieClip mMaterials_mc;					//	強化素材			
		private PowerUpStatusCell mStatusCell;				//	選択カードのステータス
		
		
		public PowerUpTopView(
			ImmutableCardModel powerUpCard, 
			Action<ImmutableCardModel, bool> cardSelectCallback, 
			Action<CardBoxStateType> materialCallback, 
			Action execCallback
			)
		{
			mCard = powerUpCard;
			mCardSelectCallback = cardSelectCallback;
			
			// Must run before Layout, because Layout uses mStatusCell and mAsset_mc, which are
			// created here.
			AddChildren(materialCallback, execCallback);
			
			Layout();
		}
		
		
		public override void Destroy()
		{
			// Material thumbnails are destroyed and detached from mMaterials_mc before the status
			// cell, button and base container go.
			RemoveMaterials();
			
			//	@destructor
			mStatusCell.Destroy();
			
			mExecButton.Destroy();
			
			base.Destroy();
		}
		
		public void ReloadBaseCardThumb()
		{
			mStatusCell.ReloadThumb();
		}
		
		//	@param	materials	強化素材の所持数
		public void Update(long needGold, 
						   long obtainExp, 
						   float expProgressAfter, 
						   int levelAfter, 
						   long nextLevelEXPAfter, 
						   double skillLevelUpRate, 
						   double comboSkillLevelUpRate, 
						   int hpPlus, 
						   int atkPlus, 
						   List<ImmutableCardModel> materials)
		{
			UpdateMaterials(materials);
			
			// A null list would already have thrown in UpdateMaterials. With zero materials the
			// button stays disabled; with one or more it is enabled.
			mExecButton.Enabled = (materials.Count > 0);

			mStatusCell.Update(
				mCard, 
				needGold, 
				obtainExp, 
				expProgressAfter, 
				levelAfter, 
				nextLevelEXPAfter, 
				skillLevelUpRate, 
				comboSkillLevelUpRate,
				hpPlus,
				atkPlus
			);
		}
		
		
		//	----------------------------------------
		protected override void Layout()
		{
			base.Layout();
			
			//	ステータスセルが世界樹に隠れるため世界樹部分を非表示
			mStatusCell.SetVisibleThumb(false);
			// The thumbnail is hidden only for the centering call and shown again at once, so the
			// centering runs on the asset without it.
			LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
			mStatusCell.SetVisibleThumb(true);
		}
		
		//	----------------------------------------
		private void AddChildren(Action<CardBoxStateType> materialCallback, Action execCallback)
		{
			var asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_POWERUP, "PowerUpTopView");
			asset_mc.stopAll();
			AddAsset(asset_mc);
			
			//	ステータスモジュール、強化素材、強化ボタンを追加
			AddStatus();
			AddMaterials(materialCallback);
			AddExecButton(execCallback);
		}
		
		private void AddStatus()
		{
			// The cell's own sender is ignored, so a tap here always reports the base card mCard.
			mStatusCell = new PowerUpStatusCell((sender, isLongTouch) => {
				mCardSelectCallback(mCard, isLongTouch);
			});
			// Index 0 puts the cell beneath every other child of the asset.
			mAsset_mc.addChildAt(mStatusCell, 0);						//	レイヤー的に最下層にする
		}
		
		//	強化素材セレクトボタンをセットアップ
		private void AddMaterials(Action<CardBoxStateType> materialCallback)
		{
			mMaterials = new List<CardThumbnail>();
			mMaterials_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "materials_mc");
			mMaterials_mc.y = 372f;
			
			//	通常素材を選択
			UIShiftDownButton.Create(AppDisplayObjectContainer.AsMovieClip(mMaterials_mc, "normalBox_btn"), (sender) => {
				materialCallback(CardBoxStateType.NORMAL);
			});
			
			//	成長素材を選択
			UIShiftDownButton.Create(AppDisplayObjectContainer.AsMovieClip(mMaterials_mc, "powerUpBox_btn"), (sender) => {
				materialCallback(CardBoxStateType.REINFORCE);
			});

			//	同系スキル一覧
			UIShiftDownButton.Create(AppDisplayObjectContainer.AsMovieClip(mMaterials_mc, "sameSkill_btn"), (sender) => {
				materialCallback(CardBoxStateType.SAME_SKILL);
			});
			
			//	現在強化しているカードを選択
			var baseButton = new UIButton(AppDisplayObjectContainer.AsMovieClip(mMaterials_mc, "base_mc"), (sender) => {
				// Tapping the base-card slot opens the same NORMAL list as normalBox_btn.
				materialCallback(CardBoxStateType.NORMAL);
			});
			baseButton.PressedColor = Color.white;
		}
		
		//	強化ボタンをセットアップ
		private void AddExecButton(Action execCallback)
		{
			var asset = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "exec_btn");
			asset.y = 961f;
			
			mExecButton = new UIShiftDownButton(asset, (sender) => {
				execCallback();
			});
			// The button starts disabled. Update enables it once at least one material is passed
			// in.
			mExecButton.EnabledFrame = true;
			mExecButton.DisabledColor = Color.white;
			mExecButton.Enabled = false;
		}
		
		private void UpdateMaterials(List<ImmutableCardModel> materials)
		{
			//	前データを破棄
			RemoveMaterials();
			
			//	データセットアップ
			if (mMaterials == null)
			{
				mMaterials = new List<CardThumbnail>();
			}
			var i = 0;
			var wrap = 4;
			foreach (var material in materials)
			{
				var card = CardThumbnail.Create((sender) => {
					// Unlike the status cell, a thumbnail reports its own card.
					mCardSelectCallback(sender.Card, sender.IsLongTouch);
				}, true, false);
				card.Update(material, CardSort.GETTIME);
				
				mMaterials_mc.addChild(card);
				
				// Lays the thumbnails out four per row, 218 apart horizontally and 200 vertically,
				// from (69, 24). For example, i = 5 gives px = 1 and py = 1, so the card goes at
				// (287, 224).
				var px = i % wrap;
				var py = Mathf.FloorToInt((float)(i++) / wrap);
				
				card.x = 69 + 218 * px;
				card.y = 24 + 200 * py;
				mMaterials.Add(card);
			}
		}
		
		private void RemoveMaterials()
		{
			if (mMaterials != null)
			{
				foreach (var card in mMaterials)
				{
					card.Destroy();
					// Each card is destroyed and then removed from the materials clip.
					mMaterials_mc.removeChild(card);
				}
				// The list is cleared rather than dropped, so UpdateMaterials can reuse it.
				mMaterials.Clear();
			}
		}
	}
}
