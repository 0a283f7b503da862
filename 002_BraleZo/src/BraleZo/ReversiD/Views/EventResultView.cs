/*
 * Serves as the shared base for event-battle result screens. Show runs the base result display,
 * then the subclass's WinTask or LoseTask chosen by Result, then the back button. Subclasses
 * compose those tasks from ShowRewardView and HideRewardView. These two build the reward panel at
 * screen centre, grow it in from scale zero, and shrink it away again.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;

namespace BraleZo.ReversiD.Views
{
    public abstract class EventResultView : ResultView
    {
        /// <summary>
        /// This is the peak scale for the reward panel's show tween and the start scale for its
        /// hide tween; subclasses may lower it.
        /// </summary>
        protected float REWARD_VIEW_MAX_SCALE = 1f;
        protected DisplayObjectContainer rewardsViewContainer;
        protected RewardsView rewardsView;

        public EventResultView(MovieClip asset, DisplayObject opponentView, Common.BattleResult result, Models.RewardRegistry rewardRegistry, bool isRecovering)
            : base(asset, opponentView, result, rewardRegistry, isRecovering)
        {
            rewardsViewContainer = new DisplayObjectContainer();
        }

        protected override void SetNavigation()
        {
            this.nav = MainBattleBridge.CreateNavigationBar("対戦結果", Common.PvPType.CUP);
            var nav = this.nav;
            nav.scaleY = nav.scaleX = 1f / UniSWFUtils.fluidScale;
            header.addChildAt(this.nav, this.Asset.numChildren - 1);
            this.nav.x = this.nav.width / 2f * -1f;
        }

        protected IEnumerator ShowRewardView()
        {
            var point = new UnityEngine.Vector2(Screen.width / 2, Screen.height / 2 - 20);
            point = this.globalToLocal(point);
            this.rewardsViewContainer.x = point.x;
            // On tablets the panel sits 30 pixels higher than the screen-centre point.
            this.rewardsViewContainer.y = !UnityUtils.IsTablet ? point.y : point.y - 30;
            // The panel starts hidden at zero scale; the tween's OnStart makes it visible as it
            // grows.
            this.rewardsViewContainer.scaleY = this.rewardsViewContainer.scaleX = 0f;
            this.rewardsViewContainer.visible = false;
            // The first press on the panel clears waiting so a pending tap wait can finish, and
            // the handler then removes itself.
            this.rewardsViewContainer.addEventListener(MouseEvent.MOUSE_DOWN, (CEvent e) =>
            {
                waiting = false;
                this.rewardsViewContainer.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
            });
            this.addChild(this.rewardsViewContainer);

            var battleContMovie = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "mission");
            var RewardsViewMC = battleContMovie.getChildByName<MovieClip>("rewards");
            this.rewardsView = new RewardsView(RewardsViewMC);
            // The rewards view is built from the event win count.
            this.rewardsView.Build(MainBattleBridge.EventWinCount());

            var rewardPlateView = MainBattleBridge.CreateRewardPlateView();
            rewardPlateView.Update(MainBattleBridge.ChoiceReward());
            // Centres the plate horizontally; a width of 300 gives x = -150.
            rewardPlateView.x = -rewardPlateView.width / 2f;
            rewardPlateView.y = 180f;
            // Negates and halves the view's current offset; x = 100 becomes -50.
            this.rewardsView.x = -this.rewardsView.x / 2f;
            this.rewardsView.y = -this.rewardsView.y / 2f;

            this.rewardsViewContainer.addChild(rewardPlateView);
            this.rewardsViewContainer.addChild(this.rewardsView);

            return Routine2.Serial(
                Tween.Create(0, REWARD_VIEW_MAX_SCALE, 0.4f, 0, Easing.easeOutBack).OnStart(() =>
                {
                    // A different sound plays for the last event battle.
                    AudioManager.PlayAudioEvent(!MainBattleBridge.IsLastEventBattle() ? "sfx_sys063_s" : "sfx_sys062_s");
                    this.rewardsViewContainer.visible = true;
                }).OnUpdate(v =>
                {
                    ((DisplayObject)rewardsViewContainer).scaleY = ((DisplayObject)rewardsViewContainer).scaleX = v;
                }).ToRoutine()
            );
        }

        protected IEnumerator HideRewardView()
        {
            return Tween.Create(REWARD_VIEW_MAX_SCALE, 0, 0.2f, 0, Easing.easeInExpo)
                .OnUpdate(v =>
                {
                    ((DisplayObject)rewardsViewContainer).scaleY = ((DisplayObject)rewardsViewContainer).scaleX = v;
                }).OnComplete(() =>
                {
                    rewardsViewContainer.RemoveFromDisplayList();
                })
                .ToRoutine();
        }

        protected abstract IEnumerator WinTask();

        protected abstract IEnumerator LoseTask();

        public override IEnumerator Show()
        {
            IEnumerator eResult;
            // Results other than WIN or LOSE skip straight from the base display to the back
            // button.
            if (Result == Common.BattleResult.WIN) { eResult = WinTask(); }
            else if (Result == Common.BattleResult.LOSE) { eResult = LoseTask(); }
            else { eResult = Routine2.Empty(); }

            return Routine2.Serial(
                base.Show(),
                eResult,
                ShowBackBtn()
            );
        }
    }
}
