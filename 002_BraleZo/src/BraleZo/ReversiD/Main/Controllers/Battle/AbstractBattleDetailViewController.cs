/*
 * Base controller for a battle area's detail screen. On Appear it connects PvP, and it keeps a
 * BattleAreaHeaderView on the navigation bar that it removes on Disappear and Destroy. Subclasses
 * build their views through AddViews and lay them out with GetContentRect below the header.
 * Helpers check that the area is in session, load and play event audio as a coroutine, and open
 * the event detail web page. Starting a quest battle is a callback chain: deck selection, then
 * helper selection, then an optional deck-detail request, then the move to battle. Area, stage and
 * bonus list are passed along at each step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using AlertsFactory = BraleZo.ReversiD.Alerts.AlertsFactory;
using AppModel = BraleZo.ReversiD.Models.AppModel;
using AssetAsyncOperation = BraleZo.ReversiD.Assets.AssetAsyncOperation;
using AudioLoadBanksOperation = BraleZo.ReversiD.Assets.AudioLoadBanksOperation;
using AudioManager = BraleZo.ReversiD.Assets.AudioManager;
using AudioUtils = BraleZo.ReversiD.Assets.AudioUtils;
using BattleAreaHeaderView = BraleZo.ReversiD.Main.Views.Battle.BattleAreaHeaderView;
using BattleAreaHelper = BraleZo.ReversiD.Main.Helpers.BattleAreaHelper;
using BattleNavigationHelper = BraleZo.ReversiD.Main.Helpers.BattleNavigationHelper;
using BattleAreaModel = BraleZo.ReversiD.Main.Models.BattleAreaModel;
using CameraHelper = BraleZo.ReversiD.Main.Helpers.CameraHelper;
using DeckType = BraleZo.ReversiD.Common.DeckType;
using ICardDeckList = BraleZo.ReversiD.Main.Models.ICardDeckList;
using ICardDeck = BraleZo.ReversiD.Main.Models.ICardDeck;
using ImmutableBonusListModel = BraleZo.ReversiD.Models.ImmutableBonusListModel;
using ImmutableBattleHelperModel = BraleZo.ReversiD.Models.ImmutableBattleHelperModel;
using ImmutableBattleStageModel = BraleZo.ReversiD.Main.Models.ImmutableBattleStageModel;
using ImmutableBattleModel = BraleZo.ReversiD.Main.Models.ImmutableBattleModel;
using INavigationOptions = BraleZo.ReversiD.Main.Models.INavigationOptions;
using LayoutUtils = BraleZo.ReversiD.Utils.LayoutUtils;
using Rect = UnityEngine.Rect;
using StaticData = BraleZo.ReversiD.Models.StaticData;
using UserManager = BraleZo.ReversiD.Main.Models.UserManager;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
	public abstract class AbstractBattleDetailViewController : AppViewController
	{
		protected BattleAreaModel mArea;
		private BattleAreaHeaderView mHeaderView_mc = null;
		/// <summary>
		/// Holds the banks loaded by LoadAndPlayEventAudioIfRequired so that Destroy can unload
		/// exactly those.
		/// </summary>
		private string[] mLoadedAudioBankNames;
		
		public AbstractBattleDetailViewController(
			pumpkin.display.DisplayObjectContainer container, Content content, BattleAreaModel area) : base(container)
		{
			Content = content;
			Title = "イベント";
			mArea = area;
		}
		
		#region AppViewController overrides
		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			// prepare for battle
			ConnectPvP();
		}
		
		public override void Disappear(bool animated)
		{
			// Views are torn down on every disappear, so a subclass must rebuild them (AddViews)
			// when it appears again.
			base.Disappear(animated);
			RemoveViews();
		}
		
		public override void Destroy()
		{
			RemoveViews();
			// The array is set to null after unloading, so the banks are unloaded only once even
			// if Destroy runs again.
			if (mLoadedAudioBankNames != null)
			{
				AudioUtils.UnloadBanks(mLoadedAudioBankNames);
				mLoadedAudioBankNames = null;
			}
			base.Destroy();
		}
		
		public override bool ProfileHeaderHidden()
		{
			return false;
		}

		public override NavigationBarStyle PreferredNavigationBarStyle ()
		{
			// Event areas get the purple bar. Other areas, and a null area, use the base style.
			if (this.mArea != null && this.mArea.IsEvent)
			{
				return NavigationBarStyle.PURPLE;
			}
			return base.PreferredNavigationBarStyle ();
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon ()
		{
			if (this.mArea == null)
			{
				return base.PreferredNavigationBarTitleIcon ();
			}
			return this.mArea.IsEvent ? NavigationBarTitleIcon.EVENT : NavigationBarTitleIcon.BATTLE;

		}

		#endregion
		
		protected virtual void AddViews()
		{
			// Removing first means calling AddViews again does not stack a second header.
			RemoveViews();
			
			AddHeaderView();
		}
		
		protected virtual void RemoveViews()
		{
			RemoveHeaderView();
		}

		protected Rect GetContentRect()
		{
			// Must be called after AddHeaderView, since it reads the header's ShadowOffset.
			var bannerBottom = GetHeaderBannerBottom();
			return LayoutUtils.CalculateContentRect(bannerBottom, LayoutUtils.TAB_BAR_H);
		}

		protected float GetHeaderBannerBottom()
		{
			// Bottom is the bar height plus the profile header height, minus the shadow offset.
			// With 88, 100 and 8 that gives 180, so content overlaps the header's shadow.
			return NavigationController.NavigationBar.height + LayoutUtils.PROFILE_HEADER_H - mHeaderView_mc.ShadowOffset;
		}
		
		protected void UpdateBattleAreaModel()
		{
			mArea.UpdateAll();
		}
		
		protected void AddHeaderView()
		{
			RemoveHeaderView();
			
			mHeaderView_mc = CreateHeaderView();
			NavigationController.NavigationBar.addChild(mHeaderView_mc);
		}

		protected virtual BattleAreaHeaderView CreateHeaderView()
		{
			return new BattleAreaHeaderView(mArea);
		}

		protected void RemoveHeaderView()
		{
			if (mHeaderView_mc != null)
			{
				mHeaderView_mc.Destroy();
				// The view is destroyed before it is detached from its parent, then the reference
				// is cleared so a later RemoveHeaderView does nothing.
				mHeaderView_mc.parent.removeChild(mHeaderView_mc);
				mHeaderView_mc = null;
			}
		}
		
		protected bool ValidateInSession()
		{
			var isInSession = BattleAreaHelper.IsInSessionNow(mArea);
			if (!isInSession)
			{
				// When the area is out of session the alert shows the area name, and false tells
				// the caller to stop.
				AlertsFactory.CreateDeactiveEvent(CameraHelper.AlertLayer, mArea.Name);
			}
			return isInSession;
		}
		
		protected IEnumerator LoadAndPlayEventAudioIfRequired()
		{
			// Both the page BGM and the stage-select click sound need their banks loaded before
			// either can play.
			var soundNames = new string[] { mArea.EventPageBgm, mArea.StageSelectClick };
			// get bank name that defined in AudioManager data by given sound name(==cue sheet name).
			List<string> banks = new List<string>();
			int i = 0;
			int numSounds = soundNames.Length;
			string bank;
			while (i < numSounds)
			{
				// Names with no known bank are skipped. If both sounds map to the same bank, it is
				// listed once.
				if (AudioManager.TryGetAudioBankName(soundNames[i], out bank) && !banks.Contains(bank))
				{
					// add unique bank names only
					banks.Add(bank);
				}
				i++;
			}
			
			// The names are stored before loading starts, so Destroy unloads them even if the load
			// is still running or failed.
			mLoadedAudioBankNames = banks.ToArray();
			
			if (mLoadedAudioBankNames.Length > 0)
			{
				var loadBanksResult = AudioUtils.LoadBanks(mLoadedAudioBankNames);
				// Yields one frame at a time until the load reports that it is done.
				while (loadBanksResult.keepWaiting)
				{ yield return null; }
				
				// BGM plays only when the load succeeded and the area defines an event BGM. The
				// click sound is only preloaded here.
				if (loadBanksResult.error == null)
				{
					if (!string.IsNullOrEmpty(mArea.EventPageBgm))
					{
						AudioUtils.PlayBGM(mArea.EventPageBgm);
					}
				}
			}
		}
		
		protected void PresentEventDetail(string id = null, string category = null)
		{
			var url = StaticData.Instance.EventDetailURL;
			// The separator depends on whether the base URL already has a query. A URL without "?"
			// becomes url + "?back_btn=0", and with id "7" it ends in "?back_btn=0&id=7".
			var delimiter = (url.IndexOf("?") != -1) ? "&" : "?";
			url += string.Format("{0}back_btn=0", delimiter);
			if (!string.IsNullOrEmpty(id))
			{
				url += string.Format("&id={0}", id);
			}
			if (!string.IsNullOrEmpty(category))
			{
				url += string.Format("&category={0}", category);
			}
				
			PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, url);
		}
		
		protected void PushSelectDeckViewController(BattleAreaModel area, ImmutableBattleStageModel stage, ImmutableBonusListModel bonusList)
		{
			// PvP is disconnected before leaving this screen, as it was connected in Appear.
			DisconnectPvP();
			
			var vc = new SelectBattleDeckViewController(
				NavigationController.ContentView, true, DeckType.NORMAL, area);
			
			vc.SelectDeckCallback = delegate(ICardDeckList deckList, int deckNo)
			{
				// deckNo is 1-based, so deck 1 reads deckList[0].
				PushSelectHelperViewController(area, stage, deckList[deckNo - 1], bonusList);
			};
			
			NavigationController.PushViewController(vc);
		}
		
		protected void PushSelectHelperViewController(BattleAreaModel area, ImmutableBattleStageModel stage, ICardDeck deck, ImmutableBonusListModel bonusList)
		{
			// The chosen helper and the earlier deck flow into ReadyToQuestBattle through this
			// closure.
			var next = new SelectHelperViewController(NavigationController.ContentView, area, delegate(ImmutableBattleHelperModel helper)
			{
				ReadyToQuestBattle(area, stage, deck, helper, bonusList);
			});
			
			NavigationController.PushViewController(next);
		}
		
		void ReadyToQuestBattle(BattleAreaModel area, ImmutableBattleStageModel stage, ICardDeck deck, ImmutableBattleHelperModel helper, ImmutableBonusListModel bonusList)
		{
			// A null deck skips the deck-detail request and goes straight to battle with a null
			// deck.
			if (deck == null)
			{
				MoveToCpuBattle(area, stage, deck, helper, bonusList);
				return;
			}
			
			// Input is locked while the deck's card list loads. The error callback below releases
			// the lock.
			MainScene.Instance.Lock(true);
			
			// Load card list of deck.
			var battleDeckAPI = new BattleDeckAPI(UserManager.Instance.Session);
			battleDeckAPI.RegisterCallback(
				delegate(AppAPI sender, Main.Models.CardDeckModel deckDetail)
				{
					// On success the loaded CardDeckModel replaces the list entry, so the battle
					// gets the deck's full card data.
					MoveToCpuBattle(area, stage, deckDetail, helper, bonusList);
				},
				delegate(AppAPI sender, APIError apiError)
				{
					MainScene.Instance.Unlock();
					AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "閉じる");
				}
			);
			battleDeckAPI.Send(deck.No);
		}

		void MoveToCpuBattle(BattleAreaModel area, ImmutableBattleStageModel stage, ICardDeck deck, ImmutableBattleHelperModel helper, ImmutableBonusListModel bonusList)
		{
			// Move to battle
			var battleArgs = ImmutableBattleModel.Create(area, stage, deck, helper, bonusList != null ? bonusList.List : null);
			BattleNavigationHelper.MoveToQuestBattle(battleArgs);
		}
	}
}
