/*
 * Event-battle variant of the deck list, used as the top screen of the event deck modal. Its
 * appear task loads the card-box SWF bundles and the deck list, then CompleteAppearTask builds the
 * page and a footer whose done button fires the completion callback. A missing deck list becomes
 * an alert whose close also completes. The rule alert pops up by itself once per event area,
 * tracked in UserPrefs.
 */
using System;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Utils;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class EventDeckListViewController : DeckListViewController
    {
        /// <summary>
        /// Set after a successful build. StartAppearTask then calls CompleteAppearTask directly,
        /// skipping the bundle load and the fetch.
        /// </summary>
        private bool mCompletedAppearTask;
        private BattleAreaModel mBattleArea;
        private Action mCompleteCallback;
        private EditDeckViewFooter mFooter_mc;

        public EventDeckListViewController(DisplayObjectContainer container, DeckType targetDeckType, BattleAreaModel battleArea, Action completeCallback) : base(container, targetDeckType)
        {
            mBattleArea = battleArea;
            mCompleteCallback = completeCallback;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, BraleZo.ReversiD.Main.Models.INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }

        public override void Disappear(bool animated)
        {
            // The footer is a child of mView_mc and is rebuilt by CompleteAppearTask on the next
            // appear.
            RemoveFooter();
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            RemoveFooter();
            base.Destroy();
        }

        protected override void StartAppearTask()
        {
            // アセットダウンロード後に呼ばれることもあるので、すでにデータを取得完了している場合はそのまま処理する
            if (mCompletedAppearTask)
            {
                CompleteAppearTask();
                return;
            }

            MainScene.Instance.Lock();
            mAppearTask = Routine.Serial
            (
                LoadSwfBundles(LinkageSWF.CARD_BOX),
                RetrieveDeckList(),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    CompleteAppearTask();
                })
            );
            UnityUtils.StartCoroutine(mAppearTask);
        }

        protected override void OnDeckListViewAdded()
        {
            if (mBattleArea == null)
            {
                return;
            }

            string eventAreaId = mBattleArea.Id;
            // Keyed by the battle area id, so each area's rules pop up once; without a battle area
            // nothing is shown.
            if (!UserPrefs.ExistEventDeckRuleAlert(eventAreaId))
            {
                ShowRuleAlert();
                UserPrefs.SaveEventDeckRuleAlert(eventAreaId);
            }
        }

        protected override float GetChildContentBottomMargin()
        {
            // Pushed edit controllers get a zero bottom margin here instead of the tab bar height.
            return 0f;
        }

        private void CompleteAppearTask()
        {
            // デッキ情報が取得できていない場合は警告を出して、閉じる
            if (TargetDeckList == null)
            {
                // Without a deck list, the alert names the area when one is set, and closing the
                // alert ends the flow through Complete.
                AlertsFactory.CreateCantRetrieveEventDeck(CameraHelper.AlertLayer, mBattleArea != null ? mBattleArea.Name : null, delegate(IAlert sender, int index)
                {
                    Complete();
                });
                return;
            }
            AddChildren();
            AddFooter();
            mCompletedAppearTask = true;
        }

        private void AddFooter()
        {
            RemoveFooter();
            mFooter_mc = new EditDeckViewFooter(delegate()
            {
                Complete();
            }, delegate()
            {
                ShowRuleAlert();
            });
            mView_mc.addChild(mFooter_mc);
        }

        private void RemoveFooter()
        {
            if (mFooter_mc != null)
            {
                mFooter_mc.Destroy();
                mView_mc.removeChild(mFooter_mc);
                mFooter_mc = null;
            }
        }

        private void Complete()
        {
            // Runs the callback at most once, so the footer and the failure alert can't both fire
            // it.
            if (mCompleteCallback != null)
            {
                mCompleteCallback();
                mCompleteCallback = null;
            }
        }
    }
}
