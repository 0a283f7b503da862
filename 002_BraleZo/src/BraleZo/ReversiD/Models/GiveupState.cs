/*
 * Shows the give-up confirmation over a battle and acts on the player's choice. Start turns off
 * the board pieces, hides character details, and runs a coroutine that loads the give-up SWF
 * bundles, clears both sides' status icons, and then shows the view. While the UI slides out, the
 * view waits for a tap. Retry reverts the give-up and returns to the player's turn, while give up
 * records HP and turn count on the battle and moves to END. The hardware back key acts as retry.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Meta;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Presentations.Pieces;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.events;
using BackstagePresentation = BraleZo.ReversiD.Presentations.BackstagePresentation;

namespace BraleZo.ReversiD.Models
{
	public class GiveupState : BattleState, IBattleState
	{
		/// <summary>
		/// Created inside ShowGiveUpView; TearDown removes it unless the result is GIVEUP.
		/// </summary>
		private BattleClearView giveupView;

		public GiveupState (BattleMain main, BattleSnapShoot recoveryInfo = null) : base (main, recoveryInfo)
		{}

		/// <summary>
		/// The bundles are initialized first because the view created later in the chain depends on
		/// them.
		/// </summary>
		public override void Start ()
		{
			UniSWFUtils.StartInteraction ();

			PieceInteractionProxy.Instance.SetEnabledAllPiece (
				new PieceMessage (_gameMaster, false));

			CharaDetailPresentation.Hide ();

			UnityUtils.StartCoroutine(
				Routine.Serial (
					BattleWarmup.InitializeSwfBundles_BattleGiveup (), 
					CleanBattleUI (),
					ShowGiveUpView ()));
		}

		public override void TearDown ()
		{
			// When the battle was given up the view stays up for the END state; after retry,
			// RevertGiveUp has run first, so the view is removed.
			if (_gameMaster.Battle.Result != BattleResult.GIVEUP) {
				UniSWFUtils.RemoveFromDisplayList (giveupView);
			}

			UniSWFUtils.StopInteraction ();

			EnabledBackHardKey (false);
		}

		private IEnumerator CleanBattleUI ()
		{
			PlayerUI.Instance.Icon_status.Clear ();
			EnemyUI.Instance.Icon_status.Clear ();

			yield return null;
		}
			
		private IEnumerator ShowGiveUpView ()
		{
			// Starts empty and is filled inside the Func once giveupView exists, because the show
			// and tap-wait routines need the view. This lets the slide-out and the view run in
			// parallel.
			var waitClearViewTap = Routine.Parallel ();
			var battleEnv = _gameMaster.BattleEnv;
			
			return Routine.Serial (
				Routine.Func (() => {
					giveupView = BattleClearView.Create (
						BattleResult.GIVEUP,
						_gameMaster.Battle.IsFirstPlay,
						true,
						_gameMaster.BattleEnv.IsEvent,
						_gameMaster.RewardRegistry.Rewards,
						_gameMaster.RewardRegistry.FstTmRewards,
						_gameMaster.RewardRegistry.RankUpInfo,
						string.Format (
							"{0} -{1}-", 
							battleEnv.AreaName,
							battleEnv.StageName)
					);

					EnabledBackHardKey (true);

					waitClearViewTap.Add (
						Routine.Serial (
							BattleBGM.LoadSpecificBanks (_gameMaster),
							Routine2.Lazy (() => BattleBGM.PlayEndingSound (_gameMaster))
							, giveupView.Show (),
							WaitTapClearView (giveupView)
						)
					);
				}),
				Routine.Parallel (
					UIPresentation.SlideOut (PlayerType.PLAYER_AND_OPPONENT, true),
					waitClearViewTap
				)
			);
		}
			
		private IEnumerator HideGiveupView ()
		{
            return Routine.Parallel (
                Routine.Serial (
                    UIPresentation.SlideIn (PlayerType.PLAYER_AND_OPPONENT),
                    Routine.Func (BackstagePresentation.PlayerBS.CreateCursor)
                ),
                Routine.Func (() => {
					ChangeState (State.PLAYERS_TURN);
                })
            );
		}

		/// <summary>
		/// Polls each frame until a MOUSE_UP on btn_retry or btn_giveup; taps on any other target
		/// are ignored. Retry sets isCancel as well.
		/// </summary>
		private IEnumerator WaitTapClearView (EventDispatcher view)
		{
			bool isCancel = false;

			bool waiting = true;

			view.addEventListener (MouseEvent.MOUSE_UP, (e) =>
				{
					var target = (DisplayObject) e.target;

					PlayTapSound (target.name);

					if (target.name == "btn_retry")
					{
						isCancel = true;
						waiting = false;
					}
					else if (target.name == "btn_giveup")
					{
						waiting = false;
					}
				});

			while (waiting)
			{
				yield return null;
			}

			view.removeAllEventListeners (MouseEvent.MOUSE_UP);

			// 投了はリザルトジングルを止める
			AudioUtils.StopJingle ();
			
			if (isCancel)
			{
				BackToPlayersTurn ();
			}
			else
			{
				// ギブアップ時のみ battle.setGiveUpを実行
				_gameMaster.Battle.SetGiveUp (_gameMaster.PlayersDeck.CurrentHP, _gameMaster.OpponentsDeck.CurrentHP, _gameMaster.TurnCount);

				BattleState.CurrentState.ChangeState (State.END);
			}
		}

		/// <summary>
		/// HideGiveupView switches to PLAYERS_TURN inside a parallel branch while the UI slides
		/// back in. Pieces are re-enabled and the battle BGM restarts.
		/// </summary>
		private void BackToPlayersTurn ()
		{
			_gameMaster.Battle.RevertGiveUp ();

			UnityUtils.StartCoroutine (HideGiveupView ());
			PieceInteractionProxy.Instance.SetEnabledAllPiece (
				new PieceMessage (_gameMaster, true));

			UnityUtils.StartCoroutine (
				Routine2.Serial (
					BattleBGM.PlayBattleBGM(_main.GameMaster)
				)
			);
		}

		/// <summary>
		/// Only the two dialog buttons make a sound, using the stage's click sound or sfx_sys002
		/// when that is empty.
		/// </summary>
		private void PlayTapSound (string type = null)
		{
			if (type == null) {
				return;
			}

			if (type != "btn_giveup" && type != "btn_retry") {
				return;
			}

			var tapSound = string.IsNullOrEmpty (_gameMaster.BattleEnv.StageSelectClick) ?
				"sfx_sys002" : _gameMaster.BattleEnv.StageSelectClick;

			AudioManager.PlayAudioEvent (tapSound, true);
		}

		/// <summary>
		/// Retry runs before the base alert check, so it happens even while an alert is showing.
		/// The base then unregisters the back key.
		/// </summary>
		protected override void OnBackHardKeyEvent (object sender, HardKeyBackEventArgs args)
		{
			BackToPlayersTurn ();

			base.OnBackHardKeyEvent (sender, args);
		}
	}
}
