/*
 * Builds and tracks the on-screen skill displays used in battle. Initialize must run first: it
 * creates the three tracking lists and records the screen rectangle. Destroy tears the lists down
 * and sets them to null, so creation calls belong between the two. Skill-name SWF assets are
 * loaded through LinkageSWF, and every requested path/name pair is kept so UnloadAllSkillNames can
 * force-unload them together. CreateSkillDisplays picks a SkillDisplayType for each skill.
 * CreateSkillDisplay turns that type into a concrete display, derives the value it shows from the
 * model visitor, registers it and attaches enhancement multipliers; protection values are later
 * pushed onto the tracked damage displays.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Presentations {

	/// <summary>
	/// SkillDisplay関連の処理を置く層
	/// </summary>
	public static class SkillDisplayPresentation {

		#region fileds
		/// <summary>
		/// allSkillDisplays holds every registered display so Destroy can reach it.
		/// damageAtkDisplays holds plain attack displays and damageSkillDisplays holds DAMAGE-type
		/// skill displays, and each receives protection through its own method.
		/// </summary>
		private static List<ISkillDisplay> allSkillDisplays, damageAtkDisplays, damageSkillDisplays;
		/// <summary>
		/// Collects every path/SWF-name pair requested across load calls. It starts as an empty
		/// list, so loading works before Initialize has run.
		/// </summary>
		private static List<string[]> pathsAndSwfNames = new List<string[]>();
		/// <summary>
		/// Full-screen rectangle recorded by Initialize and used only as the range for BACKSTAGE
		/// displays.
		/// </summary>
		private static Rect screenRange;
		#endregion

		#region public methods
		public static void Initialize()
		{
			allSkillDisplays = new List<ISkillDisplay>();
			damageAtkDisplays = new List<ISkillDisplay>();
			damageSkillDisplays = new List<ISkillDisplay>();
			// Screen size is read once here, so the rectangle changes only when Initialize runs
			// again.
			screenRange = new Rect(0, 0, Screen.width, Screen.height);
		}

		/// <summary>
		/// スキル表示用の画像swfロード
		/// </summary>
		/// <param name="cards"></param>
		/// <returns></returns>
		public static CustomYieldInstruction LoadAllSkillNames(IEnumerable<ICard> cards)
		{
			//今回作成した画像のリスト
			pathsAndSwfNames = pathsAndSwfNames
				.Concat(cards.SelectMany(card =>
				{
					// Gathers the primary and secondary skills, skipping null ones and
					// NullSkillDef, so a card without skills contributes no pair. Distinct is
					// applied to this call's batch before it is appended to the stored list.
					var primary = card.Skill_Primary;
					var secondary = card.Skill_Secondary;
					List<ISkillDef> skillDefs = new List<ISkillDef>();
					if (primary != null)
						skillDefs.Add(primary);
					if(secondary != null)
						skillDefs.Add(secondary);
					return skillDefs.Where(skillDef => !(skillDef is NullSkillDef))
									.Select(skillDef => LinkageSWF.GetSkillNamePathAndSwfName(skillDef.Id));
				})
				.Distinct())
				.ToList();

			// Loads the whole accumulated list, including pairs from earlier calls, so the
			// returned instruction waits for all of them.
			return LinkageSWF.LoadSwfs(pathsAndSwfNames.ToArray());
		}

		/// <summary>
		/// 単体画像のロード
		/// </summary>
		/// <param name="skillID"></param>
		/// <returns></returns>
		public static IEnumerator LoadSkillName(string skillID)
		{
			// The pair is recorded before loading starts, so UnloadAllSkillNames also covers it
			// while the coroutine is still yielding.
			var requestId = LinkageSWF.GetSkillNamePathAndSwfName(skillID);
			pathsAndSwfNames.Add(requestId);
			yield return LinkageSWF.LoadSwf(requestId);
		}

		/// <summary>
		/// 今回作成した画像の削除
		/// </summary>
		public static void UnloadAllSkillNames()
		{
			if(pathsAndSwfNames != null)
				LinkageSWF.ForceUnloadSwfs(pathsAndSwfNames.ToArray());

			// Clearing after the unload means the next load call starts from an empty list.
			pathsAndSwfNames.Clear();
		}

		public static void Destroy()
		{
			// A display registered in several lists, such as an attack display, gets Destroy
			// called once for each list it is in.
			DestroySkillDisplays(allSkillDisplays);
			allSkillDisplays = null;
			DestroySkillDisplays(damageAtkDisplays);
			damageAtkDisplays = null;
			DestroySkillDisplays(damageSkillDisplays);
			damageSkillDisplays = null;
		}

		private static void DestroySkillDisplays(List<ISkillDisplay> disps)
		{
			// A null list is skipped, so Destroy can run before Initialize or twice in a row
			// without failing here.
			if(disps == null)
				return;

			disps.ForEach(disp => disp.Destroy());
		}

		//バトルもしくはスキルドロウで使用
		public static void AddPhysicalProtection(float protection)
		{
			AddProtections(damageAtkDisplays, protection);
		}

		//バトルもしくはスキルドロウで使用
		public static void AddSkillProtection(float protection)
		{
			AddProtections(damageSkillDisplays, protection);
		}

		public static void AddBothProtection(float protection)
		{
			// Joins both damage lists into one temporary list. The shown creators never put one
			// display into both lists, so each display receives the protection once.
			var both = damageAtkDisplays.Concat(damageSkillDisplays).ToList();
			AddProtections(both, protection);
		}

		private static void AddProtections(List<ISkillDisplay> list, float protection)
		{
			int count = list.Count;
			// With nothing registered, a warning is logged and no display changes.
			if(count == 0)
			{
				Debug.LogWarning("Try to protection value but any exist");
				return;
			}

			list.ForEach(sDisp => sDisp.AddProtection(protection));
		}

		/// <summary>
		/// cutinで使用
		/// </summary>
		/// <param name="skills"></param>
		/// <param name="modelVisitor"></param>
		/// <returns></returns>
		public static IEnumerable<ISkillDisplay> CreateSkillDisplays(List<ISkill> skills, ModelVisitor modelVisitor)
		{
			// Deferred LINQ: displays are only created and registered when the result is
			// enumerated, and enumerating it twice creates them twice.
			return skills
					.Select(skill =>
					{
						// SINGLE remains for skill types other than DAMAGE, HEAL and DRAIN, and
						// for DAMAGE/HEAL skills that have none of the three calc methods.
						var dispType = SkillDisplayType.SINGLE;
						var byPieces_board = Skill.GetSkillCalcMethod<ByPiecesOnBoard>(skill);
						var byTotal = Skill.GetSkillCalcMethod<ByTotalPieces>(skill);
						var byFlip = Skill.GetSkillCalcMethod<ByFlip>(skill);

						switch(skill.Type)
						{
							case SkillType.HEAL:

								// DAMAGE reaches this case through goto, so isDmg separates the
								// two. Checks run in the order ByPiecesOnBoard, ByTotalPieces,
								// ByFlip, and the first match wins. Example: a HEAL skill with
								// ByTotalPieces targeting BOTH becomes HEAL_COUNT_BOTH.
								var isDmg = skill.Type == SkillType.DAMAGE;
								if(byPieces_board != null)
								{
									var dest = ((ByPiecesOnBoard)byPieces_board).Target;
									// For ByPiecesOnBoard, any target other than SELF maps to the
									// ENEMY variant.
									dispType = dest == SkillTarget.SELF ? (isDmg ? SkillDisplayType.DMG_COUNT_SELF : SkillDisplayType.HEAL_COUNT_SELF)
									: (isDmg ? SkillDisplayType.DMG_COUNT_ENEMY : SkillDisplayType.HEAL_COUNT_ENEMY);
									break;
								}

								if(byTotal != null)
								{
									var dest = ((ByTotalPieces)byTotal).Target;
									// An unrecognised ByTotalPieces target falls back to SINGLE.
									dispType = dest == SkillTarget.SELF ? (isDmg ? SkillDisplayType.DMG_COUNT_SELF : SkillDisplayType.HEAL_COUNT_SELF)
										: dest == SkillTarget.ENEMY ? (isDmg ? SkillDisplayType.DMG_COUNT_ENEMY : SkillDisplayType.HEAL_COUNT_ENEMY)
										: dest == SkillTarget.BOTH ? (isDmg ? SkillDisplayType.DMG_COUNT_BOTH : SkillDisplayType.HEAL_COUNT_BOTH)
										: SkillDisplayType.SINGLE;
									break;
								}

								//flip
								if(byFlip != null)
								{
									dispType = isDmg ? SkillDisplayType.DMG_FLIP : SkillDisplayType.HEAL_FLIP;
								}

								break;

							case SkillType.DAMAGE:
								goto case SkillType.HEAL;

							case SkillType.DRAIN:
								dispType = SkillDisplayType.DRAIN;
								break;
						}
						return CreateSkillDisplay(dispType, skill, modelVisitor);
					});
		}

		/// <summary>
		/// cutinで使用
		/// </summary>
		/// <param name="dispType"></param>
		/// <param name="skills"></param>
		/// <param name="modelVisitor"></param>
		/// <returns></returns>
		public static IEnumerable<ISkillDisplay> CreateSkillDisplays(SkillDisplayType dispType, IEnumerable<ISkill> skills, ModelVisitor modelVisitor)
		{
			// Applies one fixed display type to every skill. Like the overload above, it is
			// deferred until enumeration.
			return skills.Select(skill =>
			{
				return CreateSkillDisplay(dispType, skill, modelVisitor);
			});
		}

		/// <summary>
		/// Gives the side a skill aims at, relative to the acting player: COUNTER, HEAL and DRAIN
		/// aim at SELF, while DAMAGE, POISON and every other type aim at ENEMY.
		/// </summary>
		private static SkillTarget GetDest(ISkill skill)
		{
			switch(skill.Type)
			{
				case SkillType.DAMAGE:
				case SkillType.POISON:
				{
					return SkillTarget.ENEMY;
				}

				case SkillType.COUNTER:
				case SkillType.HEAL:
				case SkillType.DRAIN:
				{
					return SkillTarget.SELF;
				}
				case SkillType.ABNORMAL:
				case SkillType.MASOCHISTIC:
				case SkillType.AVOID:
				case SkillType.LOCK_BS:
				default:
				{
					return SkillTarget.ENEMY;
				}
			}
		}

		private static HpBar ResolveDest(SkillTarget dest, bool isPlayersTurn)
		{
			// ENEMY resolves to the opponent's bar: the enemy bar on the player's turn and the
			// player bar otherwise. Any other target resolves to the acting side's bar.
			return dest == SkillTarget.ENEMY ? isPlayersTurn ? EnemyUI.Instance.Hpbar : PlayerUI.Instance.Hpbar
					: isPlayersTurn ? PlayerUI.Instance.Hpbar : EnemyUI.Instance.Hpbar;
		}

		private static List<Transform> GetLocation(ModelVisitor modelVisitor, Region region)
		{
			var board = GameBoardView.Instance;
			// Keeps occupied cells in the given region, or every occupied cell for Region.BOTH,
			// and maps them by column/row to the board view's piece transforms.
			var pieces = modelVisitor.Board.AllCells
						.Where(cell => !cell.IsEmpty && (region == Region.BOTH || cell.Region == region))
						.Select(cell => board[cell.Col, cell.Row].Piece);
			return pieces.Select(piece => piece.transform).ToList();
		}

		private static List<Transform> GetFlipPieceLocation(ModelVisitor modelVisitor)
		{
			// Uses the cells flipped by the current move, taken from the visitor's flip lines.
			var flips = modelVisitor.FLines.Flips;
			var board = GameBoardView.Instance;
			var pieces = flips.Select(cell => board[cell.Col, cell.Row].Piece);
			return pieces.Select(piece => piece.transform).ToList();
		}

		/// <summary>
		/// バトル計算クラスから出す
		/// </summary>
		/// <param name="baseATK"></param>
		/// <param name="skillType"></param>
		/// <param name="isPlayersTurn"></param>
		/// <param name="range"></param>
		/// <returns></returns>
		public static ATKDisplay CreateATKDisplay(float baseATK, SkillType skillType, bool isPlayersTurn, Rect? range = null)
		{
			// Takes a pooled ATKDisplay aimed at the opponent's HP bar and wraps it so it can be
			// tracked. Registering it in damageAtkDisplays lets AddPhysicalProtection reach it.
			// The inner DMGDisp is returned, not the wrapper.
			var atkDisp = BattleObjectPool.ATKDispPool.New();
			atkDisp.Initialize(skillType, baseATK, isPlayersTurn ? EnemyUI.Instance.Hpbar : PlayerUI.Instance.Hpbar, true, range);
			var skillDisp = new SkillDisplay_NoSkill(atkDisp);

			allSkillDisplays.Add(skillDisp);
			damageAtkDisplays.Add(skillDisp);
			return skillDisp.DMGDisp;
		}

		/// <summary>
		/// Magica内部で使用
		/// </summary>
		/// <param name="trap"></param>
		/// <param name="modelVisitor"></param>
		/// <returns></returns>
		public static ISkillDisplay CreateTrapDisplay(ISkill trap, ModelVisitor modelVisitor)
		{
			// Trap displays use NO_VALUE, so they show no number and are not added to any tracking
			// list.
			return CreateSkillDisplay(SkillDisplayType.NO_VALUE, trap, modelVisitor);
		}

		/// <summary>
		/// cutinと、このクラスの1行上と下のメソッドで使用
		/// </summary>
		/// <param name="dispType"></param>
		/// <param name="skill"></param>
		/// <param name="modelVisitor"></param>
		/// <returns></returns>
		public static ISkillDisplay CreateSkillDisplay(SkillDisplayType dispType, ISkill skill, ModelVisitor modelVisitor)
		{
			List<Transform> location = null;
			GameObject cell = null;
			float actualVal = 0;
			// The target side comes from the skill's type, not from dispType.
			var dest = GetDest(skill);

			// Limits display to the area from the enemy guide's top edge down to the bottom of the
			// screen.
			var range = new Rect(0.0f, EnemyUI.Instance.GuideRange.y, Screen.width, Screen.height - EnemyUI.Instance.GuideRange.y);

			if(dispType == SkillDisplayType.COUNTER_ATK)
			{
				// A counter's value is its effect ratio times the incoming hit after protection.
				// The full value goes to the KPI log, and the value shown is divided by the
				// enhancement total. Example: ratio 0.5, ATK 200 and enhancement 1.25 give 100
				// logged and 80 shown.
				var phyCounterEffValue = modelVisitor.EffectToValue[skill.UqId + skill.IsPrimary] * modelVisitor.ATK_WithProtection;
				var enhance = modelVisitor.GetEnhanceTotal(skill);
				actualVal = phyCounterEffValue / enhance;
				modelVisitor.AddKPILog(skill, phyCounterEffValue);
			}
			else if(dispType == SkillDisplayType.COUNTER_SKILLDMG)
			{
				var skillCounterEffValue = modelVisitor.EffectToValue[skill.UqId + skill.IsPrimary] * modelVisitor.SkillDMG_WithProtection;
				var enhance = modelVisitor.GetEnhanceTotal(skill);
				actualVal = skillCounterEffValue / enhance;
				modelVisitor.AddKPILog(skill, skillCounterEffValue);
			}
			else
			{
				// BACKSTAGE types have no board cell. Every other type looks up the cell at the
				// skill's location.
				if(dispType != SkillDisplayType.BACKSTAGE && dispType != SkillDisplayType.BACKSTAGE_NO_VALUE)
				{
					cell = GameBoardView.Instance.GetCellByLocation(skill.Location).gameObject;
				}
				switch(dispType)
				{
					case SkillDisplayType.NO_VALUE:
					case SkillDisplayType.BACKSTAGE_NO_VALUE:
						{
							//表示に値使わないよ
							break;
						}
					default:
						{
							// Shown value is the effect value with enhancement divided out, e.g.
							// 120 with enhancement 1.2 shows 100.
							var effValue = modelVisitor.EffectToValue[skill.UqId + skill.IsPrimary];
							var enhance = modelVisitor.GetEnhanceTotal(skill);

							actualVal = effValue / enhance;
							break;
						}
				}
			}

			ISkillDisplay skillDisplay;
			switch(dispType)
			{
				case SkillDisplayType.DMG_COUNT_SELF:
					{
						location = GetLocation(modelVisitor, modelVisitor.TurnRegion);
						// The value is split evenly over the matching pieces, so 90 over 3 of the
						// acting side's pieces shows 30 per piece.
						skillDisplay = new SkillDisplay_DMGByCount(cell, skill.Id, actualVal / location.Count, ResolveDest(dest, modelVisitor.IsPlayersTurn), location, range);
						break;
					}
				case SkillDisplayType.DMG_COUNT_ENEMY:
					{
						// InvertRegion of the turn region selects the opponent's pieces.
						location = GetLocation(modelVisitor, modelVisitor.TurnRegion.InvertRegion());
						skillDisplay = new SkillDisplay_DMGByCount(cell, skill.Id, actualVal / location.Count, ResolveDest(dest, modelVisitor.IsPlayersTurn), location, range);
						break;
					}

				case SkillDisplayType.DMG_COUNT_BOTH:
					{
						location = GetLocation(modelVisitor, Region.BOTH);
						skillDisplay = new SkillDisplay_DMGByCount(cell, skill.Id, actualVal / location.Count, ResolveDest(dest, modelVisitor.IsPlayersTurn), location, range);
						break;
					}

				case SkillDisplayType.DMG_FLIP:
					{
						location = GetFlipPieceLocation(modelVisitor);
						skillDisplay = new SkillDisplay_ByFlip(cell, skill.Id, actualVal / location.Count, ResolveDest(dest, modelVisitor.IsPlayersTurn), location, range);
						break;
					}

				case SkillDisplayType.HEAL_COUNT_SELF:
					{
						location = GetLocation(modelVisitor, modelVisitor.TurnRegion);
						skillDisplay = new SkillDisplay_Corp(cell, skill.Id, actualVal / location.Count, ResolveDest(dest, modelVisitor.IsPlayersTurn), location, range);
						break;
					}
				case SkillDisplayType.HEAL_COUNT_ENEMY:
					{
						location = GetLocation(modelVisitor, modelVisitor.TurnRegion.InvertRegion());
						skillDisplay = new SkillDisplay_Corp(cell, skill.Id, actualVal / location.Count, ResolveDest(dest, modelVisitor.IsPlayersTurn), location, range);
						break;
					}

				case SkillDisplayType.HEAL_COUNT_BOTH:
					{
						location = GetLocation(modelVisitor, Region.BOTH);
						skillDisplay = new SkillDisplay_Corp(cell, skill.Id, actualVal / location.Count, ResolveDest(dest, modelVisitor.IsPlayersTurn), location, range);
						break;
					}

				case SkillDisplayType.HEAL_FLIP:
					{
						location = GetFlipPieceLocation(modelVisitor);
						skillDisplay = new SkillDisplay_ByFlip(cell, skill.Id, actualVal / location.Count, ResolveDest(dest, modelVisitor.IsPlayersTurn), location, range);
						break;
					}

				case SkillDisplayType.DRAIN:
					{
						// DRAIN passes two bars: the first from the skill's target (SELF for
						// DRAIN) and the second for the opposite side. The value is not split.
						skillDisplay = new SkillDisplay_Drain(cell, skill.Id, actualVal, ResolveDest(dest, modelVisitor.IsPlayersTurn),
							ResolveDest(dest == SkillTarget.ENEMY ? SkillTarget.SELF : SkillTarget.ENEMY, modelVisitor.IsPlayersTurn), range);
						break;
					}

				case SkillDisplayType.NO_VALUE:
					{
						skillDisplay = new SkillDisplay(cell, skill.Id, 0, ResolveDest(dest, modelVisitor.IsPlayersTurn), false, range);
						break;
					}
				case SkillDisplayType.BACKSTAGE:
					{
						// Backstage displays have no cell and use the full-screen range instead of
						// the guide-limited one.
						skillDisplay = new SkillDisplay(null, skill.Id, actualVal, ResolveDest(dest, modelVisitor.IsPlayersTurn), true, screenRange);
						break;
					}
				case SkillDisplayType.BACKSTAGE_NO_VALUE:
					{
						skillDisplay = new SkillDisplay(null, skill.Id, 0, ResolveDest(dest, modelVisitor.IsPlayersTurn), false);
						break;
					}
				case SkillDisplayType.COUNTER_ATK:
				case SkillDisplayType.COUNTER_SKILLDMG:
					{
						// Counter displays use the STRIPE84 number style and have neither a cell
						// nor a range.
						skillDisplay = new SkillDisplay(null, NumberStyle.STRIPE84, skill.Id, actualVal, ResolveDest(dest, modelVisitor.IsPlayersTurn), true);
						break;
					}
				default:
					{
						skillDisplay = new SkillDisplay(cell, skill.Id, actualVal, ResolveDest(dest, modelVisitor.IsPlayersTurn), true, range);
						break;
					}
			}

			switch(dispType)
			{
				case SkillDisplayType.NO_VALUE:
				case SkillDisplayType.BACKSTAGE:
					{
						break;
					}

				default:
					{
						// NO_VALUE, BACKSTAGE, BACKSTAGE_NO_VALUE and both COUNTER types are not
						// tracked, so Destroy and protection never reach them. Other types go into
						// allSkillDisplays, and DAMAGE skills are also added to
						// damageSkillDisplays for AddSkillProtection.
						if(dispType != SkillDisplayType.BACKSTAGE_NO_VALUE
						&& dispType != SkillDisplayType.COUNTER_ATK && dispType != SkillDisplayType.COUNTER_SKILLDMG)
						{
							allSkillDisplays.Add(skillDisplay);
							if(skill.Type == SkillType.DAMAGE)
							{
								damageSkillDisplays.Add(skillDisplay);
							}
						}
						break;
					}
			}

			// The bonus and penalty multipliers reported for the skill are attached to the
			// display. A factor equal to 1 is skipped, so neutral enhancements add no entry.
			modelVisitor.EnhanceValues.Calc(skill, (bonus, penalty) =>
			{
				if(!bonus.IsEqualsDouble(1))
				{
					skillDisplay.AddEnhance(bonus);
				}
				if(!penalty.IsEqualsDouble(1))
				{
					skillDisplay.AddEnhance(penalty);
				}
			});

			return skillDisplay;
		}

		/// <summary>
		/// cell用
		/// </summary>
		/// <param name="cellView"></param>
		/// <param name="tribe"></param>
		/// <param name="dest"></param>
		/// <returns></returns>
		public static ISkillDisplay CreateTribeCellBonus(GameObject cellView, Tribe tribe, HpBar dest)
		{
			// Builds the display key from the tribe: ALL gives "CELL_CHARA_BUFF", and any other
			// tribe gives "CELL_" plus its upper-cased name.
			var tribeStr = "CELL_" + (tribe == Tribe.ALL ? "CHARA_BUFF" : tribe.ToString().ToUpper());
			// Cell displays created here are not registered, so the caller must destroy them.
			var skillDisplay = new SkillDisplay(cellView, tribeStr, 0f, dest, false);
			return skillDisplay;
		}

		/// <summary>
		/// cell用 表情差分用 増減表示はしない
		/// </summary>
		/// <param name="cellView"></param>
		/// <param name="type"></param>
		/// <param name="value"></param>
		/// <param name="dest"></param>
		/// <returns></returns>
		public static ISkillDisplay CreateSpecialCellDisp(GameObject cellView, string type, int value, HpBar dest)
		{
			// The integer value is passed through as given. As with the other cell displays, it is
			// not tracked.
			var skillDisplay = new SkillDisplay(cellView, type, value, dest, false);
			return skillDisplay;
		}

		public static ISkillDisplay CreateMiniSkillCutin(GameObject cellView, string skillId)
		{
			// Mini cut-ins have no HP bar target and a zero value, and they are not tracked.
			var skillDisplay = new SkillDisplay(cellView, skillId, 0f, null, false);
			return skillDisplay;

		}
		#endregion

	}
}
