/*
 * Lists the stages of one battle area and leads from a chosen stage to deck selection or PvP.
 * Appear adds an event detail button when a detail URL exists and the area is an event. It then
 * locks the scene, loads event audio if needed, waits one fixed time step, unlocks, refreshes the
 * area, registers OnTick and builds the list. Each cell shows the stage's current stamina cost and
 * is flagged when the user's stamina is too low. OnTick redraws the visible cells once the
 * half-stamina bonus has ended, then stops ticking.
 */
using System;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
	public class SelectBattleStageViewController : AbstractBattleDetailViewController
	{
		/// <summary>
		/// Built in AddViews after the appear task finishes, and null until then.
		/// </summary>
		private ListView<BattleStageCell> mListView_mc;

		public SelectBattleStageViewController(pumpkin.display.DisplayObjectContainer container, BattleAreaModel area)
			: base(container, Content.BATTLE_STAGE_LIST, area)
		{
			Title = "ステージ選択";
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			if (GetSchduleButtonEnabled())
			{
				string areaId = mArea.Id;
				string category = BattleAreaHelper.GetEventCategoryName(mArea.EventType);
				NavigationBarRightItemDetail item = new NavigationBarRightItemDetail(delegate
				{
					PresentEventDetail(areaId, category);
				});
				NavigationController.NavigationBar.SetRightItem(item, 12f);
			}
			StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			// The right item is cleared under the same condition it was added. The tick is
			// unregistered here too in case the bonus never ended.
			if (GetSchduleButtonEnabled())
			{
				NavigationController.NavigationBar.SetRightItem(null, 12f);
			}
			APIClock.Instance.UnregisterTickEvent(OnTick);
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		protected override void AddViews()
		{
			base.AddViews();
			AddStageListView();
		}

		protected override void RemoveViews()
		{
			base.RemoveViews();
			RemoveStageListView();
		}

		private bool GetSchduleButtonEnabled()
		{
			return global::BraleZo.ReversiD.Models.StaticData.Instance.ExistsDetailURL && mArea.IsEvent;
		}

		private void StartAppearTask()
		{
			MainScene.Instance.Lock(true);
			// The scene stays locked through the audio load and the one-step wait, and views are
			// added only after unlocking.
			mAppearTask = Routine.Serial(LoadAndPlayEventAudioIfRequired(), Routine.Wait(UnityEngine.Time.fixedDeltaTime), Routine.Func(delegate
			{
				MainScene.Instance.Unlock();
				UpdateBattleAreaModel();
				APIClock.Instance.RegisterTickEvent(OnTick);
				AddViews();
			}));
			UnityUtils.StartCoroutine(mAppearTask);
		}

		private void AddStageListView()
		{
			RemoveStageListView();
			mListView_mc = new ListView<BattleStageCell>(null, CreateStageCell, UpdateStageCell);
			mView_mc.addChild((pumpkin.display.DisplayObject)mListView_mc);
			// The list fills the space between the header banner's bottom and the tab bar.
			UnityEngine.Rect contentRect = LayoutUtils.CalculateContentRect(GetHeaderBannerBottom(), LayoutUtils.TAB_BAR_H);
			mListView_mc.UpdateTableRect(contentRect, 10f, 30f, 30f);
			// One cell per stage; a cell's Index is the stage index into mArea.
			mListView_mc.UpdateCellCount(mArea.StageCount);
			mListView_mc.ScrollBarHidden = true;
		}

		private void RemoveStageListView()
		{
			if (!(mListView_mc == null))
			{
				mListView_mc.Destroy();
				mView_mc.removeChild((pumpkin.display.DisplayObject)mListView_mc);
				mListView_mc = null;
			}
		}

		private BattleStageCell CreateStageCell()
		{
			BattleStageCell battleStageCell = new BattleStageCell(mArea.AreaType, delegate(ITableCell sender)
			{
				SelectStage(sender.Index);
			});
			if (!string.IsNullOrEmpty(mArea.StageSelectClick))
			{
				battleStageCell.SeClickEnabled = mArea.StageSelectClick;
			}
			return battleStageCell;
		}

		private void UpdateStageCell(BattleStageCell cell)
		{
			int index = cell.Index;
			ImmutableBattleStageModel immutableBattleStageModel = mArea[index];
			// The cost comes from the helper for this index. Example: a user with 8 stamina sees a
			// 10-cost stage marked too short.
			int stageStaminaNow = global::BraleZo.ReversiD.Main.Helpers.BattleAreaHelper.GetStageStaminaNow(mArea, index);
			cell.Update(stageStaminaNow, mArea, immutableBattleStageModel);
			cell.IsTooShortStamina = UserManager.Instance.User.CurrentStamina < stageStaminaNow;
			if (mArea.IsQuest)
			{
				// The Lilia icon appears only on the first cell of a quest area when the helper
				// requires it, and the flag icon is hidden whenever it shows.
				cell.LiliaIconEnabled = (cell.Index == 0 && LiliaNavHelper.RequiredLiliaIconAt(BraleZo.ReversiD.Common.LiliaStatusBit.QUEST));
			}
			else
			{
				cell.LiliaIconEnabled = false;
			}
			cell.SetFlagIconVisibility(!cell.LiliaIconEnabled);
		}

		private void UpdateVisibleCells()
		{
			if (!(mListView_mc == null))
			{
				mListView_mc.GetVisibleCells().ForEach(UpdateStageCell);
			}
		}

		private void SelectStage(int selectedIndex)
		{
			CheckCanPlayBattle(selectedIndex);
		}

		private void CheckCanPlayBattle(int selectedStageIndex)
		{
			// Nothing happens when session validation fails.
			if (ValidateInSession())
			{
				ImmutableBattleStageModel selectedStage = mArea[selectedStageIndex];
				int stageStaminaNow = global::BraleZo.ReversiD.Main.Helpers.BattleAreaHelper.GetStageStaminaNow(mArea, selectedStageIndex);
				CheckCanPlayBattle(stageStaminaNow, delegate(BattleDisableReason newReason)
				{
					// NONE pushes deck selection with the stage and the area's bonus list; any
					// other reason calls ConnectPvP.
					if (newReason == BattleDisableReason.NONE)
					{
						PushSelectDeckViewController(mArea, selectedStage, mArea.BonusList);
					}
					else
					{
						ConnectPvP();
					}
				});
			}
		}

		private void OnTick(object sender, APIClockEventArgs args)
		{
			// The first tick with no half-stamina bonus stops further ticks and redraws the
			// visible cells so their stamina costs refresh.
			if (!BattleAreaHelper.ExistHalfStaminaBonusNow(mArea.BonusList))
			{
				APIClock.Instance.UnregisterTickEvent(OnTick);
				UpdateVisibleCells();
			}
		}
	}

}
