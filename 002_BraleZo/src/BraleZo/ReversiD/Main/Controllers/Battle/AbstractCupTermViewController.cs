/*
 * Serves as the common base for the screens shown during each phase of a cup event. Create reads
 * the current schedule term of the cup's battle area and builds the matching subclass. Each
 * subclass loads its assets and then adds one term-specific view into mCupTermView_mc. This class
 * supplies the shared actions those views call back into: deck editing, the ranking screen and the
 * detail web page. Views are torn down through RemoveViews, which also destroys the cup view, and
 * rebuilt through AddViews, so deck editing hides the screen and restores it when the modal
 * closes.
 */
using UnityEngine;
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
		public abstract class AbstractCupTermViewController : AbstractBattleDetailViewController
		{
				/// <summary>
				/// Term this controller stands for. Subclasses pass a fixed value, so a battle-term
				/// controller built during TRUCE still holds BATTLE.
				/// </summary>
				protected BattleScheduleTerm				mTerm;
				protected CupInfoModel						mCupInfo;
				/// <summary>
				/// The one term-specific view currently attached, or null after RemoveCupView;
				/// subclasses assign it in their own AddViews.
				/// </summary>
				protected AbstractCupTermView				mCupTermView_mc;

				public AbstractCupTermViewController(DisplayObjectContainer container, BattleScheduleTerm term, CupInfoModel cupInfo)
						: base(container, Content.PVP_CUP, cupInfo.BattleArea)
				{
						mTerm		= term;
						mCupInfo	= cupInfo;
				}

				////////////////////////////////////////////////////////////////////////////////
				// public

				public static AbstractCupTermViewController Create(DisplayObjectContainer container, CupInfoModel cupInfo)
				{
						var schedule = BattleAreaHelper.GetScheduleNow(cupInfo.BattleArea);
						AbstractCupTermViewController controller = null;
						// TRUCE falls through to the BATTLE case, so both terms get the same
						// controller. Any other term is logged and the method returns null, so
						// callers receive null in that case.
						switch (schedule.Term)
						{
						case BattleScheduleTerm.PREPARATION:	controller = new CupPreparationTermViewController(container, cupInfo);		break;
						case BattleScheduleTerm.TRUCE:
								// TRUCEとBATTLEは同じBattleViewを利用するのでコントローラも同じにする
						case BattleScheduleTerm.BATTLE:			controller = new CupBattleTermViewController(container, cupInfo);			break;
						case BattleScheduleTerm.TOTALIZATION:	controller = new CupTotalizationTermViewController(container, cupInfo);		break;
						case BattleScheduleTerm.RESULT:			controller = new CupResultTermViewController(container, cupInfo);			break;
						default:								UnityEngine.Debug.LogError("Invalid term: " + schedule.Term);				break;
						}
						return controller;
				}

				////////////////////////////////////////////////////////////////////////////////
				// Override

				public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
				{
						base.Appear(animated, destinationContent, navigationOptions);

						AudioUtils.PlayBGM("mus017");

						// The right-hand navigation button opens the same detail page as the
						// view's detail callback, and Disappear clears it again by setting a null
						// item.
						if (NavigationController != null)
						{
							NavigationBarRightItemDetail itemDetail = new NavigationBarRightItemDetail(() => {
								PresentDetailWebViewController();
							});
							NavigationController.NavigationBar.SetRightItem(itemDetail, 12f);
						}
				}

				public override void Disappear(bool animated)
				{
						NavigationController.NavigationBar.SetRightItem(null, 12f);
						base.Disappear(animated);
				}

				public override void Destroy()
				{
						base.Destroy();
				}

				////////////////////////////////////////////////////////////////////////////////
				// Protected

				protected void PresentModalEditDeckView(int targetDeckNo = 0)
				{
						// 編集可能かを追加でチェック
						if (BattleAreaHelper.EditableDeckTerm(mArea) == false)
						{
								// Editing is refused with an alert before any view is removed, so
								// the screen stays intact when the term does not allow deck
								// changes.
								AlertsFactory.CreateCantEditEventDeck(CameraHelper.AlertLayer, null);
								return;
						}

						// 既存Viewを削除してから、新しいViewを表示する
						RemoveViews();

						// [option]targetDeckNoがセットされていたら、そのデッキNoを開く
						PresentEventDeckModalNavigationController(DeckType.CUP,
																		  targetDeckNo,
																		  mCupInfo.BattleArea,
																		  true,
																		  true,
																		  (sender) => {
								// 配置しなおす
								AddViews();
						});
				}

				protected void PushRankingViewController()
				{
						// The ranking screen receives this controller's term, which decides
						// whether it adds its extra note for the RESULT term.
						CupRankingViewController	controller	= new CupRankingViewController(mContainer_mc, mTerm, mCupInfo.BattleArea);
						NavigationController.PushViewController(controller);
				}

				protected void PresentDetailWebViewController()
				{
						PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, mCupInfo.BattleArea.DescriptionURL);
				}

				protected void RemoveCupView()
				{
						// The null check makes a repeated call do nothing, for example when
						// RemoveViews runs after the view is already gone.
						if (mCupTermView_mc != null)
						{
								mCupTermView_mc.Destroy();
								mView_mc.removeChild(mCupTermView_mc);
								mCupTermView_mc = null;
						}
				}

				protected override void AddViews()
				{
						base.AddViews();
				}

				protected override void RemoveViews()
				{
						// Base views are removed first, then the cup view is destroyed and
						// detached.
						base.RemoveViews();

						RemoveCupView();
				}
		}
}
