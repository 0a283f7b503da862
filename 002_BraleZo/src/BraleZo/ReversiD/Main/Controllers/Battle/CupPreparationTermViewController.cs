/*
 * Shows the cup screen for the PREPARATION term. Appear locks the scene, loads the cup bundle,
 * refreshes the battle area model, unlocks and adds a CupPreparationTermView. That view gets only
 * deck-editing and detail callbacks, so no battle can be started and no ranking opened from it.
 * RemoveViews is inherited, so the deck editor's removal and rebuild of views also recreates this
 * view.
 */
using UnityEngine;
using System;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
		public class CupPreparationTermViewController : AbstractCupTermViewController
		{
				public CupPreparationTermViewController(DisplayObjectContainer container, CupInfoModel cupInfo)
						: base(container, BattleScheduleTerm.PREPARATION, cupInfo)
				{}

				////////////////////////////////////////////////////////////////////////////////
				// Override

				public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
				{
						base.Appear(animated, destinationContent, navigationOptions);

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

				protected void StartAppearTask()
				{
						MainScene.Instance.Lock ();
						mAppearTask = Routine.Serial(
								LoadSwfBundles(LinkageSWF.CUP),
								Routine.Func(() => {
										UpdateBattleAreaModel();
										MainScene.Instance.Unlock();
										AddViews();
								})
						);
						UnityUtils.StartCoroutine(mAppearTask);
				}

				////////////////////////////////////////////////////////////////////////////////
				// Protected

				protected override void AddViews()
				{
						base.AddViews();
						AddCupTermView();
				}

				private void AddCupTermView()
				{
						var rect		= GetContentRect();
						// Each AddViews call builds a new view. No first-time animation flag is
						// kept here, unlike in the battle and result controllers.
						mCupTermView_mc = new CupPreparationTermView(rect, mCupInfo);
						mCupTermView_mc.SetDeckCallback(() => {
								PresentModalEditDeckView();
						});
						mCupTermView_mc.SetDetailCallback(() => {
								PresentDetailWebViewController();
						});
						mView_mc.addChild(mCupTermView_mc);
				}
		}
}
