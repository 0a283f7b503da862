/*
 * Shows the cup screen for the TOTALIZATION term. Appear locks the scene, loads the cup bundle,
 * refreshes the battle area model, unlocks and adds a CupTotalizationTermView. Only the detail
 * callback is wired, so the view offers no deck editing, battle start or ranking.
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
		public class CupTotalizationTermViewController : AbstractCupTermViewController
		{
				public CupTotalizationTermViewController(DisplayObjectContainer container, CupInfoModel cupInfo)
						: base(container, BattleScheduleTerm.TOTALIZATION, cupInfo)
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
						// The lock covers bundle loading and is released in the last step, just
						// before the view is added.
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
						// No animation flag is kept. RemoveViews comes from the base class, which
						// destroys this view through RemoveCupView.
						mCupTermView_mc = new CupTotalizationTermView(rect, mCupInfo);
						mCupTermView_mc.SetDetailCallback(() => {
								PresentDetailWebViewController();
						});
						mView_mc.addChild(mCupTermView_mc);
				}
		}
}
