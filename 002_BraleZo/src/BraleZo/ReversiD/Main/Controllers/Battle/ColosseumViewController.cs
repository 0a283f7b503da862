/*
 * Runs the colosseum battle screen. On appearing it may set a navigation-bar button (event rules
 * for cup colosseums, otherwise an event detail page) and starts a serial task. The task fetches
 * area detail only when the area has no rewards yet, loads event audio and the colosseum assets,
 * then unlocks the scene and builds the view. The view's callbacks lead to card details, the cup
 * deck editor or the battle check, which may start the ready flow. While that flow runs, this
 * controller listens for the ready navigation's incomplete-deck event and opens the deck editor in
 * response.
 */
namespace BraleZo.ReversiD.Main.Controllers.Battle
{
    using BraleZo.ReversiD;
    using BraleZo.ReversiD.Alerts;
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Main.Events;
    using BraleZo.ReversiD.Main.Helpers;
    using BraleZo.ReversiD.Main.Models;
    using BraleZo.ReversiD.Main.Views;
    using BraleZo.ReversiD.Main.Views.Battle;
    using BraleZo.ReversiD.Models;
    using BraleZo.ReversiD.Utils;
    using pumpkin.display;
    using pumpkin.events;
    using System;
    using System.Collections;
    using UnityEngine;

    using System.Collections.Generic;

    public class ColosseumViewController : AbstractBattleDetailViewController
    {
        /// <summary>
        /// The area passed in is kept by the base class as mArea; it may later be replaced by the
        /// fetched detail area.
        /// </summary>
        public ColosseumViewController(DisplayObjectContainer container, VsPlayerModel vsPlayerModel, BattleAreaModel area) : base(container, Content.PVP_COLOSSEUM, area)
        {
            this.mVsPlayerModel = vsPlayerModel;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            if (base.NavigationController != null)
            {
                if (this.mArea.IsCupColosseum)
                {
                    // Cup colosseums always get the rule button, even when a detail URL exists,
                    // because this branch is checked first.
                    NavigationBarRightItemDetail item = new NavigationBarRightItemDetail(delegate {
                        this.PresentEventRule();
                    });
                    base.NavigationController.NavigationBar.SetRightItem(item, 12f);
                }
                else if (StaticData.Instance.ExistsDetailURL)
                {
                    // The id and category name are read now and captured by the delegate, so a
                    // later change to mArea does not change the page it opens.
                    string eid = this.mArea.ColosseumShortId;
                    string categoryName = BattleAreaHelper.GetEventCategoryName(this.mArea.EventType);
                    NavigationBarRightItemDetail detail = new NavigationBarRightItemDetail(delegate {
                        this.PresentEventDetail(eid, categoryName);
                    });
                    base.NavigationController.NavigationBar.SetRightItem(detail, 12f);
                }
            }
            // The task runs even without a navigation controller; only the bar button depends on
            // it.
            this.StartAppearTask();
        }

        public override void Destroy()
        {
            this.UnregisterPvpReadyEvents();
            base.Destroy();
        }

        public override void Disappear(bool animated)
        {
            // These are the same conditions Appear used to set the button, so the button is
            // cleared only when one was set.
            if (StaticData.Instance.ExistsDetailURL || this.mArea.IsCupColosseum)
            {
                base.NavigationController.NavigationBar.SetRightItem(null, 12f);
            }
            // Leaving the screen drops the ready-flow subscription so a later deck event cannot
            // open an editor from a hidden controller.
            this.UnregisterPvpReadyEvents();
            base.Disappear(animated);
        }

        private void OnPvPReadyStartEditDeckEvent(object sender, PvPReadyEditIncmpleteDeckEvent args)
        {
            // The handler unsubscribes itself first, so one ready session opens at most one
            // editor.
            this.UnregisterPvpReadyEvents();
            this.PresentModalEditDeckView(args.DeckNo);
        }

        protected override void AddViews()
        {
            base.AddViews();
            Rect contentRect = base.GetContentRect();
            // Read before the view exists so the start animation knows whether a reward was just
            // earned in this colosseum.
            bool didGetReward = base.CurrentNavigationOptions.DidGetRewardByColosseumJustBefore(this.mArea);
            this.mColosseumView_mc = new BraleZo.ReversiD.Main.Views.Battle.ColosseumView(contentRect, this.mArea, delegate (ImmutableRewardModel reward) {
                // The reward's card is copied into a mutable model before the detail screen gets
                // it.
                base.PresentOthersCardDetail(reward.Card.CopyAsMutableCardModel(), null);
            }, delegate {
                this.PresentModalEditDeckView(0);
            }, delegate {
                this.CheckCanPlayBattle();
            });
            this.mView_mc.addChild(this.mColosseumView_mc);
            if (this.IsDairyColosseum)
            {
                // For daily colosseums the animation waits until the guide panel's callback runs;
                // other colosseums animate at once.
                base.ShowLiliaNavPanelIfRequired(LiliaStatusBit.DAIRY_COLOSSEUM, delegate {
                    this.mColosseumView_mc.StartAnimation(didGetReward, true, 0f);
                });
            }
            else
            {
                this.mColosseumView_mc.StartAnimation(didGetReward, true, 0f);
            }
        }

        private void CheckCanPlayBattle()
        {
            if (base.ValidateInSession())
            {
                // Once every reward is received, only an alert is shown and no battle starts.
                if (BattleAreaHelper.IsAllRewardsReceived(this.mArea))
                {
                    AlertsFactory.CreateAlreadyClearColosseum(CameraHelper.AlertLayer, null);
                }
                else
                {
                    int currentStamina = BattleAreaHelper.GetBattleStaminaNow(this.mArea);
                    // When the base check reports any reason other than NONE, ConnectPvP is
                    // called; only NONE starts the ready flow.
                    base.CheckCanPlayBattle(currentStamina, delegate (BattleDisableReason newReason) {
                        if (newReason != BattleDisableReason.NONE)
                        {
                            this.ConnectPvP();
                        }
                        else
                        {
                            this.StartReady();
                        }
                    });
                }
            }
        }

        private IEnumerator RetrieveColosseumDetail()
        {
            // A fetch happens only when the area has no reward list (null or empty); otherwise the
            // step ends at once.
            if ((this.mArea.Rewards == null) || (this.mArea.Rewards.Count <= 0))
            {
                bool waiting = true;
                ColosseumDetailAPI api = new ColosseumDetailAPI(UserManager.Instance.Session);
                // On success both the shared player model and this controller switch to the
                // fetched area, so later steps see its rewards.
                api.RegisterCallback(delegate (AppAPI sender, BattleAreaModel detailArea) {
                    waiting = false;
                    if (this.mVsPlayerModel != null)
                    {
                        this.mVsPlayerModel.UpdateBattleArea(detailArea);
                    }
                    this.mArea = detailArea;
                }, delegate (AppAPI sender, APIError apiError) {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (IAlert alert, int index) => {
                    }, "閉じる");
                });
                api.Send(this.mArea.Id);
                // Yields one frame at a time until the success callback clears the flag.
                while (waiting)
                {
                    yield return null;
                }
            }
        }

        protected void PresentEventRule()
        {
            base.PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, this.mArea.DescriptionURL, null);
        }

        protected void PresentModalEditDeckView(int targetDeckNo = 0)
        {
            base.PresentEventDeckModalNavigationController(DeckType.CUP, targetDeckNo, this.mArea, true, false, delegate (EventDeckModalNavigationController sender) {
            });
        }

        private void RegisterPvPReadyEvents()
        {
            if (MainScene.Instance.PvPReadyNavigation != null)
            {
                this.UnregisterPvpReadyEvents();
                // Unsubscribing first keeps at most one subscription, since adding the same
                // handler twice would make it fire twice.
                MainScene.Instance.PvPReadyNavigation.EditIncompleteDeckEvent += new EventHandler<PvPReadyEditIncmpleteDeckEvent>(this.OnPvPReadyStartEditDeckEvent);
            }
        }

        protected override void RemoveViews()
        {
            base.RemoveViews();
            // The colosseum view is destroyed and detached, then nulled so a second call does
            // nothing.
            if (this.mColosseumView_mc != null)
            {
                this.mColosseumView_mc.Destroy();
                this.mView_mc.removeChild(this.mColosseumView_mc);
                this.mColosseumView_mc = null;
            }
        }

        protected void StartAppearTask()
        {
            MainScene.Instance.Lock(true);
            // Order matters: the area detail must arrive before UpdateBattleAreaModel and AddViews
            // read it, and the colosseum assets must be loaded before the view is built. The scene
            // stays locked until the final step.
            this.mAppearTask = Routine.Serial(new IEnumerator[] { this.RetrieveColosseumDetail(), base.LoadAndPlayEventAudioIfRequired(), base.LoadSwfBundles(new string[][] { LinkageSWF.COLOSSEUM }), Routine.Func(delegate {
                base.UpdateBattleAreaModel();
                MainScene.Instance.Unlock();
                this.AddViews();
            }) });
            UnityUtils.StartCoroutine(this.mAppearTask);
        }

        private void StartReady()
        {
            // The handler is attached before the ready flow starts, so an incomplete-deck event
            // from that flow reaches this controller.
            this.RegisterPvPReadyEvents();
            PvPReadyHelper.StartColosseum(new ColosseumReadyInfoModel(this.mArea));
        }

        private void UnregisterPvpReadyEvents()
        {
            if (MainScene.Instance.PvPReadyNavigation != null)
            {
                // Removal with a new delegate works because delegates to the same method on the
                // same instance compare equal.
                MainScene.Instance.PvPReadyNavigation.EditIncompleteDeckEvent -= new EventHandler<PvPReadyEditIncmpleteDeckEvent>(this.OnPvPReadyStartEditDeckEvent);
            }
        }

        public bool IsDairyColosseum
        {
            get
            {
                return this.mArea.IsDairyColosseum;
            }
        }

        private VsPlayerModel mVsPlayerModel;
        private BraleZo.ReversiD.Main.Views.Battle.ColosseumView mColosseumView_mc;
    }
}
