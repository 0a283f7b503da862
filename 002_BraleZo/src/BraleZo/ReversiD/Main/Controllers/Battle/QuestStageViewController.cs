/*
 * Stage selection screen for a single quest area. Appear calls the main scene Lock with false,
 * waits 0.15 seconds, builds a heaven or hell stage view from the area's Env, opens it and
 * unlocks. Taps on a stage go straight to the owner's selection callback, while the close callback
 * is forwarded at most once. Disappear and Destroy both remove the view, and Reload lets the owner
 * redraw stages after a stamina change.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.Quest;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
    /// <summary>
    ///     クエストのステージ選択フロア「Stage」の ViewController
    /// </summary>
    public class QuestStageViewController : AppViewController
    {
        // ==================================================
        //
        //  Properties
        //
        // ==================================================

        private ImmutableBattleAreaModel mArea;
        /// <summary>
        /// Called with the stage model each time a stage is tapped.
        /// </summary>
        private System.Action<ImmutableBattleStageModel> mSelectStageCallback;
        /// <summary>
        /// AreaMapのClose[X]押下時だけ呼ぶ
        /// </summary>
        private System.Action mCloseCallback;
        private AbstractQuestStageView mSelectStageView_mc;

        // ==================================================
        //
        //  Public
        //
        // ==================================================

        public QuestStageViewController(AppDisplayObjectContainer container, ImmutableBattleAreaModel area,
            System.Action<ImmutableBattleStageModel> selectStageCallback, System.Action closeCallback) : base(container)
        {
            this.Content = Content.QUEST_STAGE;
            mArea = area;
            mSelectStageCallback = selectStageCallback;
            mCloseCallback = closeCallback;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN,
            INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            MainScene.Instance.Lock(false);
            // Runs as a coroutine, so Appear returns before the view exists.
            UnityUtils.StartCoroutine(Routine.Serial(
                Routine.Wait(0.15f),
                Routine.Func(AddSelectStageView),
                Routine.Func(() => {
                    Open();
                    MainScene.Instance.Unlock();
                })
            ));
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
            RemoveSelectStageView();
        }

        public override void Destroy()
        {
            RemoveSelectStageView();
            base.Destroy();
        }

        /// <summary>
        ///     各ステージViewを再ロード
        ///     スタミナが変更された場合に使用
        /// </summary>
        public void Reload()
        {
            // Used by QuestAreaController after a successful stamina check, while this view is
            // shown.
            mSelectStageView_mc.Reload();
        }

        // ==================================================
        //
        //  Private
        //
        // ==================================================

        private void AddSelectStageView()
        {
            // Removing first keeps a single stage view on the container.
            RemoveSelectStageView();

            mSelectStageView_mc = CreateSelectStageView((selectedStage) =>
            {
                mSelectStageCallback(selectedStage);
            }, () =>
            {
                // Nulling after the first call makes the close callback fire at most once, even if
                // the view reports close again.
                if (mCloseCallback != null)
                {
                    mCloseCallback();
                    mCloseCallback = null;
                }
            });
            mView_mc.addChild(mSelectStageView_mc);
        }

        private void Open()
        {
            // Open is skipped when no view exists at that moment.
            if (mSelectStageView_mc != null)
            {
                mSelectStageView_mc.Open();
            }
        }

        private AbstractQuestStageView CreateSelectStageView(System.Action<ImmutableBattleStageModel> selectedCallback, System.Action closeCallback)
        {
            // HEAVEN gets the heaven view; every other Env value gets the hell view.
            if (mArea.Env == Env.HEAVEN)
            {
                return new QuestStageViewHeaven(mArea, selectedCallback, closeCallback);
            }

            return new QuestStageViewHell(mArea, selectedCallback, closeCallback);
        }

        private void RemoveSelectStageView()
        {
            if (mSelectStageView_mc != null)
            {
                mSelectStageView_mc.Destroy();
                mView_mc.removeChild(mSelectStageView_mc);
                mSelectStageView_mc = null;
            }
        }
    }
}
