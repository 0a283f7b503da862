/*
 * Wraps the deck area of the preparation plate. A change button is always present; once a deck is
 * given, a scaled-down DeckView appears with a tap button over the base clip. Both buttons call
 * the same change callback, and Lock enables or disables them together.
 */
using System;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
	public class PvPBattleInfoViewDeck : AppDisplayObjectContainer
	{
        private System.Action mChangeCallback;
        
        private UIShiftDownButton mChangeButton;
        private UIButton mBaseButton;
        
        private DeckView mDeckView_mc;
        
        private MovieClip mBase_mc;
        
        public PvPBattleInfoViewDeck (System.Action changeCallack, MovieClip asset) : base(asset)
		{
			mChangeCallback = changeCallack;
			AddChildren();
			Layout();
		}
		
        public override void Lock (bool isLock)
        {
        	base.Lock(isLock);
        	// Enabled is the inverse of the lock flag.
        	mChangeButton.Enabled = (isLock == false);
        	if (mBaseButton != null)
        	{
        		mBaseButton.Enabled = (isLock == false);
        	}
        }
        
        public override void Destroy ()
        {
            base.Destroy();
        }
        
        /// <summary>
        /// 入れ替え先カードのデッキを表示します。
        /// </summary>
        /// <param name='newDeck'>
        /// 新しいカードデッキ
        /// </param>
        public void ChangeDeck(ICardDeck newDeck)
        {
        	// The previous deck view and its tap button are removed before new ones are made, so
        	// repeated calls leave only one of each.
        	if (mDeckView_mc != null)
        	{
        		mAsset_mc.removeChild(mDeckView_mc);
        		mDeckView_mc = null;
        		mBaseButton.Destroy();
        	}
        	
        	// The new view is given the deck, scaled and placed at fixed coordinates within the
        	// asset, and its plate is locked.
        	mDeckView_mc = new DeckView(null, null);
        	mAsset_mc.addChild(mDeckView_mc);
        	mDeckView_mc.Update(newDeck);
        	Scale(mDeckView_mc,0.521f);
        	mDeckView_mc.x = 48;
        	mDeckView_mc.y = 92;
        	mDeckView_mc.LockPlate(true);
        	// The tap button is created only once a deck is shown. Before the first ChangeDeck,
        	// mBaseButton is null, and Lock skips it.
        	mBaseButton = new UIButton(mBase_mc
        		,delegate(UIButton sender) {
        			mChangeCallback();
        		});
        	//各ボタンによるパレットおよびフレーム表示で消える色を白設定に変更。
        	mBaseButton.PressedColor = Color.white;
        		mBaseButton.DisabledColor = Color.white;
        }
        
        protected override void Layout()
        {
        	base.Layout();
        }
        
        private void AddChildren()
        {
        	// The base clip is kept so that ChangeDeck can build the tap button over it later.
        	mBase_mc = AsMovieClip(mAsset_mc,"base_mc");
        	MovieClip change_btn = AsMovieClip(mAsset_mc,"change_btn");
        	mChangeButton = new UIShiftDownButton(change_btn
        		,delegate(UIButton sender) {
        			mChangeCallback();
        		});
        	mChangeButton.EnabledFrame = true;
        	// White is used for the change button's disabled color, as it is for the tap button's
        	// pressed and disabled colors.
        	mChangeButton.DisabledColor = Color.white;
        }

	}
}
