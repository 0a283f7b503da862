/*
 * Lists quest areas using the shared battle-area list base, configured for quests with no schedule
 * button and a tighter cell height. On appearing, a serial task waits briefly, fetches the quest
 * model once through a cache, then completes. On completion it either goes straight to an area's
 * stage list (a requested battle id, or the next area after returning from a clear) or builds the
 * list views. Building refreshes the quest model, adds the bonus plate, then shows the guide
 * panel, after which an area-limit alert may appear once per distinct area count.
 */
namespace BraleZo.ReversiD.Main.Controllers.Battle
{
    using BraleZo.ReversiD.Alerts;
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Caches;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Main.Helpers;
    using BraleZo.ReversiD.Main.Models;
    using BraleZo.ReversiD.Main.Views;
    using BraleZo.ReversiD.Prefs;
    using BraleZo.ReversiD.Utils;
    using BraleZo.ReversiD.Views;
    using pumpkin.display;
    using System;
    using System.Collections;
    using UnityEngine;

    using System.Collections.Generic;

    public class QuestListViewController : AbstractBattleListViewController
    {
        public QuestListViewController(DisplayObjectContainer container) : base(container)
        {
            base.Content = Content.QUEST_AREA;
            base.Title = "クエスト";
            base.mScheduleButtonEnabled = false;
            // This value shifts each cell's height by 25 units less than the base layout uses.
            base.mCellHeightOffset = -25f;
            base.mDisplayBattleAreaType = BattleAreaType.QUEST;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            this.StartAppearTask();
        }

        protected override void AddViews()
        {
            // The model is refreshed before the bonus plate and list read it, so both use current
            // data.
            this.mQuestModel.UpdateAll();
            // The bonus plate is added before the base views, and GetListViewContentRect shrinks
            // the list by the plate's height when a plate exists.
            base.AddBonusPlateToNavigationBar(this.mQuestModel.CurrentBonusList);
            base.AddViews();
            base.ShowLiliaNavPanelIfRequired(LiliaStatusBit.QUEST, delegate {
                this.AlertAreaLimitIfRequired();
            });
        }

        private bool AlertAreaLimitIfRequired()
        {
            int maxAreaCount = this.mQuestModel.BattleAreaList.MaxAreaCount;
            // The alert shows only when all quests are cleared and the saved count differs from
            // the current maximum. Storing the maximum afterward limits it to once per distinct
            // value: with a maximum of 10 and a saved 8, it alerts and saves 10, then stays silent
            // until the maximum changes.
            if (this.mQuestModel.IsQuestAllCleared && (UserPrefs.ClearedQuestAllAreasCount != maxAreaCount))
            {
                AlertsFactory.CreateAreaLimit(CameraHelper.AlertLayer, null);
                UserPrefs.ClearedQuestAllAreasCount = maxAreaCount;
                return true;
            }
            return false;
        }

        protected override AppDisplayObjectContainer CreateListHeaderView()
        {
            return new AppDisplayObjectContainer();
        }

        protected override BattleAreaCell CreateCell()
        {
            return new BattleAreaQuestCell(new Action<ITableCell>(this.SelectCell));
        }

        protected override void UpdateCell(BattleAreaCell cell)
        {
            base.UpdateCell(cell);
            // The guide icon can appear only on the first cell, and only when the helper asks for
            // it there.
            cell.LiliaIconEnabled = (cell.Index == 0) && LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUEST);
            // The flag icon is hidden whenever the guide icon is shown, so the two never appear
            // together.
            cell.SetFlagIconVisibility(!cell.LiliaIconEnabled);
        }

        protected override List<BattleAreaModel> GetActiveBattleAreaList()
        {
            // The model is refreshed on each call, so the list reflects the latest clear state.
            mQuestModel.UpdateAll();
            return this.mQuestModel.DisplayAreaList;
        }

        protected override float GetContentTopMargin()
        {
            int adjustedMargin = 0x1c;
            // 20 minus 28 gives a top margin of -8, which pulls the list upward.
            return (20f - adjustedMargin);
        }

        protected override Rect GetListViewContentRect()
        {
            Rect rect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            if (base.mBonusPlateView_mc != null)
            {
                // Moving the top down and shrinking the height by the same amount keeps the bottom
                // edge fixed. For example, a 60-unit plate gives y + 60 and height - 60.
                rect.y += base.mBonusPlateView_mc.BaseHeight;
                rect.height -= base.mBonusPlateView_mc.BaseHeight;
            }
            return rect;
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override bool IsPvP
        {
            get
            {
                return false;
            }
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.QUEST;
        }

        protected override void CompleteAppearTask()
        {
            base.CompleteAppearTask();
            BattleAreaModel latestBattleArea = this.mQuestModel.LatestBattleArea;
            // The new options start with any battle id the caller requested.
            NavigationOptions options = new NavigationOptions {
                BattleId = base.CurrentNavigationOptions.BattleId
            };
            // After returning from clearing the latest area, the target becomes the latest area's
            // id. When every quest is cleared it becomes null instead, and the list is shown.
            if (base.CurrentNavigationOptions.WasReturnedFromClearingQuestArea(latestBattleArea.No, latestBattleArea.IsCleared))
            {
                if (this.mQuestModel.IsQuestAllCleared)
                {
                    options.BattleId = null;
                }
                else
                {
                    options.BattleId = latestBattleArea.Id;
                }
            }
            // Views are built only when no navigation happens; a navigation goes to the target
            // area instead of building the list.
            if (options.BattleId != null)
            {
                base.NavigateBattleDetailIfPossible(options.BattleId, options);
            }
            else
            {
                this.AddViews();
            }
        }

        protected override void NavigateBattleDetail(BattleAreaModel battleArea, INavigationOptions navigationOptons = null)
        {
            // Selecting a quest area opens its stage list rather than a battle detail screen.
            this.PushSelectBattleStageListViewController(battleArea, navigationOptons);
        }

        private IEnumerator RetrieveQuestData()
        {
            // The quest model is fetched only once; later appearances reuse it.
            if (this.mQuestModel == null)
            {
                QuestAPICache apiCache = new QuestAPICache();
                apiCache.Retrieve(delegate (QuestModel quests) {
                    this.mQuestModel = quests;
                    // The cache is destroyed in both callbacks, once the result or the error has
                    // been handled.
                    apiCache.Destroy();
                }, delegate (APIError apiError) {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (IAlert alert, int index) => {
                        // Closing the error alert pops this controller.
                        base.NavigationController.PopViewController();
                    }, "閉じる");
                    apiCache.Destroy();
                });
                // The task stays here, one frame at a time, until the success callback stores the
                // model.
                while (this.mQuestModel == null)
                {
                    yield return null;
                }
            }
        }

        private void StartAppearTask()
        {
            MainScene.Instance.Lock(true);
            // The short wait runs first, then the fetch, and CompleteAppearTask runs only after
            // the model exists.
            this.mAppearTask = Routine.Serial(new IEnumerator[] { Routine.Wait(0.1f), this.RetrieveQuestData(), Routine.Func(new Action(this.CompleteAppearTask)) });
            UnityUtils.StartCoroutine(this.mAppearTask);
        }

        private QuestModel mQuestModel;
    }
}
