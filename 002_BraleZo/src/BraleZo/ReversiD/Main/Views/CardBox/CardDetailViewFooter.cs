/*
 * Builds the lower panel of a card detail screen from a Flash asset and fills it from an
 * ImmutableCardModel. The constructor takes named clips out of the asset and creates generated
 * children, most of them on the plate clip. SetCard must run before UpdateDisplay,
 * ChangeMaxDisplayMode, Progress or UpdateProtect, because they all read the stored mCard. The
 * flavor-text and menu overlays are toggles that exclude each other, and each is moved to the
 * front when shown. Taps leave the panel through the constructor's protect and voice callbacks and
 * through the public SkillTapCallback and MenuCallBack fields.
 */
using System;

using UnityEngine;

using pumpkin.display;
using pumpkin.text;
using pumpkin.geom;

using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class CardDetailViewFooter : AppDisplayObjectContainer
	{
		public const float PSD_HEIGHT = 707.0f;
		
		/// <summary>
		/// Set by the owner to receive the summon card behind a tapped skill area.
		/// </summary>
		public System.Action<ICard> SkillTapCallback;
		/// <summary>
		/// Run by the menu button's handler. When it is null a tap does nothing. Destroy clears it.
		/// </summary>
		public System.Action MenuCallBack;
		
		// View Parts
		
		private const float MENU_BUTTON_DEFAULT_POS_X = 780.0f;
    // 参照するFlashMovieや中に入れるユーザーデータなどなど
		protected ImmutableCardModel mCard;
    protected CardSpecialInfo mSpecialInfo;
    protected Action mProtectCallback;
    protected Action mVoiceCallback;

    // UIControls
    protected UIButton mProtectButton;
    protected UIButton mVoiceButton;
    protected UIButton mMenuButton;

		// 編集可能かどうかの判定値
    protected bool mEditable;
    /// <summary>
    /// Set per card. A summoned card never shows the protect button, even when it is editable.
    /// </summary>
    protected bool mSummoned;

    /// <summary>
    /// Balloon Y as laid out in the asset, captured once in AddBalloon so the slide-in animation
    /// always ends at the same spot.
    /// </summary>
    protected float mMaxBalloonY;
    
		// view components / flash側で配置されているやつら
		protected MovieClip mPlate_mc;
    protected MovieClip mProtect_btn;
    protected MovieClip mBase_mc;
		protected MovieClip mMenu_btn;
    protected MovieClip mMaxBalloon_mc;

		// 追加描画分
		protected CardThumbnail mCardThumb_mc;
    
    protected CardDetailViewSkill mSkill_1_mc;
    protected CardDetailViewSkill mSkill_2_mc;
    /// <summary>
    /// Invisible tap areas over the skill texts. They are rebuilt on each SetCard and exist only
    /// when the matching skill has a summon card.
    /// </summary>
    protected DisplayObjectContainer mSkill_1_Tap_mc;
    protected DisplayObjectContainer mSkill_2_Tap_mc;


    protected CardDetailViewLevelProgress mLevelProgress_mc;
    protected CardDetailViewLevel mLevel_mc;
    protected CardDetailViewPowerUpDisplay mPowerUpDisplay_mc;
    protected CardDetailViewFlavorText mFlavorView_mc;
    protected CardDetailViewMenu mMenuView_mc;
    protected CardDetailViewHP mHP_mc;
    protected CardDetailViewATK mATK_mc;

    /// <summary>
    /// Cost number, recreated rather than restyled whenever its colour style changes.
    /// </summary>
    protected BitmapFontDisplay mCost_mc;
    protected BitmapFontDisplay mDeckLimit_mc;
    
    protected MovieClip mVoice_btn;

    protected UIButton mSkill_btn;
    protected UIButton mCombo_btn;

		// View Parts
		//==============================================
    
		public CardDetailViewFooter( MovieClip asset, Action protectCallback, Action voiceCallback ) : base( asset )
		{
			mProtectCallback = protectCallback;
      mVoiceCallback = voiceCallback;
      
			// AddChildren fetches plate_mc before anything else, because later steps such as
			// AddBase and AddLevel look up clips inside it.
			AddChildren();

			Layout();
		}

    public bool IsMenuViewVisible
    {
      get {
        // Returns false instead of failing once RemoveMenuView has nulled the view during Destroy.
        if ( mMenuView_mc == null )
        {
          return false;
        }
        
        return mMenuView_mc.IsVisible;
      }
    }

    public bool IsFlavorTextViewVisible
    {
      get {
        if ( mFlavorView_mc == null )
        {
          return false;
        }
        
        return mFlavorView_mc.IsVisible;
      }
    }
    
    // View Parts
    // ========================================================

    public override void Destroy()
    {
      // Level, progress, HP and ATK are destroyed but their fields keep their references. The
      // Remove helpers also null their fields, so the visibility properties report false
      // afterwards.
      mLevel_mc.Destroy();
      mLevelProgress_mc.Destroy();
      mMenuButton.Destroy();

      RemoveSkills();
      RemovePowerUpDisplay();
      RemoveCardThumb();
      RemoveFlavorView();
      RemoveMenuView();
      RemoveCost();
      mHP_mc.Destroy();
      mATK_mc.Destroy();

			// With the delegate cleared, the menu button's handler finds null and does nothing.
			MenuCallBack = null;
    
		base.Destroy();
    }

		public void Reset()
		{
      
			// Clears the panel between cards. The thumbnail gets a null card, both overlays close
			// and the MAX balloon is hidden without animation. mCard is kept, so a later
			// UpdateDisplay redraws the previous card.
			mPowerUpDisplay_mc.Reset();
			mSkill_1_mc.Reset();
			mSkill_2_mc.Reset();
      mCardThumb_mc.Update( null, CardSort.GETTIME );
      
      CloseFlavorTextView();
			CloseMenuView();
      
      SetMaxBalloonVisibility( false );
		}

		// カードの情報を設定
		public virtual void SetCard( ImmutableCardModel card, CardSpecialInfo specialInfo, bool editable, bool isSummonedCard,
                                 bool isMaxModeDisplay )
		{
			// The card and flags are stored first, because UpdateProtect, UpdateSkillButton and
			// SetCostText below read these fields.
			mCard = card;
			mSpecialInfo = specialInfo;
			mEditable = editable;
			mSummoned = isSummonedCard;
			
			mPowerUpDisplay_mc.Reset();

			// The tribe's enum value is used directly as the frame number of the base clip, so
			// each tribe needs a matching frame in bases_mc.
			mBase_mc.gotoAndStop( (int)mCard.Tribe );
      
			mLevel_mc.UpdateCard( mCard, isMaxModeDisplay );
			mLevelProgress_mc.UpdateCard( mCard, isMaxModeDisplay );

			// The thumbnail stays hidden until UpdateDisplay calls UpdateCardThumbnail.
			mCardThumb_mc.visible = false;
			
			mDeckLimit_mc.String = mCard.DeckLimitCount.ToString();
			
			UpdateProtect();
			UpdateSkillButton();

			// The voice button is hidden and its drawing wiped until UpdateVoiceButton supplies a
			// material for the new card.
			mVoice_btn.visible = false;
			mVoice_btn.graphics.clear();
			
			SetCostText();
			mHP_mc.UpdateCard( mCard, mSpecialInfo, isMaxModeDisplay );
			mATK_mc.UpdateCard( mCard, mSpecialInfo, isMaxModeDisplay );
		}

    public void UpdateDisplay( bool isMaxDisplay )
    {
      // Second step after SetCard: it fills the skill texts and then shows the thumbnail.
      UpdateSkills( isMaxDisplay );
      UpdateCardThumbnail();
    }
    
    public void ChangeMaxDisplayMode( bool isMaxDisplay )
    {
      
			if ( mPowerUpDisplay_mc != null )
			{
				// The power-up display is hidden in MAX mode and shown otherwise.
				mPowerUpDisplay_mc.visible = isMaxDisplay ? false : true;
			}

      mLevelProgress_mc.UpdateCard( mCard, isMaxDisplay );
      mLevel_mc.UpdateCard( mCard, isMaxDisplay );
			mHP_mc.UpdateCard( mCard, mSpecialInfo, isMaxDisplay );
			mATK_mc.UpdateCard( mCard, mSpecialInfo, isMaxDisplay );
      
      UpdateSkills( isMaxDisplay );
      
      SetMaxBalloonVisibility( isMaxDisplay );
      
      // Entering MAX mode closes both overlays. Leaving it leaves them as they were.
      if ( isMaxDisplay )
      {
        CloseFlavorTextView();
        CloseMenuView();
      }
    }

    // アニメーで値を反映させる
    public void Progress(ImmutableCardModel beforeCard)
		{
			// A null beforeCard means there are no earlier values to animate from, so nothing
			// moves.
			if ( beforeCard == null )
			{
				return;
			}
      
			mLevelProgress_mc.Progress( beforeCard );
			mPowerUpDisplay_mc.Progress( mCard, beforeCard );
		}

    public void UpdateProtect()
    {
      // The frame is chosen by IsProtect: 2 when protected, 1 otherwise.
      mProtect_btn.gotoAndStop( mCard.IsProtect ? 2 : 1 );
			// Shown only for an editable card that is not summoned. For example, editable true
			// with summoned true hides it.
			mProtect_btn.visible = mEditable && !mSummoned;
    }

    public void UpdateVoiceButton( Material mat )
    {
      // Draws the material into the button's graphics. SetCard hides the button and clears this
      // drawing again for the next card.
      UniSWFUtils.DrawMaterial( mat, mVoice_btn );
      mVoice_btn.visible = true;
    }

    public void SetVisibleMenuIcon( bool isActive )
    {
			// Visibility and hit-testing change together, so a hidden icon cannot be tapped.
			mMenu_btn.visible = isActive;
			mMenu_btn.mouseEnabled = isActive;
    }
    
    public void ShowFlavorTextView( string text )
    {
      // Works as a toggle. The menu is closed first; then a visible flavor view is closed,
      // otherwise it is shown with text. A second call with the same text therefore hides it.
      // Either way the view is moved to the front.
      if ( IsMenuViewVisible )
      {
        CloseMenuView();
      }
      
      if ( IsFlavorTextViewVisible )
      {
        CloseFlavorTextView();
      }
      else
      {
        mFlavorView_mc.Show( text );
      }
      
      BringFlavorViewInFront();
    }

		public void CloseFlavorTextView()
		{
      mFlavorView_mc.Hide();
    }
    
    public void ShowMenuView( Action powerUpCallback, Action evolutionCallback, Action saleCallback )
    {
      // Same toggle as ShowFlavorTextView. The three callbacks are used only when the menu is
      // being opened.
      if ( IsFlavorTextViewVisible )
      {
        CloseFlavorTextView();
      }

      if ( IsMenuViewVisible )
      {
        CloseMenuView();
      }
      else
      {

        mMenuView_mc.Show( powerUpCallback, evolutionCallback, saleCallback );
      }
      
      BringMenuViewInFront();
    }

		public void CloseMenuView()
		{
      mMenuView_mc.Hide();
    }

    public void SetEnablePowerupButton( bool isEnabled )
    {
      mMenuView_mc.SetEnablePowerupButton( isEnabled );
    }

    public void SetEnableEvolutionButton( bool isEnabled )
    {
      mMenuView_mc.SetEnableEvolutionButton( isEnabled );
    }
    
    public void SetEnableSaleButton( bool isEnabled )
    {
      mMenuView_mc.SetEnableSaleButton( isEnabled );
    }

    public void UpdateMenuIconPosition( bool isRightAlign )
    {
      if ( isRightAlign )
      {
        // Right alignment moves the icon 110 past the default, to x = 780 + 110 = 890.
        mMenu_btn.x = MENU_BUTTON_DEFAULT_POS_X + 110.0f;
      }
      else
      {
        mMenu_btn.x = MENU_BUTTON_DEFAULT_POS_X;
      }
    }
		
		void AddChildren()
		{
			// plate_mc is the parent for the thumbnail, numbers, skills, HP, ATK, level and
			// power-up display. It takes no mouse input and its timelines are stopped.
			mPlate_mc = AppDisplayObjectContainer.AsMovieClip( mAsset_mc, "plate_mc" );
			mPlate_mc.mouseEnabled = false;
			
			mPlate_mc.stopAll();
			
			// Children added later are drawn above earlier ones, so this order sets the stacking.
			// The flavor and menu views go onto mAsset_mc after plate_mc, which places them above
			// the whole plate.
			AddCardThumb();
			AddBase();
			AddTexts();
			AddLevel();
      AddNextLevelProgress();
			AddHP();
			AddATK();
			AddSkills();
      AddProtectButton();
      AddVoiceButton();
      AddMenuButton();
			AddPowerUpDisplay();
			AddFlavorView();
      AddMenuView();
      AddBalloon();
		}

    // 画面を返すとカードが有効になるのでで触れないように
		void AddCardThumb()
		{
      // Created with no card. UpdateCardThumbnail later supplies mCard and makes it visible.
      mCardThumb_mc = CardThumbnail.Create( null, false, false );
			mPlate_mc.addChild( mCardThumb_mc );
			Scale( mCardThumb_mc, 1.04f );
			mCardThumb_mc.x = 58.0f;
    mCardThumb_mc.y = 31.0f;
			mCardThumb_mc.StatusHidden = true;
			mCardThumb_mc.Asset.mouseEnabled = false;
		}

		void RemoveCardThumb()
		{
      if ( mCardThumb_mc != null )
      {
        mCardThumb_mc.Destroy();
        mPlate_mc.removeChild( mCardThumb_mc );
        mCardThumb_mc = null;
      }
    }

		void AddBase()
		{
			mBase_mc = AppDisplayObjectContainer.AsMovieClip( mPlate_mc, "bases_mc" );
			mBase_mc.stop();
		}

		void AddTexts()
		{
			// The deck-limit number is right-aligned at x=983. Its style never changes, unlike the
			// cost number.
			mDeckLimit_mc = AddBitmapText( 983.0f, 188.0f, NumberStyle.CREAM100, 48);
		}

    void AddLevel()
    {
    	MovieClip asset = AppDisplayObjectContainer.AsMovieClip( mPlate_mc, "level_mc" );
      mLevel_mc = new CardDetailViewLevel( asset );
      mPlate_mc.addChild( mLevel_mc );
    }

    void AddNextLevelProgress()
    {
    	MovieClip asset = AppDisplayObjectContainer.AsMovieClip( mPlate_mc, "levelProgress_mc" );
      mLevelProgress_mc = new CardDetailViewLevelProgress( asset );
      mPlate_mc.addChild( mLevelProgress_mc );
    }
		
		void AddHP()
		{
			// HP and ATK wrap a new empty clip rather than an asset clip. Their number displays
			// are created inside that clip.
			MovieClip asset = new MovieClip();
      mHP_mc = new CardDetailViewHP( asset );
			mHP_mc.x = 625.0f;
			mHP_mc.y = 115.0f;

			mPlate_mc.addChild( mHP_mc );
		}
		
		void AddATK()
		{
			MovieClip asset = new MovieClip();
      mATK_mc = new CardDetailViewATK( asset );
			mATK_mc.x = 987.0f;
			mATK_mc.y = 115.0f;

			mPlate_mc.addChild( mATK_mc );
		}
		
		void AddSkills()
		{
			mSkill_1_mc = new CardDetailViewSkill();
			mSkill_1_mc.x = 36.0f;
			mSkill_1_mc.y = 267.0f;
      mPlate_mc.addChild( mSkill_1_mc );

      mSkill_2_mc = new CardDetailViewSkill();
			// The second skill shares the first's x and sits 218 lower (485 − 267).
			mSkill_2_mc.x = mSkill_1_mc.x;
      mSkill_2_mc.y = 485.0f;
      mPlate_mc.addChild( mSkill_2_mc );
		}
   void AddFlavorView()
    {
    	MovieClip asset = AppDisplayObjectContainer.AsMovieClip( mAsset_mc, "flavor_plate_mc" );
      mFlavorView_mc = new CardDetailViewFlavorText( asset );
      // The overlay clip comes from the asset and is re-added to it, so it ends up last among the
      // asset's children.
      mAsset_mc.addChild( mFlavorView_mc );
    }

    void RemoveFlavorView()
    {
      if ( mFlavorView_mc != null )
      {
        mFlavorView_mc.Destroy();
        mPlate_mc.removeChild( mFlavorView_mc );
        mFlavorView_mc = null;
      }
    }
    
    void AddMenuView()
    {
    	MovieClip asset = AppDisplayObjectContainer.AsMovieClip( mAsset_mc, "menu_plate_mc" );
      mMenuView_mc = new CardDetailViewMenu( asset );
      mAsset_mc.addChild( mMenuView_mc );
    }

    void RemoveMenuView()
    {
      if ( mMenuView_mc != null )
      {
        mMenuView_mc.Destroy();
        mPlate_mc.removeChild( mMenuView_mc );
        mMenuView_mc = null;
      }
    }

		void UpdateSkillButton()
		{
			// Both tap areas are rebuilt for the current card each time SetCard runs. They are
			// children of mAsset_mc, not of the plate.
			AddPrimarySkillSummonButton( mAsset_mc );
			AddComboSkillSummonButton( mAsset_mc );
    }

    void BringMenuViewInFront()
    {
      if ( mMenuView_mc != null )
      {
        // ViewStackを使っていますから、最前面に持ってくるAPIはありませんっw
        // ので、RemoveChildして、AddChildしてるだけw
        mAsset_mc.removeChild( mMenuView_mc );
        mAsset_mc.addChild( mMenuView_mc );
      }
    }

    void BringFlavorViewInFront()
    {
      if ( mFlavorView_mc != null )
      {
        // ViewStackを使っていますから、最前面に持ってくるAPIはありませんっw
        // ので、RemoveChildして、AddChildしてるだけw
        mAsset_mc.removeChild( mFlavorView_mc );
        mAsset_mc.addChild( mFlavorView_mc );
      }
    }
    
		void AddPrimarySkillSummonButton( DisplayObjectContainer parent_mc )
		{
			// 作り直し
			if ( mSkill_1_Tap_mc != null )
			{
				// The previous area is removed first, so repeated SetCard calls keep at most one
				// primary tap area.
				parent_mc.removeChild( mSkill_1_Tap_mc );
				mSkill_1_Tap_mc = null;
			}

			// The area is created only for a skill with a summon card. The handler reads mCard
			// when tapped, so it follows whichever card is current.
			if ( mCard.Skill_Primary.Summon != null )
			{
				mSkill_1_Tap_mc = CreateSkillTapArea( 380.0f );
				parent_mc.addChild( mSkill_1_Tap_mc );

				mSkill_btn = new UIButton( mSkill_1_Tap_mc, delegate( UIButton sender )
				{
					SelectSkillTapArea( mCard.Skill_Primary.Summon );
				} );
			}
		}
    
		void AddComboSkillSummonButton( DisplayObjectContainer parent_mc )
		{
			// 作り直し
			if ( mSkill_2_Tap_mc != null )
			{
				// Same rebuild as the primary area, at y=606 for the secondary skill.
				parent_mc.removeChild( mSkill_2_Tap_mc );
				mSkill_2_Tap_mc = null;
			}

			if ( mCard.Skill_Secondary.Summon != null )
			{
				mSkill_2_Tap_mc = CreateSkillTapArea( 606.0f );
				parent_mc.addChild( mSkill_2_Tap_mc );

				mCombo_btn = new UIButton( mSkill_2_Tap_mc, delegate( UIButton sender )
				{
					SelectSkillTapArea( mCard.Skill_Secondary.Summon );
				} );
			}
		}

    DisplayObjectContainer CreateSkillTapArea( float toY )
    {
			// The rectangle gives the container content to size and tap on, and alpha 0 keeps it
			// unseen. Width and height are set after it is added, so the area covers 972×204 from
			// x=20.
			var container_mc = new DisplayObjectContainer();

			var bg = LinkageSWF.CreateMovieClip( LinkageSWF.EMBED_ASSETS,
				"BlackRectangle" );
			bg.alpha = 0.0f;

			container_mc.addChild( bg );

      container_mc.x = 20.0f;
      container_mc.y = toY;

			container_mc.width = 972.0f;
			container_mc.height = 204.0f;
			
			return container_mc;
    }

    void SelectSkillTapArea( ICard card )
    {
      // Delivers the card once and then clears the callback. Further taps are ignored until the
      // owner assigns SkillTapCallback again.
      if ( SkillTapCallback != null )
			{
        SkillTapCallback( card );
				// タップ暴れる可能性があるから
				SkillTapCallback = null;
			}
    }

    void RemoveSkills()
    {
      // AddSkills creates both skill panels together, so checking the first covers both.
      if ( mSkill_1_mc != null )
      {
        mSkill_1_mc.Destroy();
        mSkill_2_mc.Destroy();
        mPlate_mc.removeChild( mSkill_1_mc );
        mPlate_mc.removeChild( mSkill_2_mc );
        mSkill_1_mc = null;
        mSkill_2_mc = null;
        mSkill_btn = null;
      }

      if ( mSkill_btn != null )
      {
        mSkill_btn.Destroy();
      }

      if ( mCombo_btn != null )
      {
        mCombo_btn.Destroy();
      }
    }

		void AddProtectButton()
		{
      mProtect_btn = AppDisplayObjectContainer.AsMovieClip( mAsset_mc, "protect_btn" );
      mProtectButton = new UIButton( mProtect_btn, delegate ( UIButton sender )
      {
        // The protectCallback passed to the constructor must be non-null, because this handler
        // calls it without a check.
        mProtectCallback();
      } );

			mProtectButton.EnabledFrame = false;
		}

    void AddVoiceButton()
    {
      mVoice_btn = AppDisplayObjectContainer.AsMovieClip( mAsset_mc, "voice_btn" );
      mVoiceButton = new UIButton( mVoice_btn, delegate ( UIButton sender )
      {
        if ( mVoiceCallback != null )
        {
          mVoiceCallback();
        }
      } );
      mVoiceButton.SeClickEnabled = null; // no op
      mVoiceButton.EnabledFrame = false;
    }
    
    void AddMenuButton()
    {
      mMenu_btn = AppDisplayObjectContainer.AsMovieClip( mAsset_mc, "menu_btn" );
      mMenuButton = new UIButton( mMenu_btn, delegate( UIButton sender )
      {
        if ( MenuCallBack != null )
        {
          MenuCallBack();
        }
      } );
    }
    
    void AddPowerUpDisplay()
    {
			// Removing first means a repeated call never leaves two power-up displays on the
			// plate.
			RemovePowerUpDisplay();
      mPowerUpDisplay_mc = new CardDetailViewPowerUpDisplay();
      mPlate_mc.addChild( mPowerUpDisplay_mc );
    }

    void RemovePowerUpDisplay()
    {
      if ( mPowerUpDisplay_mc != null )
      {
        mPowerUpDisplay_mc.Destroy();
        mPlate_mc.removeChild( mPowerUpDisplay_mc );
        mPowerUpDisplay_mc = null;
      }
    }

    BitmapFontDisplay AddBitmapText( float toX, float toY, NumberStyle style = NumberStyle.CREAM100, int size = 48 )
    {
      // Numbers are right-aligned, so toX marks the right edge of the text.
      BitmapFontDisplay text_mc = BitmapFontDisplay.Create( LinkageSWF.MAIN_NUMBERS, style, Align.RIGHT );
			text_mc.Size = size;
      
      mPlate_mc.addChild( text_mc );
      text_mc.x = toX;
      text_mc.y = toY;

      return text_mc;
    }

    void SetCostText()
    {
      NumberStyle style = NumberStyle.CREAM100;
      
      // The cost turns red whenever CostCut is nonzero. For example, CostCut 2 gives RED100, and a
      // null specialInfo gives CREAM100.
      if ( mSpecialInfo != null && mSpecialInfo.CostCut != 0 )
      {
        style = NumberStyle.RED100;
      }

      // The display is rebuilt only when missing or when the style differs. Otherwise only its
      // string is replaced.
      if ( mCost_mc == null || style != mCost_mc.Style )
      {
        RemoveCost();
        mCost_mc = AddBitmapText( 528.0f, 188.0f, style );
      }

      mCost_mc.String = mCard.Cost.ToString();
    }

    void RemoveCost()
    {
      if ( mCost_mc != null )
      {
        mPlate_mc.removeChild( mCost_mc );
        mCost_mc.Destroy();
        mCost_mc = null;
      }
    }

    void AddBalloon()
    {
      mMaxBalloon_mc = AppDisplayObjectContainer.AsMovieClip( mAsset_mc, "max_balloon_mc" );
      mMaxBalloon_mc.visible = false;
      // The asset position is saved before any animation moves the clip.
      mMaxBalloonY = mMaxBalloon_mc.y;
    }
    void UpdateCardThumbnail()
    {
      mCardThumb_mc.Update( mCard, CardSort.GETTIME );
      mCardThumb_mc.visible = true;
    }
    
		void UpdateSkills( bool isMaxDisplaay )
		{
			// This is the only method here that checks mCard for null, so Reset followed by
			// ChangeMaxDisplayMode before a card is set reaches it safely only if mCard was set
			// earlier.
			if ( mCard == null )
			{
				return;
			}

			mSkill_1_mc.UpdateSkill( mCard.Skill_Primary, isMaxDisplaay );
			mSkill_2_mc.UpdateSkill( mCard.Skill_Secondary, isMaxDisplaay );
			if ( mCard.Skill_Primary.Summon != null )
			{
        // Colours the summon card's Name_JP inside the skill text with RGB 221, 99, 62, each
        // divided by 255 to fall in the 0–1 range.
        mSkill_1_mc.UpdateTargetWordColor( mCard.Skill_Primary.Summon.Name_JP, new Color( 221.0f / 255.0f, 99.0f / 255.0f, 62.0f / 255.0f ) );
			}
			if ( mCard.Skill_Secondary.Summon != null )
			{
        mSkill_2_mc.UpdateTargetWordColor( mCard.Skill_Secondary.Summon.Name_JP, new Color( 221.0f / 255.0f, 99.0f / 255.0f, 62.0f / 255.0f ) );
			}
		}

    void SetMaxBalloonVisibility( bool visible )
    {
      // Running tweens are stopped first, so a quick hide after a show does not leave the balloon
      // mid-fade or mid-slide.
      RemoveTweens( mMaxBalloon_mc );
      mMaxBalloon_mc.visible = visible;
      
      if ( visible )
      {
        // Showing starts the balloon transparent and 20 above its home Y. It then fades in and
        // slides back down to mMaxBalloonY.
        mMaxBalloon_mc.alpha = 0.0f;
        mMaxBalloon_mc.y = mMaxBalloonY - 20.0f;

        FadeIn( mMaxBalloon_mc, 0.1f, 0.0f, false, "linear" );
        MoveTo( mMaxBalloon_mc, mMaxBalloon_mc.x, mMaxBalloonY, 0.2f, 0.0f, false, "easeOutExpo" );
      }
      else
      {
        // Hiding restores the home Y, so the next show starts from the correct offset.
        mMaxBalloon_mc.y = mMaxBalloonY;
      }
    }
    
	}
}
