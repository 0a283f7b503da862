/*
 * Drives the stage list of an event area on top of AbstractEventDetailViewController. Each Appear
 * locks the main scene and runs a serial routine: event audio is loaded and played when required,
 * one fixed time step passes, then the scene is unlocked, the area model is refreshed and views
 * are built. AddViews and RemoveViews extend the base so the stage list is added and removed with
 * the base views. Choosing a stage runs session and class-star checks, computes the current
 * stamina cost, and on the check result either pushes deck selection with the area's bonus list or
 * reconnects PvP.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Utils;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
    /// <summary>
    ///     Event Stage Listの ViewController
    /// </summary>
    public class EventStageListViewController : AbstractEventDetailViewController
    {
        // ==================================================
        //
        //  Properties
        //
        // ==================================================

        private EventStageListView mStageListView_mc;

        // ==================================================
        //
        //  Public
        //
        // ==================================================

        public EventStageListViewController(DisplayObjectContainer container, MutableBattleAreaModel area) :
            base(container, Content.EVENT_STAGE_LIST, area)
        {
            Title = "イベント詳細";
        }

        // ==================================================
        //
        //  Override
        //
        // ==================================================

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN,
            INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            // Runs on every Appear, not only the first, so the views are rebuilt each time the
            // screen is shown.
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        // ==================================================
        //
        //  Private
        //
        // ==================================================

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

        private void StartAppearTask()
        {
            MainScene.Instance.Lock(true);
            // Kept in the base mAppearTask field so the base class can reach the running routine.
            mAppearTask = Routine.Serial(
                LoadAndPlayEventAudioIfRequired(),
                Routine.Wait(UnityEngine.Time.fixedDeltaTime),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    // The model is refreshed before AddViews so the new stage list reads current
                    // data.
                    UpdateBattleAreaModel();
                    AddViews();
                })
            );
            UnityUtils.StartCoroutine(mAppearTask);
        }

        private void AddStageListView()
        {
            // Removing first keeps at most one stage list on the view.
            RemoveStageListView();
            // The list is placed below the header banner and reports the tapped stage by index.
            mStageListView_mc = new EventStageListView(mArea, GetHeaderBannerBottom(), (selectedIndex) => { SelectStage(selectedIndex); });
            // Click sound for stage taps follows the area's StageSelectClick setting.
            mStageListView_mc.SetSeClickEnabled(mArea.StageSelectClick);
            mView_mc.addChild(mStageListView_mc);
        }

        private void RemoveStageListView()
        {
            if (mStageListView_mc != null)
            {
                mStageListView_mc.Destroy();
                mView_mc.removeChild(mStageListView_mc);
                mStageListView_mc = null;
            }
        }

        private void SelectStage(int selectedIndex)
        {
            CheckCanPlayBattle(selectedIndex);
        }

        private void CheckCanPlayBattle(int selectedStageIndex)
        {
            // Either failed validation stops here; no stamina check and no PvP change happen.
            if (!ValidateInSession()) {
                return;
            }
            if (!ValidateNeedClassStar()) {
                return;
            }

            // Stage is read before the asynchronous check so the callback pushes the stage that
            // was tapped.
            var selectedStage = mArea[selectedStageIndex];
            // Stamina comes from EventBattleHelper for this stage now, not from a fixed stage
            // value as in the quest flow.
            int stamina = EventBattleHelper.GetEventStageStaminaNow(mArea, selectedStageIndex);
            // Base check reports NONE when play is allowed; any other reason leads to ConnectPvP
            // instead of deck selection.
            CheckCanPlayBattle(stamina, (newReason) => {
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
}
