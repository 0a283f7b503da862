/*
 * Rotates a single message line between the event's remaining duration and the descriptions of any
 * time-limited bonuses, with the bonus messages coloured yellow. Update stores the colour, end
 * time and bonus list, refreshes a separate right-aligned rest-time field, then calls the base
 * Update. GetCurrentMessage keeps a rotation index in which slot 0 is the duration text and slots
 * 1 to Count are bonuses 0 to Count−1. When the end time is zero or below, the duration slot is
 * dropped and only bonuses rotate. The rest-time field comes from TTFCache and is handed back to
 * it on Destroy.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// テキストをローテーションして表示するView.
	/// </summary>
	public class RotationMessageDurationView : AbstractRotationMessageView
	{
		private static readonly Color BONUS_COLOR = ReversidText.COLOR_YELLOW_BASIC;
		
		private double mToTime;
		private ImmutableBonusListModel mBonusList;
		
		private UnityTTFBitmapTextField mRestTime_txt;
		
		private string mToTimePrefix = "開催期間";
		
		public static RotationMessageDurationView CreateFooterDurationBar()
		{
			MovieClip asset = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "DurationView");
			
			// The footer bar puts messages at y 5 and uses the asset's own width as the total
			// width.
			RotationMessageDurationView view = new RotationMessageDurationView(asset, 5.0f, asset.width);
			
			return view;
		}
		
		public RotationMessageDurationView(
			MovieClip asset = null,
			float messageY = 0,
			float totalWidth = 966f) :
			base(asset, totalWidth)
		{
			// This is set before AddChildren because AddRestTime reads mMessageY for the rest-time
			// field's y.
			mMessageY = messageY;
			
			AddChildren();
		}
		
		/// <summary>
		/// [残りの時間]直前にテキストに表示するプレフィックス
		/// </summary>
		public string ToTimePrefix
		{
			get { return mToTimePrefix; }
			set { mToTimePrefix = value; }
		}
		
		/// <summary>
		/// 破棄
		/// </summary>
		public override void Destroy ()
		{
			RemoveRestTime();
			base.Destroy();
		}
		
		/// <summary>
		/// 表示する値の更新
		/// </summary>
		/// <param name='toTime'>残りの時間</param>
		/// <param name='bonusList'>ボーナスの配列</param>
		public void Update(Color durationColor, double toTime, ImmutableBonusListModel bonusList = null)
		{
			mMessageDefaultColor = durationColor;
			// The default colour is applied now; GetCurrentMessage switches it to yellow only for
			// bonus slots.
			UpdateMessageColor();
			
			mToTime = toTime;
			mBonusList = bonusList;
			
			// The rest time is measured from the API clock's current time to mToTime.
			string restTime = DateTimeUtils.RestTime(
					APIClock.Instance.Now, mToTime, false);
			SetRestTime(restTime);
			Update();
		}

        /// <summary>
        /// Sets the rest time.
        /// </summary>
        /// <param name="value">Value.</param>
        public void SetRestTime (string value)
        {
            // Before AddChildren or after Destroy the field is null and the text is ignored.
            if (mRestTime_txt == null) return;

            mRestTime_txt.text = value;
            // With an end time of 0 or less the field is hidden, even though its text is still
            // set.
            mRestTime_txt.visible = (mToTime > 0);
        }
	
		protected override void AddChildren ()
		{
			base.AddChildren();
			
			AddRestTime();
		}
		
		/// <summary>
		/// 現在表示するべきメッセージの取得
		/// 
		/// メッセージは
		/// 1. 残り時間
		/// 2. ボーナス 1
		/// 3. ボーナス 2
		/// 4. ボーナス 3
		/// 　:
		/// という構造になる。
		/// </summary>
		protected override string GetCurrentMessage()
		{
			string message = null;
			
			if (mToTime <= 0 && ! HasBonus())
			{
				return string.Empty;
			}
			
			if (mToTime <= 0)
			{
				// With no duration slot the index maps straight onto the bonus list and wraps to 0
				// once it reaches Count.
				mCurrentMessageIndex = (mBonusList.Count > mCurrentMessageIndex ? mCurrentMessageIndex : 0);
				UpdateMessageColor(true);
				message = GetBonusMessageAt(mCurrentMessageIndex);
			}
			else
			{
				if (HasBonus())
				{
					// Here >= is used because slots are shifted by one for the duration. With 2
					// bonuses the index runs 0 (duration), 1 (bonus 0), 2 (bonus 1), then 3 fails
					// the test and resets to 0.
					mCurrentMessageIndex = (mBonusList.Count >= mCurrentMessageIndex ? mCurrentMessageIndex : 0);
				}
				else
				{
					mCurrentMessageIndex = 0;
				}
				
				if (mCurrentMessageIndex == 0)
				{
					UpdateMessageColor();
					message = DateTimeUtils.CreateDurationText(mToTime, mToTimePrefix);
				}
				else if (mBonusList.Count >= mCurrentMessageIndex)
				{
					UpdateMessageColor(true);
					message = GetBonusMessageAt(mCurrentMessageIndex - 1);
				}
			}
			
			// The index is post-incremented so the next call shows the following slot.
			mCurrentMessageIndex++;
			
			return message;
		}
		
		protected override bool ExistMultiMessages()
		{
			if (mToTime <= 0 && HasBonus())
			{
				// Without the duration slot, rotation needs at least two bonuses; with it, a
				// single bonus already gives two messages.
				return (mBonusList.Count > 1);
			}
			else
			{
				return HasBonus();
			}
		}
		
		// 残りの時間のテキストフィールド追加
		private void AddRestTime()
		{
			if(mRestTime_txt != null) return;
			
			var tf = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_YELLOW_BASIC, 30,
				TextFieldAlign.RIGHT, false, 1.2f);
			mRestTime_txt = TTFCache.Get
				(TTFCacheKey.BASIC_BANNER_CELL_RESTTIME, tf);

			mRestTime_txt.width = 300.0f;
			// The field is right-aligned with its right edge 25 px inside mMaxMessageWidth; for
			// 966 that gives x = 966 − 25 − 300 = 641.
			mRestTime_txt.x = mMaxMessageWidth - 25.0f - mRestTime_txt.width;
			mRestTime_txt.y = mMessageY;
			
			mAsset_mc.addChild(mRestTime_txt);
		}
		
		// 残りの時間のテキストフィールド削除
		private void RemoveRestTime()
		{
			if (mRestTime_txt != null)
			{
				// The field goes back to TTFCache, pairing with TTFCache.Get in AddRestTime.
				TTFCache.Cache( mRestTime_txt );
				mRestTime_txt = null;
			}
		}
		
		// ボーナスの有無
		private bool HasBonus()
		{
			return (mBonusList != null) && (mBonusList.Count > 0);
		}
		
		// ボーナスのメッセージを取得する.(単体)
		private string GetBonusMessageAt(int index)
		{
			 IBonus bonus = mBonusList[index];
			string restTime = DateTimeUtils.RestTime(
					APIClock.Instance.Now, bonus.ToTime, false);
			// The result reads as the description, a space, then that bonus's own remaining time.
			return string.Format("{0} {1}", bonus.Description, restTime);
		}
		
		// メッセージの色の変更
		private void UpdateMessageColor(bool isBonusMessage = false)
		{
			mCurrentMessageColor = (!isBonusMessage ? mMessageDefaultColor : BONUS_COLOR);
		}
	}
}
