/*
 * Builds the class-match information plate from an immutable status model. The static factory
 * picks a ranking or a standard subclass and asset symbol from the current match mode. Each
 * concrete view then runs AddChildren, whose helpers locate placeholder clips inside the asset and
 * place text, icons and clips on the root asset clip at those placeholders' positions. Colours and
 * the number style are chosen in the base constructor from the class category, before any subclass
 * constructor body runs. The shared text helpers are used by subclasses too.
 */
using System;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views
{
	
	public class ClassMatchInfoPlateViewBase : AppDisplayObjectContainer
	{
		/// <summary>
		/// Supplies every value shown on the plate; it is read while the children are built, and
		/// the ranking button's handler reads the callback field only when the button is clicked.
		/// </summary>
		protected ImmutableClassMatchStatusModel mStatusModel;
		
		protected MovieClip mTitleView_mc;
		protected MovieClip mStreakView_mc;
		protected MovieClip mTermView_mc;
		
		protected MovieClip mBestView_mc;
	
		/// <summary>
		/// Set by SetColor from the class category; subclasses use it for the large rank digits.
		/// </summary>
		protected NumberStyle		mNowClassPointStyle;
		protected UnityEngine.Color	mTextColorDark;
		protected UnityEngine.Color	mTextColorLight;
        protected UIButton          mRankingButton;

		private Action mRankingButtonCallback;
		
		public ClassMatchInfoPlateViewBase(MovieClip asset, ImmutableClassMatchStatusModel statusModel) : base(asset)
		{
			mStatusModel = statusModel;
			
			mTitleView_mc = AsMovieClip(mAsset_mc, "title_view_mc");
			mStreakView_mc = AsMovieClip(mAsset_mc, "streak_view_mc");
			mTermView_mc   = AsMovieClip(mAsset_mc, "term_view_mc");
			mBestView_mc = AsMovieClip(mAsset_mc, "best_view_mc");

			SetColor();
		}
		
		/// <summary>
		/// The callback is assigned after the constructor has already built the children. That
		/// still works because the button handler reads mRankingButtonCallback at click time rather
		/// than capturing its value. A null callback makes clicks do nothing.
		/// </summary>
		public static ClassMatchInfoPlateViewBase Create( ImmutableClassMatchStatusModel status
														, Action rankingButtonCallback = null )
		{
			ClassMatchInfoPlateViewBase view;
			if(status.CurrentClassMatchMode == ClassMatchMode.RANKING){
				MovieClip asset = LinkageSWF.CreateMovieClip( LinkageSWF.CLASSMATCH_INFO_PLATE
															, "ClassMatchRankingPlate" );
				view = new ClassMatchInfoPlateViewRanking(asset, status);
			}else{
				MovieClip asset = LinkageSWF.CreateMovieClip( LinkageSWF.CLASSMATCH_INFO_PLATE
															, "ClassMatchInfoPlate" );
				view = new ClassMatchInfoPlateView(asset,status);
			}
			view.mRankingButtonCallback = rankingButtonCallback;
			return view;
		}
		
		public override void Destroy()
		{
            // The button exists only once AddRankingButton has run, so it may still be null here.
            if (mRankingButton != null)
            {
    			mRankingButton.Destroy();
            }

			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
		}

		protected virtual void AddChildren()
		{
			AddClassIcon();
			AddSeasonTitle();
			AddClassName();
			AddStreakPlate();
			AddTerm();
			AddStatusPlate();
			AddRankingButton();
		}

		/// <summary>
		/// Runs from the base constructor, so a subclass override sees only base fields; fields a
		/// subclass assigns in its own constructor are still unset at this point. UNKNOWN shares
		/// the bronze look, and a category with no case keeps the default style and colours.
		/// </summary>
		protected virtual void SetColor()
		{
			switch (mStatusModel.CurrentClassCategory)
			{
            case ClassCategory.UNKNOWN:
			case ClassCategory.BRONZE:
				mNowClassPointStyle = NumberStyle.CLASS_BRONZE164;
				mTextColorDark = ReversidText.COLOR_CLASS_BRONZE_DARK;
				mTextColorLight = ReversidText.COLOR_CLASS_BRONZE_LIGHT;
				break;
			case ClassCategory.SILVER:
				mNowClassPointStyle = NumberStyle.CLASS_SILVER164;
				mTextColorDark = ReversidText.COLOR_CLASS_SILVER_DARK;
				mTextColorLight = ReversidText.COLOR_CLASS_SILVER_LIGHT;
				break;
			case ClassCategory.GOLD:
				mNowClassPointStyle = NumberStyle.CLASS_GOLD164;
				mTextColorDark = ReversidText.COLOR_CLASS_GOLD_DARK;
				mTextColorLight = ReversidText.COLOR_CLASS_GOLD_LIGHT;
				break;
			case ClassCategory.PLATINUM:
				mNowClassPointStyle = NumberStyle.CLASS_PLATINUM164;
				mTextColorDark = ReversidText.COLOR_CLASS_PLATINUM_DARK;
				mTextColorLight = ReversidText.COLOR_CLASS_PLATINUM_LIGHT;
				break;
			case ClassCategory.DIAMOND:
				mNowClassPointStyle = NumberStyle.CLASS_DIAMOND164;
				mTextColorDark = ReversidText.COLOR_CLASS_DIAMOND_DARK;
				mTextColorLight = ReversidText.COLOR_CLASS_DIAMOND_LIGHT;
				break;
			}
		
		}
		
		protected void AddStreakPlate()
		{
			// The plate shows a streak only from two consecutive wins up; with a count of 0 or 1
			// the whole streak view is hidden.
			int streak = mStatusModel.ContinuousWinCount;
			if(streak > 1)
			{
				BitmapFontDisplay text = SetBitmapTextCommon(mStreakView_mc, "streak_point", NumberStyle.YELLOW84I, 40.0f, streak.ToString(), Align.LEFT);
				text.y -= 2.0f;
	            Scale(text, 0.9f);
				
				MovieClip textMC = AsMovieClip(mStreakView_mc,"streak_text");
				
				// The offsets move the label from streak-view coordinates into the root asset's
				// coordinates; x is then set again so the label starts at the number's right edge.
				textMC.x += mStreakView_mc.x;
				textMC.y += mStreakView_mc.y+0.5f;
				
				textMC.x = text.x + text.width;
				
				mAsset_mc.addChild(textMC);
			}
			else
			{
				mStreakView_mc.visible = false;
			}
		}
		
		protected void AddClassIcon()
		{
			// The class id is used directly as the frame number of the "ClassPlateM" clip.
			int classRank = (int)mStatusModel.ClassId;

			MovieClip classIconMC = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_CLASSMATCH_PLATE,"ClassPlateM");
			classIconMC.gotoAndStop(classRank);

			MovieClip classRankingNameMC = AsMovieClip(mAsset_mc, "class_icon_mc");
			classRankingNameMC.addChild(classIconMC);

			mAsset_mc.addChild(classRankingNameMC);
		}
		
		protected void AddSeasonTitle()
		{
			// 時間
			BitmapFontDisplay title = SetBitmapText(mTitleView_mc, "title_date", NumberStyle.BLACK100i, 54.0f, mStatusModel.SeasonReport.DisplaySeasonName,  Align.RIGHT);
			// A fixed x overrides the placeholder's x, so the right-aligned season name lines up
			// at 560 whatever the placeholder says.
			title.x = 560;
		}

		protected void AddClassName()
		{
			UnityTTFBitmapTextField className = SetBasicTTFText(mTitleView_mc, "class_name", mTextColorDark, 30, mStatusModel.ClassName, TextFieldAlign.LEFT, ReversidText.FONT_MINCYO);
			className.y += 2.0f;
		}
		
		// 時間
        protected void AddTerm()
        {
            // Collects the term labels so the whole group can be shifted up by 7 at the end.
            MovieClip lables = new MovieClip();

            // 集計中
            if (mStatusModel.SeasonReport.IsTotalization(APIClock.Instance.Now))
            {
            	// ●MM/DD(M)HH:mm ～ 集計中
				string duration = DateTimeUtils.CreateDurationText( mStatusModel.SeasonReport.SeasonTotalizeToTime, "集計期間" );
                UnityTTFBitmapTextField totalizeToLabel    = SetBasicTTFText(mTermView_mc, "term_title", mTextColorLight, 30, duration, TextFieldAlign.LEFT, ReversidText.FONT_GOTHIC);
				string totalizingLabelText = "集計中";
				UnityTTFBitmapTextField totalizingLabel    = SetBasicTTFText(mTermView_mc, "term_limit", ReversidText.COLOR_YELLOW_BASIC, 30, totalizingLabelText, TextFieldAlign.RIGHT, ReversidText.FONT_GOTHIC);
                // A right-aligned field is shifted left by its own width so that its right edge,
                // not its left, sits on the placeholder's x.
                totalizingLabel.x -= totalizingLabel.width;
				
				lables.addChild(totalizeToLabel);
                lables.addChild(totalizingLabel);
            }
            // 時間カウントダウン表示
            else
            {
				// ●MM/DD(M)HH:mm ～ MM/DD(M)HH:mm
				if( mStatusModel.SeasonReport.SeasonBattleToTime - APIClock.Instance.Now > 0.0d)
				{
					string duration = DateTimeUtils.CreateDurationText( mStatusModel.SeasonReport.SeasonBattleToTime, "開催期間" );
	                UnityTTFBitmapTextField battleToLabel    = SetBasicTTFText(mTermView_mc, "term_title", mTextColorLight, 30, duration, TextFieldAlign.LEFT, ReversidText.FONT_GOTHIC);
					lables.addChild(battleToLabel);
				}
				
				string text = DateTimeUtils.RestTime(APIClock.Instance.Now, mStatusModel.SeasonReport.SeasonBattleToTime, false);
            	UnityTTFBitmapTextField bonusLabel = SetBasicTTFText(mTermView_mc, "term_limit", ReversidText.COLOR_YELLOW_BASIC, 30, text, TextFieldAlign.RIGHT, ReversidText.FONT_GOTHIC);
                bonusLabel.x -= bonusLabel.width;

				
                lables.addChild(bonusLabel);
            }
			
			lables.y -= 7;

            mAsset_mc.addChild(lables);
        }

		protected void AddStatusPlate()
		{
			MovieClip mBgMC;
			mBgMC = AsMovieClip(mAsset_mc, "status_plate_mc");
			mAsset_mc.addChild(mBgMC);
			
			// The status plate frame follows the mode: NORMAL shows frame 1, PROMOTION frame 2 and
			// RANKING frame 3. Any other mode leaves the clip on its current frame.
			switch (mStatusModel.CurrentClassMatchMode)
			{
				case ClassMatchMode.RANKING	: mBgMC.gotoAndStop(3);	break;
				case ClassMatchMode.PROMOTION: mBgMC.gotoAndStop(2);	break;
				case ClassMatchMode.NORMAL	: mBgMC.gotoAndStop(1);	break;
			}
		}
		
		protected void AddLastHighestClassInformation( MovieClip classLabel )
		{
        	// A single flag drives both the label and the best-class view, so they are always
        	// shown or hidden together. When the flag is false, neither the name nor the icon is
        	// created.
        	classLabel.visible = mStatusModel.IsNeedDisplayCurrentHighestClass;
			mBestView_mc.visible = classLabel.visible;

			if (!classLabel.visible)
				return;

            AddLastHighestClassName();
            AddCurrentHighestClassIcon();
        }
		
		// 最高クラス名
        protected void AddLastHighestClassName()
        {
			// 最高クラス
			SetBasicTTFText(mBestView_mc, "class_best_name", mTextColorDark, 30, mStatusModel.DisplayCurrentHighestClassName, TextFieldAlign.LEFT, ReversidText.FONT_MINCYO);
        }
        protected void AddCurrentHighestClassIcon()
        {
			ClassMatchIconView iconView = ClassMatchIconView.Create(mStatusModel.CurrentHighestClassId);
			Scale(iconView, 0.89f);
			iconView.x = 4;

			MovieClip classBestIconMCAsset = AsMovieClip(mBestView_mc, "class_best_icon");
			classBestIconMCAsset.addChild(iconView);

			// Both the icon placeholder and the best view are attached again, so the icon is drawn
			// inside the best view on the root asset.
			mBestView_mc.addChild(classBestIconMCAsset);

			mAsset_mc.addChild(mBestView_mc);
		}
		
		protected virtual void AddRankingButton()
		{
			// ボタン
			MovieClip rankingBtn = AsMovieClip(mAsset_mc, "ranking_btn");
			rankingBtn.stop();
			//クラスでガワだけ変えてるだけなので、0だったら空白のチップで差し替えるだけ
			if ( mStatusModel.CurrentClassCategory != ClassCategory.UNKNOWN )
			{	
				// The category's integer value is used as the button frame. With UNKNOWN the clip
				// stays on the frame it was stopped on.
				rankingBtn.gotoAndStop((int)mStatusModel.CurrentClassCategory);
			}

			mRankingButton = new UIButton( rankingBtn
                                          ,(btn)=>
                                          {
                                           	if (mRankingButtonCallback != null)
                                           		mRankingButtonCallback();
                                          }
                                          );

		}
		
		// BitmapText表示補助
		protected BitmapFontDisplay SetBitmapText(MovieClip mc, string mcName, NumberStyle color, float size, string label, Align align = Align.LEFT)
		{
			// The text is placed at the container's offset plus the placeholder's offset and added
			// to the root asset, not to mc. For example, a container at x=100 with a placeholder
			// at x=20 gives text at x=120.
			MovieClip asset = AsMovieClip(mc, mcName);
			
			BitmapFontDisplay text = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, color, align);
			text.Size = size;
			text.String = label;
			text.Align = align;
			text.x = mc.x + asset.x;
			text.y = mc.y + asset.y;

			mAsset_mc.addChild(text);
			
			return text;
		}
		
		// BitmapText表示補助
		protected BitmapFontDisplay SetBitmapTextCommon(MovieClip mc, string mcName, NumberStyle color, float size, string label, Align align = Align.LEFT)
		{
			MovieClip asset = AsMovieClip(mc, mcName);
			
			// Same as SetBitmapText, except the font is created without the MAIN_NUMBERS linkage
			// source.
			BitmapFontDisplay text = BitmapFontDisplay.Create(color, align);
			text.Size = size;
			text.String = label;
			text.Align = align;
			text.x = mc.x + asset.x;
			text.y = mc.y + asset.y;

			mAsset_mc.addChild(text);

			return text;
		}
		
		/// <summary>
		/// The align argument is passed through to the text format as a plain int, such as the
		/// TextFieldAlign values used by callers. The field's position follows the same
		/// container-plus-placeholder rule as the bitmap helpers.
		/// </summary>
		protected UnityTTFBitmapTextField SetBasicTTFText(MovieClip mc, string mcName, UnityEngine.Color col, int size, string text, int align, string font)
		{
			MovieClip asset = AsMovieClip(mc, mcName);
			
			TextFormat format = ReversidText.CreateFormat(font, 
									col, 
									size, 
									align,
									false,
									1.2f);
	        UnityTTFBitmapTextField textField = ReversidText.CreateField(format)	;	
	        textField.text	= text;
			textField.x = mc.x + asset.x;
			textField.y = mc.y + asset.y;

			mAsset_mc.addChild(textField);                  

	        return textField;			
		}
	}
}
