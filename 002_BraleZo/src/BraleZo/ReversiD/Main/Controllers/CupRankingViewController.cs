/*
 * Shows the ranking for one cup's battle area. On Appear it locks the scene, loads the ranking
 * assets, fetches the top ranking through CupRankingAPI, and then builds a tab view and a list
 * view whose cells are created and filled from mRankingList. Selecting a tab clears the list and
 * fetches again before refreshing the views: top for the first tab, friend for any other. The list
 * view is removed on Disappear and before each rebuild, and during the RESULT term a note is added
 * to the list's scroll view.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Alerts;

namespace BraleZo.ReversiD.Main.Controllers
{
		public class CupRankingViewController : RankingBaseViewController
		{
				// ================================================================
				// Private field
				// ================================================================

				private IBattleArea									mBattleArea;
				/// <summary>
				/// Null means not fetched yet. RetrieveRanking skips the API call while this holds
				/// a list, so OnSelectTab sets it to null to force a new fetch.
				/// </summary>
				private ImmutableCupRankingListModel				mRankingList;
				/// <summary>
				/// The list view currently attached to mView_mc, or null after RemoveRankingView.
				/// </summary>
				private ListView<RankingCupCell>					mRankingList_mc;

				// ================================================================
				// Private field
				// ================================================================

				private BattleScheduleTerm							mTerm;

				// ================================================================
				// Constructor
				// ================================================================
				
				public CupRankingViewController(DisplayObjectContainer container,
																			BattleScheduleTerm term,
																			IBattleArea battleArea)
						: base(container)
				{
						mTerm		= term;
						mBattleArea	= battleArea;
				}
				
				// ================================================================
				// Override Method
				// ================================================================
				
				public override NavigationBarStyle PreferredNavigationBarStyle()
				{
						return NavigationBarStyle.PURPLE;
				}
				
				public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
				{
						return NavigationBarTitleIcon.EVENT;
				}
				
				public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
				{
						base.Appear(animated, destinationContent, navigationOptions);

						StartAppearTask();
				}

				public override void Disappear(bool animated)
				{
						base.Disappear(animated);

						RemoveRankingView();
				}

				// ================================================================
				// Override Protected Method
				// ================================================================
				

				protected override void RemoveRankingView()
				{
						if (mRankingList_mc != null)
						{
								mRankingList_mc.Destroy();
								mView_mc.removeChild(mRankingList_mc);
								mRankingList_mc = null;
						}
				}
				
				protected override void AddRankingView()
				{
						// Any earlier list is destroyed first, so repeated calls never stack
						// lists.
						RemoveRankingView();

						mRankingList_mc = new ListView<RankingCupCell>(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "TextEmptyRanking"), CreateRankingCell, UpdateRankingCell);
						mRankingList_mc.UpdateTableRect(mRankingRect, 0f, 35f, 30f, 0f);
						// Only the RESULT term gets the note. Its two offsets are half the note's
						// height plus a 30-unit margin scaled by mResizedScale, and the first is
						// 15 less; with a height of 40 and a scale of 1 they are 35 and 50.
						if (mTerm == BattleScheduleTerm.RESULT)
						{
							MovieClip noteMsg = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "TextRankingNote");
							float noteMsgBase = noteMsg.height * 0.5f;
							float noteMsgMargin = 30f * mResizedScale;
							mRankingList_mc.AddScrollViewChild(noteMsg, noteMsgBase + noteMsgMargin - 15f, noteMsgBase + noteMsgMargin);
							
						}
						// The cell count comes from the fetched list, so this must run after
						// RetrieveRanking has filled mRankingList.
						mRankingList_mc.UpdateCellCount(mRankingList.Count);
						mRankingList_mc.MaskEnabled = true;
						// Index 0 places the list beneath the other children of mView_mc.
						mView_mc.addChildAt(mRankingList_mc, 0);
						
				}
				
				protected override void OnSelectTab(TabView tabView, int newIndex)
				{
					// 現在のランキング表示を破棄する
					mRankingList = null;
					
					// API取得を行うのでロック
					MainScene.Instance.Lock();
					// newIndex 0 fetches the top ranking, and any other index fetches the friend
					// ranking.
					mAppearTask	= Routine.Serial(
						 RetrieveRanking((newIndex == 0) ? "top" : "friend"),
							Routine.Func(() => {
								MainScene.Instance.Unlock();
								RefreshViews();
							})
			        );
					UnityUtils.StartCoroutine(mAppearTask);
				}
				

		private void StartAppearTask()
		{
			MainScene.Instance.Lock();
			mAppearTask	= Routine.Serial(
				LoadSwfBundles(LinkageSWF.CLASSMATCH_RANKING),
				RetrieveRanking("top"),
				Routine.Func(() => {
					MainScene.Instance.Unlock();
					AddViews();
				})
			);
			UnityUtils.StartCoroutine(mAppearTask);
		}

				private IEnumerator RetrieveRanking(string type)
				{
						// すでに取得ずみなら何もしない
						if (mRankingList != null)
								yield break;

						CupRankingAPI	api	= new CupRankingAPI(UserManager.Instance.Session);
						api.RegisterCallback((sender, rankingList) => {
								mRankingList = rankingList;
						}, (sender, apiError) => {
								OnAPIError(apiError);
						});
						api.Send(mBattleArea.Id, type);
						
						// Yields once per frame and ends only when the success callback assigns a
						// list; the error callback passes the error to OnAPIError and assigns
						// nothing.
						while (mRankingList == null)
								yield return null;
				}

				private void AddViews()
				{
						// サブタブを生成する
						AddTabView(2);

						// PvPランキングを生成する
						AddRankingView();
				}

				private RankingCupCell CreateRankingCell()
				{
						// The tap handler reads the entry at the cell's index at tap time, so it
						// follows whatever list is current. It copies the leader card into a
						// mutable model before showing its detail.
						RankingCupCell cell = new RankingCupCell((sender) => {
								MutableCardModel	leaderCardModel	= mRankingList[sender.Index].LeaderCard.CopyAsMutableCardModel();
								PresentOthersCardDetail(leaderCardModel);
						});
						return cell;
			}
			private void UpdateRankingCell(RankingCupCell cell)
			{
				// Binds the cell to the entry at its current index in the fetched list.
				cell.Update(mRankingList[cell.Index]);
			}
		}
}
