/*
 * Builds skill-related display objects: a skill name with its icon, a bare icon, level labels, a
 * max-level denominator, and an icon paired with a charged value. Skill names load asynchronously.
 * CreateSkillName_Internal returns an empty SkillNameDisplay at once, and a coroutine later loads
 * the name SWF and attaches the scaled clip, so the icon layout in CreateSkillNameAndIcon_Internal
 * and any caller callback run only after that step. Icons and level labels are built synchronously
 * from the common skill icon SWF. The *Base methods return dictionaries keyed by role
 * ("container", "skillIcon", "number" and others) so wrapper methods can nudge individual parts.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Views
{
	public static class SkillDisplayFactory
	{
		/// <summary>
		/// The loaded name clip is scaled by fontSize / 84, so a fontSize of 42 gives a scale of
		/// 0.5.
		/// </summary>
		private const float SKILLNAME_ASSET_HEIGHT = 84;

		/// <summary>
		/// Each style maps to a fixed set of font size, icon size, margin, alignment and
		/// small/large clip. BOARD and the default case use the small clip, and only LIST aligns
		/// left.
		/// </summary>
		public static SkillNameDisplay CreateSkillNameAndIcon(string skillID, SkillNameDisplayStyle type, System.Action<SkillNameDisplay> callback = null)
		{
			switch (type)
			{
				case SkillNameDisplayStyle.BOARD:
					return CreateSkillNameAndIcon_Internal(skillID, 73, 37, 0, false, VAlign.MIDDLE, true, callback);
				case SkillNameDisplayStyle.CUTIN:
					return CreateSkillNameAndIcon_Internal(skillID, 78, 74, 15, false, VAlign.MIDDLE, false, callback);
				case SkillNameDisplayStyle.LIST:
					return CreateSkillNameAndIcon_Internal(skillID, 46, 36, 15, true, VAlign.MIDDLE, false, callback);
				default:
					return CreateSkillNameAndIcon_Internal(skillID, 78, 74, 15, false, VAlign.MIDDLE, true, callback);
			}
		}

		/// <summary>
		/// Free-size variant; it always aligns left, centres vertically and uses the large name
		/// clip.
		/// </summary>
		public static SkillNameDisplay CreateSkillNameAndIcon(string skillID, float fontSize, int iconSize, float iconSkillNameMargin, System.Action<SkillNameDisplay> callback = null)
		{
			return CreateSkillNameAndIcon_Internal(skillID, fontSize, iconSize, iconSkillNameMargin, true, VAlign.MIDDLE, false, callback);
		}

		/// <summary>
		/// Returns at once with a placeholder "empty" display for the null-skill marker or an empty
		/// ID. Otherwise the returned display is filled in later, when the deferred load finishes.
		/// </summary>
		private static SkillNameDisplay CreateSkillNameAndIcon_Internal(string skillID, float fontSize, int iconSize = 37, float iconSkillNameMargin = 15, bool isAlignLeft = true, VAlign vAlign = VAlign.MIDDLE, bool isSmall = false, System.Action<SkillNameDisplay> callback = null)
		{
			if (skillID == "NullSkillDef")
			{
				return new SkillNameDisplay("empty");
			}

			if (string.IsNullOrEmpty(skillID))
			{
				return new SkillNameDisplay("empty");
			}

			// This lambda runs after the name clip has loaded. sName.Child is the attached name
			// clip, or null if creating it failed.
			return CreateSkillName_Internal(skillID, fontSize, isSmall, (sName) =>
			{
				var asset = sName.Child;
				if (asset == null)
				{
					UnityEngine.Debug.LogError(string.Format("スキルアイコンの生成に失敗: {0}", skillID));
				}

				if (asset != null)
				{
					// The container's scale is set to 1 while the icon is added and positioned,
					// then restored, so placement is done at unit container scale.
					var oldsX = sName.scaleX;
					var oldSY = sName.scaleY;
					sName.scaleX = sName.scaleY = 1;

					var icon = CreateSkillIcon(skillID, iconSize);
					sName.addChild(icon);
					// For centred layout the icon sits left of the centred name. With asset width
					// 200, margin 15 and icon 74, x = -100 - 15 - 37 = -152. The small clip
					// instead uses a fixed 15 offset to the right of the name's left edge.
					icon.x = isAlignLeft ? 0 : (!isSmall ? -asset.width / 2 - iconSkillNameMargin - iconSize / 2 : -asset.width / 2 + iconSize / 2 + 15);
					// iconSize / 2 is integer division before the ceiling, so an icon size of 37
					// gives -18 for MIDDLE.
					icon.y = vAlign == VAlign.TOP ? 0 : (vAlign == VAlign.MIDDLE ? -UnityEngine.Mathf.CeilToInt(iconSize / 2) : (vAlign == VAlign.BOTTOM ? -iconSize: 0));
					icon.y += !isSmall ? 0 : -3;

					// Left-aligned: the name centre is placed after the icon and the margin.
					// Centred: it is shifted right by half of icon plus margin, balancing the
					// icon's shift to the left.
					asset.x = isAlignLeft ? iconSize + iconSkillNameMargin + asset.width / 2 : (iconSize + iconSkillNameMargin) / 2;
					asset.y = vAlign == VAlign.TOP ? fontSize / 2 : (vAlign == VAlign.MIDDLE ? 0 : (vAlign == VAlign.BOTTOM ? -fontSize / 2 : 0));

					sName.scaleX = oldsX;
					sName.scaleY = oldSY;
				}

				if (callback != null)
				{
					callback(sName);
				}
			});

		}

		/// <summary>
		/// Returns the container before anything is loaded. The two enumerators run one after the
		/// other: first the SWF load, then clip creation.
		/// </summary>
		private static SkillNameDisplay CreateSkillName_Internal(string skillID, float fontSize, bool isSmall = false, System.Action<SkillNameDisplay> callback = null)
		{
			// IDs matching this pattern are replaced by "testskill" before anything is looked up.
			if (System.Text.RegularExpressions.Regex.IsMatch(skillID, "[A-Z]+_[A-Z]+[0-9]+_1\\d\\d\\d"))
			{
				skillID = "testskill";
			}

			SkillNameDisplay container = new SkillNameDisplay(skillID);

			// Cell labels come from the shared battle UI SWF and pick their frame by the skill ID,
			// instead of using a per-skill name SWF.
			bool isCellLabel = skillID.Contains("CELL_");

			System.Collections.IEnumerator[] load = new System.Collections.IEnumerator[2];
			load[0] = isCellLabel ? LoadCellLabel() : BraleZo.ReversiD.Battles.Presentations.SkillDisplayPresentation.LoadSkillName(skillID);
			load[1] = BraleZo.ReversiD.Utils.Routine2.Func(() =>
			{
				var pathAndSwfName = isCellLabel ? LinkageSWF.BATTLE_UI_COMMON : LinkageSWF.GetSkillNamePathAndSwfName(skillID);
				var linkageName = isCellLabel ? "specialCellLabels" : (!isSmall ? "large" : "small");

				var asset = LinkageSWF.CreateMovieClip(pathAndSwfName, linkageName);
				if (asset == null)
				{
					UnityEngine.Debug.LogError(string.Format("スキル名生成に失敗: {0} {1}", skillID, linkageName));
				}
				if (asset != null)
				{
					asset.name = "skillname_asset";
					// The clip is scaled uniformly, so its height follows fontSize.
					var scale = fontSize / SKILLNAME_ASSET_HEIGHT;
					asset.scaleX = asset.scaleY = scale;

					if (isCellLabel)
					{
						asset.gotoAndStop(skillID);
					}

					// The callback still runs when the clip is null, receiving a container with no
					// child.
					container.Initialize(asset);
				}

				if (callback != null)
				{
					callback(container);
				}
			}
			);

			// Starts the load and build; the container is returned before this finishes.
			UnityUtils.StartCoroutine(BraleZo.ReversiD.Utils.Routine2.Serial(load));



			return container;
		}

		private static System.Collections.IEnumerator LoadCellLabel()
		{
			yield return LinkageSWF.LoadSwf(LinkageSWF.BATTLE_UI_COMMON);
		}

		public static pumpkin.display.DisplayObjectContainer CreateSkillIconAndLv(string skillID, int lv, int maxLv = 99, int iconSizePx = 49, int levelSize = 45, bool useMaxLvColor = false)
		{

			// Same as the base method, but nudges the level number up by 2 when one exists.
			var bases = CreateSkillIconAndLvBase(skillID, lv, maxLv, iconSizePx, levelSize, useMaxLvColor);
			if(bases.ContainsKey("number"))
			{
				bases["number"].y = -2;
			}
			return bases["container"];
		}

		/// <summary>
		/// "container" and "skillIcon" are always present. "number" is added only when lv is
		/// non-zero, and it is placed 5 px right of the icon.
		/// </summary>
		public static System.Collections.Generic.Dictionary<string,pumpkin.display.DisplayObjectContainer> CreateSkillIconAndLvBase(string skillID, int lv, int maxLv = 99, int iconSizePx = 49, int levelSize = 45, bool useMaxLvColor = false)
		{
			System.Collections.Generic.Dictionary<string,pumpkin.display.DisplayObjectContainer> bases = new System.Collections.Generic.Dictionary<string,pumpkin.display.DisplayObjectContainer>();

			pumpkin.display.DisplayObjectContainer container = new pumpkin.display.DisplayObjectContainer();

			var icon = CreateSkillIcon(skillID, iconSizePx);
			container.addChild(icon);
			bases.Add("container", container);
			bases.Add("skillIcon", icon);

			if (lv == 0) return bases;

			var lvLabel = CreateSkillLv_Internal(CommonDefinition.SkillIdToSkillType(skillID), lv, maxLv, levelSize, useMaxLvColor);
			lvLabel.name = "lv";
			lvLabel.x = icon.width + 5;
			container.addChild(lvLabel);
			bases.Add("number", lvLabel);

			return bases;
		}

		public static pumpkin.display.DisplayObjectContainer CreateSkillLv(string skillID, int lv, int maxLv = 99, int levelSize = 45, bool useMaxLvColor = false)
		{
			var bases = CreateSkillLvBase(skillID, lv, maxLv, levelSize, useMaxLvColor);
			// "number" and "lvString" are present together exactly when lv is non-zero.
			if(bases.ContainsKey("number"))
			{
				bases["number"].y = -3;
				bases["lvString"].y = -3;
			}
			return bases["container"];
		}
		private static System.Collections.Generic.Dictionary<string,pumpkin.display.DisplayObjectContainer> CreateSkillLvBase(string skillID, int lv, int maxLv = 99, int levelSize = 45, bool useMaxLvColor = false)
		{

			System.Collections.Generic.Dictionary<string,pumpkin.display.DisplayObjectContainer> bases = new System.Collections.Generic.Dictionary<string,pumpkin.display.DisplayObjectContainer>();

			pumpkin.display.DisplayObjectContainer container = new pumpkin.display.DisplayObjectContainer();

			bases.Add("container", container);

			// A level of 0 yields an empty container.
			if (lv == 0) return bases;

			var lvLabel = CreateSkillLv_Internal(CommonDefinition.SkillIdToSkillType(skillID), lv, maxLv, levelSize, useMaxLvColor);
			lvLabel.name = "lv";

			BitmapFontDisplay lvString = BitmapFontDisplay.Create(LinkageSWF.COMMON_SKILL_ICON, CommonDefinition.SkillTypeToStyle(CommonDefinition.SkillIdToSkillType(skillID), NumberFontStyle.BOLD), Align.LEFT);
			lvString.Size = levelSize;
			lvString.String = "lv";
			container.addChild(lvString);

			// Puts the number 5 px to the right of the "lv" prefix.
			lvLabel.x += lvString.width + 5;

			container.addChild(lvLabel);
			bases.Add("number", lvLabel);
			bases.Add("lvString", lvString);
			return bases;
		}

		public static pumpkin.display.DisplayObjectContainer CreateSkillIcon(string skillID, int iconSizePx = 49)
		{
			if (skillID == "NullSkillDef")
			{
				return new pumpkin.display.DisplayObjectContainer();
			}

			// IDs containing "CELL" and the ID "AVOID" keep their own frame name; every other ID
			// is mapped to its skill group ID.
			skillID = skillID.Contains("CELL") ? skillID : (skillID == "AVOID" ? skillID : SkillUtils.ToSkillGroupID(skillID));

			var icon = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SKILL_ICON, "icon_skill");
			icon.name = "skillIcon";
			icon.gotoAndStop(skillID);
			// Frame 1 is taken to mean the labelled frame was not found, and an empty container is
			// returned.
			if (icon.currentFrame == 1)
			{
				UnityEngine.Debug.LogError(string.Format("[Bundle] スキルアイコンのアセット不足:skillIcon.swfに{0}のフレームがあるか確認", skillID));
				return new pumpkin.display.DisplayObjectContainer();
			}

			icon.width = iconSizePx;
			icon.height = iconSizePx;
			// Integer division: 49 gives 24.
			icon.y = (float)(iconSizePx / 2);

			var container = new pumpkin.display.DisplayObjectContainer();
			container.name = "icon_container";
			container.addChild(icon);
			return container;
		}

		private static pumpkin.display.DisplayObjectContainer CreateSkillLv_Internal(SkillType type, int lv, int maxLv, int size = 45, bool useMaxLvColor = false)
		{
			// At or above maxLv the text is "max" (lv 99 with maxLv 99 gives "max"). It is yellow
			// only when useMaxLvColor is set; otherwise the skill type's colour is used.
			bool isMaxLv = lv >= maxLv;
			var style = isMaxLv && useMaxLvColor ? NumberStyle.YELLOW : CommonDefinition.SkillTypeToStyle(type, NumberFontStyle.BOLD);
			var lvLabel = BitmapFontDisplay.Create(LinkageSWF.COMMON_SKILL_ICON, style, Align.LEFT);
			lvLabel.Size = size;
			lvLabel.String = !isMaxLv ? lv.ToString() : "max";

			return lvLabel;
		}

		public static pumpkin.display.DisplayObjectContainer CreateSkillLvDenominator(string skillID, int maxLv, float size = 32.5f)
		{
			if (skillID == "NullSkillDef")
			{
				return new pumpkin.display.DisplayObjectContainer();
			}

			var denominator = BitmapFontDisplay.Create(LinkageSWF.COMMON_SKILL_ICON, CommonDefinition.SkillTypeToStyle(CommonDefinition.SkillIdToSkillType(skillID), NumberFontStyle.BOLD), Align.RIGHT);
			denominator.Size = size;
			// For example, maxLv 99 gives "/99", right-aligned.
			denominator.String = "/" + maxLv;
			denominator.y = 5;

			return denominator;
		}

		/// <summary>
		/// The container is put on the overlay camera's CONTENT layer as soon as it is created. The
		/// value's text is not set here; the label is returned under "number".
		/// </summary>
		public static System.Collections.Generic.Dictionary<string, pumpkin.display.DisplayObjectContainer> CreateSkillIconAndChargedValueBase(string skillID, int iconSizePx = 38, int chargedValueSize = 45)
		{
			var bases = new System.Collections.Generic.Dictionary<string, pumpkin.display.DisplayObjectContainer>();

			pumpkin.display.DisplayObjectContainer container = new pumpkin.display.DisplayObjectContainer();
			Overlay2DCamera.AddToDisplayList(container, true, BraleZo.ReversiD.Utils.Layer.CONTENT);

			pumpkin.display.DisplayObjectContainer guide = new pumpkin.display.DisplayObjectContainer();

			var icon = CreateSkillIcon(skillID, iconSizePx);

			var style = CommonDefinition.SkillTypeToStyle(CommonDefinition.SkillIdToSkillType(skillID), NumberFontStyle.ITALIC);
			var chargedValue = BitmapFontDisplay.Create(style, Align.LEFT);
			chargedValue.Size = chargedValueSize;
			chargedValue.name = "chargedValue";
			chargedValue.x = icon.width + 5;
			chargedValue.y = -2;

			// The white mask label sits inside chargedValue at its origin, so it moves with the
			// value.
			var whiteEffect = BitmapFontDisplay.Create(NumberStyle.WHITE_MASK, Align.LEFT);
			whiteEffect.Size = chargedValueSize;
			whiteEffect.name = "whiteEffect";
			whiteEffect.colorTransform = UnityEngine.Color.white;

			container.addChild(guide);
			guide.addChild(icon);
			guide.addChild(chargedValue);
			chargedValue.addChild(whiteEffect);

			// Additive blending is applied to chargedValue's children, which include whiteEffect.
			chargedValue.setBlendmodeChildren(pumpkin.display.BlendMode.ADD);

			bases.Add("container", container);
			bases.Add("guide", guide);
			bases.Add("skillIcon", icon);
			bases.Add("number", chargedValue);
			bases.Add("whiteEffect", whiteEffect);
			return bases;
		}
	}
}
