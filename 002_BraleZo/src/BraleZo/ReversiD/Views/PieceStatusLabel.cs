/*
 * Draws a status label's numbers on top of a supplied asset: level, or a max graphic for level 0,
 * attack, and one or two multiplier badges with arrows. Lv and Atk rebuild their bitmap number on
 * every set, and Tribe switches the frame of the base and both captions. SetBonus keeps its own
 * buff and debuff values and picks which of the right and left badges to show, while
 * BonusViewSetting formats each badge. Show makes the label visible only once both numbers exist,
 * and Reset destroys them again.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;
using Random = System.Random;

namespace BraleZo.ReversiD.Views
{
    public class PieceStatusLabel : DisplayObjectContainer
	{
		public MovieClip atk { get; private set; }

		private MovieClip rect;
		private MovieClip Level;
		private MovieClip label_max;

		private readonly MovieClip bonusDispRight;
		private readonly MovieClip bonusDispLeft;

		private BitmapFontDisplay nDisp_atk;
		private BitmapFontDisplay nDisp_lv;

		private NumberDisplay nDisp_bonus_right;
		private NumberDisplay nDisp_penalty_right;
		private NumberDisplay nDisp_bonus_left;

		private Tribe tribe;

		internal PieceStatusLabel(MovieClip asset)
		{
			//ルート座標を保存
			x = asset.x;
			// With the asset's offset moved onto this container and the asset set to 0,0, child
			// positions read from the asset are also positions within this container.
			y = asset.y;
			asset.x = 0f;
			asset.y = 0f;

			addChild(asset);

			Level = asset.getChildByName<MovieClip>("lv");
			atk = asset.getChildByName<MovieClip>("atk");

			bonusDispRight = asset.getChildByName<MovieClip>("bonus");
			bonusDispRight.visible = false;

			bonusDispLeft = asset.getChildByName<MovieClip>("bonus_left");
			bonusDispLeft.visible = false;

			// The right badge gets two number displays at the same spot, one per colour, and
			// SetBonus keeps at most one of them visible.
			nDisp_bonus_right = CreateBonusDisp(bonusDispRight, ExpressionType.BONUS);
			nDisp_penalty_right = CreateBonusDisp(bonusDispRight, ExpressionType.PENALTY);
			nDisp_bonus_left = CreateBonusDisp(bonusDispLeft, ExpressionType.BONUS);

			nDisp_bonus_right.visible = nDisp_bonus_left.visible = nDisp_penalty_right.visible = false;

			rect = asset.getChildByName<MovieClip>("base");
			// The base starts on the GOD frame until Tribe is set.
			rect.gotoAndStop((int)Tribe.GOD);
		}

		/// <summary>
		/// Each set discards the previous number or max graphic; 0 shows the max graphic inside the
		/// level clip instead of a number.
		/// </summary>
		internal int Lv
		{
			set
			{
				if (nDisp_lv != null)
				{
					nDisp_lv.RemoveFromDisplayList();
				}
				nDisp_lv = null;

				if (label_max != null)
				{
					label_max.RemoveFromDisplayList();
					label_max = null;
				}

				if (value == 0)
				{
					label_max = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SKILL_ICON, "label_max");
					Level.addChild(label_max);
					return;
				}

				nDisp_lv = BitmapFontDisplay.Create(
					LinkageSWF.COMMON_SKILL_ICON,
					NumberStyle.WHITE84B,
					Align.CENTER
				);
				nDisp_lv.Size = 44;
				nDisp_lv.Num = value;
				nDisp_lv.x = Level.x;
				// Placed over the level clip's position, raised by 6.
				nDisp_lv.y = Level.y  - 6f;

				addChild(nDisp_lv);
			}
		}

		/// <summary>
		/// The tribe's enum value is used directly as the frame number for the base and both
		/// caption clips.
		/// </summary>
		internal Tribe Tribe
		{
			set
			{
				tribe = value;
				var frame = (int)tribe;

				rect.gotoAndStop(frame);
				Level.getChildByName<MovieClip>("label").gotoAndStop(frame);
				atk.getChildByName<MovieClip>("label").gotoAndStop(frame);
			}
		}

		private int _atk;

		/// <summary>
		/// Every set destroys the previous number display and creates a new one, which happens on
		/// each frame of the attack tween in PieceStatus.
		/// </summary>
		internal int Atk
		{
			get { return _atk; }
			set
			{
				_atk = value;

				if (nDisp_atk != null)
				{
					nDisp_atk.Destroy();
				}

				nDisp_atk = BitmapFontDisplay.Create(
					LinkageSWF.COMMON_SKILL_ICON,
					NumberStyle.WHITE84B,
					Align.CENTER
				);
				nDisp_atk.Size = 44;
				nDisp_atk.Num = value;
				nDisp_atk.x = atk.x + 2f;
				nDisp_atk.y = atk.y - 6f;

				addChild(nDisp_atk);
			}
		}

		private float _buffBonus = 1f;
		private float _debuffBonus = 1f;
		internal float Bonus
		{
			get { return _buffBonus * _debuffBonus;  }
		}

		/// <summary>
		/// Both values present (buff above 1 and debuff below 1) show the buff on the left and the
		/// debuff on the right, e.g. 1.5 and 0.8 give "x1.50" left and "x0.80" right; a single
		/// change uses the right badge only, and neither hides all badges.
		/// </summary>
		public void SetBonus(float value, ExpressionType type)
        {
			if (type == ExpressionType.BONUS)
			{
                _buffBonus = value;
            }
            if (type == ExpressionType.PENALTY)
            {
                _debuffBonus = value;
            }

            if (_buffBonus > 1f && _debuffBonus < 1f)
            {
	            nDisp_bonus_right.visible = false;
                BonusViewSetting(bonusDispLeft, nDisp_bonus_left, _buffBonus);
                BonusViewSetting(bonusDispRight, nDisp_penalty_right, _debuffBonus);
            }
            else if (_buffBonus > 1f)
            {
                bonusDispLeft.visible = false;
                nDisp_penalty_right.visible = false;
                nDisp_bonus_left.visible = false;
                BonusViewSetting(bonusDispRight, nDisp_bonus_right, _buffBonus);
            }
            else if (_debuffBonus < 1f)
            {
                bonusDispLeft.visible = false;
                nDisp_bonus_right.visible = false;
                nDisp_bonus_left.visible = false;
                BonusViewSetting(bonusDispRight, nDisp_penalty_right, _debuffBonus);
            }
            else
            {
                bonusDispRight.visible = false;
                bonusDispLeft.visible = false;
                nDisp_bonus_right.visible = false;
                nDisp_penalty_right.visible = false;
                nDisp_bonus_left.visible = false;
            }
        }

		/// <summary>
		/// Hides the arrow and number first, so a value of exactly 1 leaves them hidden; the badge
		/// container itself is left as it was.
		/// </summary>
		private void BonusViewSetting(MovieClip bonus, NumberDisplay numberDisp, float value)
		{
			var arrow = bonus.getChildByName<MovieClip>("arrow");
			arrow.visible = false;
			numberDisp.visible = false;

			//効果が1倍なら表示しない。
			if (value == 1f)
			{
				return;
			}

			// Example: 1.004 formats as "1.00" and is shown as "1.01", and 0.996 is shown as
			// "0.99", so a real change never looks like x1.
			var strValue = value.ToString("F");
			//四捨五入して1になるなら
			if (strValue == "1.00")
			{
				//アゲなら必ず1以上なので
				if (value > 1f)
				{
					//1を越えた値にする
					strValue = "1.01";
				}
				else
				{
					//0.99にする
					strValue = "0.99";
				}
			}

			numberDisp.String = "x" + strValue;

			bonus.visible = true;
			arrow.visible = true;
			numberDisp.visible = true;

			// Puts the arrow just right of the centred number, since both are centred on the same
			// point.
			arrow.x = (numberDisp.Width + arrow.width) / 2;
			// Frame 1 is used for an increase and frame 2 for a decrease.
			arrow.gotoAndStop((value > 1f) ? 1 : 2);
		}
		
		/// <summary>
		/// Creates one number display placed at the badge's position, red for a bonus and yellow
		/// for a penalty, with the badge, arrow and number all starting hidden.
		/// </summary>
		private NumberDisplay CreateBonusDisp(MovieClip bonus, ExpressionType type)
		{
			var arrow = bonus.getChildByName<MovieClip>("arrow");
			var btmp = NumberDisplay.Create(
				LinkageSWF.COMMON_SKILL_ICON,
				((type == ExpressionType.BONUS) ? NumberStyle.RED22B : NumberStyle.YELLOW22B),
				Align.CENTER
			);
			// A placeholder string gives the display a width, so the arrow can be placed before
			// any real value is set.
			var str = "0.00";
			btmp.String = "x" + str;
			btmp.x = bonus.x;
			btmp.y = bonus.y;

			addChild(btmp);

			bonus.visible = false;
			arrow.visible = false;
			btmp.visible = false;

			arrow.x = (btmp.Width + arrow.width) / 2;

			return btmp;
		}
		
		/// <summary>
		/// Stays hidden until the attack number and the level (its number, or the max-level
		/// graphic that level 0 shows) exist.
		/// </summary>
		internal void Show()
		{
			if (nDisp_atk == null)
			{
				return;
			}

			if (nDisp_lv == null && label_max == null)
			{
				return;
			}

			visible = true;
		}

		/// <summary>
		/// Only the number displays are cleared; the bonus values and badges keep their state until
		/// SetBonus changes them.
		/// </summary>
		internal void Reset()
		{
			visible = false;

			if (nDisp_atk != null)
			{
				nDisp_atk.Destroy();
			}
			nDisp_atk = null;

			if (nDisp_lv != null)
			{
				nDisp_lv.Destroy();
			}
			nDisp_lv = null;
		}
	}
}
