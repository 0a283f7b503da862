/*
 * Builds the match preparation screen from one asset. The footer holds a ready button with an
 * embedded countdown and a blinking message; the plate holds the opponent panel, the player's deck
 * panel and the board preview. User actions are forwarded through the constructor's callbacks
 * rather than handled here, and both a ready tap and countdown expiry reach the ready callback
 * with a flag that tells them apart. The owner drives the screen through ChangeDeck,
 * StartCountDown, the button-state methods and Lock. Children must be added before Layout, since
 * Layout measures the footer and the plate.
 */
using System;
using UnityEngine;
using pumpkin.tweener;
using pumpkin.display;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
    /// <summary>
    /// クラスピアス対戦準備画面を表すビュークラスです。
    /// </summary>
	public class PvPBattleInfoView : AppDisplayObjectContainer
	{
        #region Fields
        private ImmutablePvPBattleOpponentModel mOpponent;
        /// <summary>
        /// Receives true when the countdown finished and false when the ready button was tapped.
        /// </summary>
        private System.Action<bool> mReadyCallback;
        private System.Action mLeaderCardCallback;
        /// <summary>
        /// Receives each tick value reported by the countdown view.
        /// </summary>
        private System.Action<int> mCountDownCallback;
        private System.Action mChangeDeckCallback;
        
        /// <summary>
        /// Passed through unchanged to the board preview.
        /// </summary>
        private string mBoardId;
        
        private UIShiftDownButton mReadyButton;
        
        private MovieClip mPlate_mc;
        private PvPBattleInfoViewDeck mDeck_mc;
        private MovieClip mFooter_mc;
        private CountDownView mCountDown_mc;
        private MovieClip mReady_btn;
        private MovieClip mReadyBtnBase_mc;
        private BlinkView mMessage_mc;
        private BattleBoardView mBoard_mc;
        #endregion
        
        public PvPBattleInfoView (PvPReadyType type, ImmutablePvPBattleOpponentModel opponent
        	, string boardId, Action<bool> readyCallback, Action leaderCardCallback, Action<int> countDownCallback,Action changeDeckCallback)
		{
			mBoardId = boardId;
			mOpponent = opponent;
			mReadyCallback = readyCallback;
			mLeaderCardCallback = leaderCardCallback;
			mChangeDeckCallback = changeDeckCallback;
			mCountDownCallback = countDownCallback;
			AddChildren();
			Layout();
		}
		
        /// <summary>
        /// Holds the deck last given to ChangeDeck; it stays null until the first call.
        /// </summary>
        public ICardDeck Deck { get; private set; }
        
        public override void Destroy ()
        {
            // Children are detached first, then each sub-view is destroyed, and the base class
            // last.
            removeAllChildren();
            
            mCountDown_mc.Destroy();
            mReadyButton.Destroy();
            mDeck_mc.Destroy();
            mMessage_mc.Destroy();
            mBoard_mc.Destroy();
            base.Destroy();
        }
        
        /// <summary>
        /// Switches the screen to its waiting state: the blinking message replaces the ready
        /// button, and the countdown is hidden and destroyed. The deck panel and this view are then
        /// locked.
        /// </summary>
        public void Lock ()
        {
        	mMessage_mc.visible = true;
        	mMessage_mc.BlinkAlpha(4,0,1);
        	mReady_btn.visible = false;
        	mCountDown_mc.visible = false;
        	mCountDown_mc.Destroy();
        	mDeck_mc.Lock(true);
        	base.Lock(true);
        }
        
        /// <summary>
        /// Also makes the plate visible again, undoing PlateHidden = true.
        /// </summary>
        public void ChangeDeck(ICardDeck deck)
        {
        	Deck = deck;
        	mDeck_mc.ChangeDeck(Deck);
        	mPlate_mc.visible = true;
        }
        
        public bool PlateHidden
        {
        	// The getter returns true when the plate is hidden. The setter takes true to hide
        	// the plate.
        	get
        	{
        		return (mPlate_mc.visible == false);
        	}
        	set
        	{
        		mPlate_mc.visible = (value == false);
        	}
        }
        
        public void StartCountDown(int total)
        {
        	mCountDown_mc.StartCountDown(total);
        }
        
        /// <summary>
        /// 「デッキ一致　お気に入りに登録」状態のボタン表示に変更します
        /// </summary>
        public void ShowDeckCompleteButton()
        {
        	mReadyBtnBase_mc.gotoAndStop(2);
        }
        
        /// <summary>
        /// 「準備完了」状態のボタン表示に変更します
        /// </summary>
        public void ShowReadyCompleteButton()
        {
        	mReadyBtnBase_mc.gotoAndStop(1);
        }
        
        protected override void Layout()
        {
        	base.Layout();

			LayoutUtils.FitToStageWidth(mFooter_mc);
			mFooter_mc.y = LayoutUtils.STAGE_H - mFooter_mc.height;
			
			
            // The footer must already be placed, because its measured height is excluded from the
            // frame along with the nav bar height.
            Rect excludeFrame = LayoutUtils.CalculateContentRect(LayoutUtils.PVP_NAV_BAR_H, mFooter_mc.height);
            // The scale is relative to a 1024-wide design, so a 2048-wide frame gives 2.
            float mainResizeScale = excludeFrame.width / 1024f;
            
            Scale(mPlate_mc, mainResizeScale);
            // If the width-based scale makes the plate too tall, its height is clamped to the
            // frame and scaleX is copied from the new scaleY to keep the aspect ratio. For
            // example, a plate scaled by 2 to a height of 1400 in a 1300-high frame is set to
            // 1300, and both scales then match.
            if (mPlate_mc.height > excludeFrame.height)
            {
                mPlate_mc.height = excludeFrame.height;
                mPlate_mc.scaleX = mPlate_mc.scaleY;
            }
            
            // Centers the plate horizontally on the stage and vertically within the frame.
            mPlate_mc.x = (LayoutUtils.STAGE_W - mPlate_mc.width) * 0.5f;
            mPlate_mc.y = excludeFrame.y + (excludeFrame.height - mPlate_mc.height) * 0.5f;
        }
        
        private void AddChildren()
        {
        	AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY,"FriendBattleInfoView"));
        	AddFooter();
        	AddPlate();
        }
        
        private void AddFooter()
        {
			mFooter_mc = AsMovieClip(mAsset_mc,"footer_mc");
			mReady_btn = AsMovieClip(mFooter_mc,"ready_btn");
			
			mReadyBtnBase_mc = AsMovieClip(mReady_btn,"base_mc");
			// Stopped so the button base stays on one frame until ShowReadyCompleteButton or
			// ShowDeckCompleteButton picks one.
			mReadyBtnBase_mc.stop();
			
			MovieClip message_mc = AsMovieClip(mFooter_mc,"message_mc");
			mMessage_mc = new BlinkView(message_mc);
			mFooter_mc.addChild(mMessage_mc);
			// Stays hidden until Lock shows it.
			mMessage_mc.visible = false;
			
			// A tap goes through Ready with the default flag, false.
			mReadyButton = new UIShiftDownButton(mReady_btn,
				delegate {
					Ready();
				});
			// The countdown clip sits inside the ready button, so the button must be looked up
			// first.
			AddCountDown();
        }
        
        private void AddPlate()
        {
        	mPlate_mc = AsMovieClip(mAsset_mc,"plate_mc");
        	AddOpponent();
        	AddDeck();
        	AddBoard();
        }
        
        private void AddOpponent()
        {
        	PvPBattleInfoViewOpponent opponent_mc = null;
        	MovieClip asset_mc = AsMovieClip(mPlate_mc,"opponent_mc");
        	opponent_mc = new PvPBattleInfoViewOpponent(
        		asset_mc,mOpponent	
        		,delegate {
        			//相手のエースカード表示
        			mLeaderCardCallback();
        		});
        	mPlate_mc.addChild(opponent_mc);
        }
        
        private void AddDeck()
        {
        	mDeck_mc = new PvPBattleInfoViewDeck(
        		delegate {
        			mChangeDeckCallback();
        		},
        		AsMovieClip(mPlate_mc,"deck_mc"));
        		mPlate_mc.addChild(mDeck_mc);
        }
        
        private void AddBoard()
        {
        	MovieClip asset_mc = AsMovieClip(mPlate_mc,"board_mc");
        	mBoard_mc = new BattleBoardView(asset_mc,mBoardId);
        	mPlate_mc.addChild(mBoard_mc);
        }
        
        private void AddCountDown()
        {
        	MovieClip asset_mc = AsMovieClip(mReady_btn,"countDown_mc");
        	mCountDown_mc = new CountDownView(asset_mc,CountDownType.NORMAL,
        		delegate {
        			// When the countdown finishes, it reports ready with the timeout flag set.
        			Ready(true);
        		},
        		delegate(int now) {
        			mCountDownCallback(now);
        		});
        	mReady_btn.addChild(mCountDown_mc);
        }
        
        private void Ready(bool isTimeout = false)
        {
        	mReadyCallback(isTimeout);
        }

	}
}
