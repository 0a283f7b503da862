/*
 * Keeps the SWF file paths used by the UI in one place, registers most of them with MainSWFBundle
 * so they can be loaded as bundles, and hands out MovieClip instances built from a file path plus
 * a linkage name. Registration runs in the static constructor, so it happens once, the first time
 * a method of this class is called. Reading a const here does not trigger it, because C# inlines
 * constant values at the call site. The Dispose family releases the same files again, skipping any
 * that the asset version table marks as essential, and DisposeMain tears down the main-screen set
 * in one pass.
 */
using pumpkin.display;
using pumpkin.swf;
using System;
using System.Linq;
using UniLinq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD
{
	/// <summary>
	/// SWF LinkageName及びSWFファイルを一箇所に定義しておく。
	/// </summary>
	public static class LinkageSWF
	{
		public const string COMMON_SKILL_ICON = "swf/common/skillIcon.swf";
		public const string COMMON_SKILL = "swf/common/skill.swf";
		public const string COMMON_ICON = "swf/common/icon.swf";
		public const string EMBED_ASSETS = "swf/embed/assets.swf";
		public const string EMBED_LOGIN = "swf/embed/login.swf";
		public const string EMBED_LOGIN_UI = "swf/embed/login_ui.swf";
		public const string EMBED_TRIBE_TEST = "swf/embed/main/tribe_test.swf";
		public const string EMBED_INTRO = "swf/embed/main/intro.swf";
		public const string EMBED_INTRO_TEXT = "swf/embed/main/intro_txt.swf";
		public const string EMBED_ALERT = "swf/embed/alert.swf";
		public const string EMBED_DOWNLOAD_HINT = "swf/embed/downloadAndHint.swf";
		public const string MAIN_NUMBERS = "swf/main/main_numbers.swf";
		public const string MAIN_PIECE = "swf/main/main_piece.swf";
		public const string FIRST_PLAY = "swf/main/firstplay.swf";
		public const string TUTORIAL = "swf/main/tutorial.swf";
		public const string CHARACTER = "swf/main/character_display.swf";
		public const string LOGIN_BONUS = "swf/main/login_bonus.swf";
		public const string CARD_BOX_TOP = "swf/main/card_box_top.swf";
		public const string PANEL_SORT_FILTER = "swf/main/panel_sort_filter.swf";
		public const string GACHA = "swf/main/gacha_b.swf";
		public const string PURCHASE = "swf/main/purchase.swf";
		public const string QUEST_AREAS = "swf/main/quest_areas.swf";
		public const string DECK = "swf/main/deck.swf";
		public const string BATTLE_TOP = "swf/main/battle_top.swf";
		public const string PVP_READY = "swf/main/pvpready.swf";
		public const string CARD_POWERUP = "swf/main/card_powerup.swf";
		public const string CARD_EVOLVE = "swf/main/card_evolve.swf";
		public const string EVO_ITEM_BOX = "swf/main/evo_item_box.swf";
		public const string CARD_BOX = "swf/main/card_box.swf";
		public const string CARD_DETAIL = "swf/main/card_detail.swf";
		public const string CARD_DETAIL_BG = "swf/main/card_detail_bg.swf";
		public const string FRIEND = "swf/main/friend.swf";
		/// <summary>
		/// These constants are already in the '@' key form with no "swf/" prefix. They are
		/// registered with MainSWFBundle as they stand, and no factory method or Dispose call in
		/// this class uses them.
		/// </summary>
		public const string NUMBER = "common@numbers.swf";
		public const string PIECE = "common@piece.swf";
		public const string SKILL_ICON = "common@skillIcon.swf";
		public const string DOWNLOAD_HINT = "embed@downloadAndHint.swf";
		public const string INTRO = "embed@main@intro.swf";
		public const string INTRO_TEXT = "embed@main@intro_txt.swf";
		public const string TRIBE_TEST = "embed@main@tribe_test.swf";
		/// <summary>
		/// AREAMAP has no factory method and is not registered with MainSWFBundle. DisposeMain is
		/// the only place in this class that refers to it.
		/// </summary>
		public const string AREAMAP = "swf/areamap/lightening.swf";
		public const string BATTLE_COMMON = "swf/main/battle_common.swf";
		public const string MISSION = "swf/main/mission.swf";
		public const string MAIN_ASSETS = "swf/main/main_assets_b.swf";
		public const string PVP_BATTLE = "swf/main/pvpbattle_b.swf";
		public const string QUEST = "swf/main/quest_b.swf";
		public const string TAB_BAR = "swf/main/tab_navigation_bar_b.swf";
		public const string MENU = "swf/main/menu_b.swf";

		/// <summary>
		/// MainSWFBundle.Register throws on a name it already holds, so the names must not repeat
		/// across both Register calls. A repeated name would make this constructor throw, and every
		/// later use of the type would then fail with TypeInitializationException.
		/// </summary>
		static LinkageSWF()
		{
			// Sixteen files are flagged primary. MainSWFBundle.LoadPrimary loads only these, while
			// LoadAll loads these and the non-primary group below.
			MainSWFBundle.Register (true, 
				COMMON_SKILL,
				MAIN_NUMBERS,
				MAIN_PIECE,
				MAIN_ASSETS,
				DECK,
				PVP_READY,
				CHARACTER,
				FRIEND,
				CARD_DETAIL,
				CARD_DETAIL_BG,
				TAB_BAR,
				NUMBER,
				PIECE,
				SKILL_ICON,
				DOWNLOAD_HINT,
				COMMON_ICON
			);
			// Intro files go to a separate registry that LoadAll and LoadPrimary never read; only
			// LoadIntro loads them.
			MainSWFBundle.RegisterIntroAssets (
				INTRO,
				INTRO_TEXT,
				TRIBE_TEST
			);
			// Eighteen non-primary files, loaded by LoadAll or by name through MainSWFBundle.Load,
			// but not by LoadPrimary.
			MainSWFBundle.Register (false, 
				FIRST_PLAY,
				TUTORIAL,
				LOGIN_BONUS,
				QUEST,
				QUEST_AREAS,
				CARD_BOX_TOP,
				CARD_BOX,
				CARD_POWERUP,
				CARD_EVOLVE,
				EVO_ITEM_BOX,
				PANEL_SORT_FILTER,
				PVP_BATTLE,
				BATTLE_TOP,
				GACHA,
				MENU,
				PURCHASE,
				BATTLE_COMMON,
				MISSION
			);
		}

		/// <summary>
		/// Builds one card-detail background clip per tribe, using the tribe enum name as the
		/// linkage name. The clips are not kept, so only their construction matters. Calling this
		/// also runs the static constructor if it has not run yet.
		/// </summary>
		public static void Preload()
		{
			CardDetailBg (Tribe.DEMON.ToString());
			CardDetailBg (Tribe.DRAGON.ToString());
			CardDetailBg (Tribe.GOD.ToString());
		}

		/// <summary>
		/// Creates a clip from a linkage name alone, without naming a SWF file, unlike the
		/// file-specific factories below.
		/// </summary>
		public static MovieClip Create(string linkageName)
		{
			return new MovieClip(linkageName);
		}

		/// <summary>
		/// Each factory from here on pairs one fixed SWF path constant with the caller's linkage
		/// name and returns a new MovieClip on every call.
		/// </summary>
		public static MovieClip Alert(string linkageName)
		{
			return new MovieClip(EMBED_ALERT, linkageName);
		}
		public static MovieClip DownloadAndHintAssets(string linkageName)
		{
			return new MovieClip(EMBED_DOWNLOAD_HINT, linkageName);
		}

		public static MovieClip EmbedAssets(string linkageName)
		{
			return new MovieClip(EMBED_ASSETS, linkageName);
		}

		public static MovieClip Intro(string linkageName)
		{
			return new MovieClip(EMBED_INTRO, linkageName);
		}
		
		public static MovieClip IntroText(string linkageName)
		{
			return new MovieClip(EMBED_INTRO_TEXT, linkageName);
		}		

		public static MovieClip TribeTest(string linkageName)
		{
			return new MovieClip(EMBED_TRIBE_TEST, linkageName);
		}		

		public static MovieClip Login(string linkageName)
		{
			return new MovieClip(EMBED_LOGIN, linkageName);
		}

		public static MovieClip LoginUI(string linkageName)
		{
			return new MovieClip(EMBED_LOGIN_UI, linkageName);
		}

		public static MovieClip PvPBattle(string linkageName)
		{
			return new MovieClip(PVP_BATTLE, linkageName);
		}

		public static MovieClip BattleTop(string linkageName)
		{
			return new MovieClip(BATTLE_TOP, linkageName);
		}

		public static MovieClip PvPReady(string linkageName)
		{
			return new MovieClip(PVP_READY, linkageName);
		}

		public static MovieClip MainAssets(string linkageName)
		{
			return new MovieClip(MAIN_ASSETS, linkageName);
		}

		public static MovieClip LoginBonus(string linkageName)
		{
			return new MovieClip(LOGIN_BONUS, linkageName);
		}

		public static MovieClip Character(string linkageName)
		{
			return new MovieClip(CHARACTER, linkageName);
		}

		public static MovieClip CardPowerUp(string linkageName)
		{
			return new MovieClip(CARD_POWERUP, linkageName);
		}

		public static MovieClip CardEvolve(string linkageName)
		{
			return new MovieClip(CARD_EVOLVE, linkageName);
		}

		public static MovieClip EvoItemBox(string linkageName)
		{
			return new MovieClip(EVO_ITEM_BOX, linkageName);
		}

		public static MovieClip CardBox(string linkageName)
		{
			return new MovieClip(CARD_BOX, linkageName);
		}

		public static MovieClip MainCardBoxTop(string linkageName)
		{
			return new MovieClip(CARD_BOX_TOP, linkageName);
		}

		public static MovieClip CardDetail(string linkageName)
		{
			return new MovieClip(CARD_DETAIL, linkageName);
		}
	
		public static MovieClip CardDetailBg(string linkageName)
		{
			return new MovieClip(CARD_DETAIL_BG, linkageName);
		}

		public static MovieClip PanelSortFilter(string linkageName)
		{
			return new MovieClip(PANEL_SORT_FILTER, linkageName);
		}
		
		/// <summary>
		/// Like Numbers below, this uses the path-form constant (MAIN_PIECE), not its '@'-form
		/// counterpart (PIECE).
		/// </summary>
		public static MovieClip Piece(string linkageName)
		{
			return new MovieClip(MAIN_PIECE, linkageName);
		}

		public static MovieClip Friend(string linkageName)
		{
			return new MovieClip(FRIEND, linkageName);
		}

		public static MovieClip Gacha(string linkageName)
		{
			return new MovieClip(GACHA, linkageName);
		}

		public static MovieClip Menu(string linkageName)
		{
			return new MovieClip(MENU, linkageName);
		}

		public static MovieClip Numbers(string linkageName)
		{
			return new MovieClip(MAIN_NUMBERS, linkageName);
		}

		public static MovieClip Purchase(string linkageName)
		{
			return new MovieClip(PURCHASE, linkageName);
		}

		public static MovieClip Quest(string linkageName)
		{
			return new MovieClip(QUEST, linkageName);
		}

		public static MovieClip QuestAreas(string linkageName)
		{
			return new MovieClip(QUEST_AREAS, linkageName);
		}

		public static MovieClip TabBar(string linkageName)
		{
			return new MovieClip(TAB_BAR, linkageName);
		}

		public static MovieClip Tutorial(string linkageName)
		{
			return new MovieClip(TUTORIAL, linkageName);
		}

		public static MovieClip FirstPlay(string linkageName)
		{
			return new MovieClip(FIRST_PLAY, linkageName);
		}

		public static MovieClip Deck(string linkageName)
		{
			return new MovieClip(DECK, linkageName);
		}

		public static MovieClip BattleCommon(string linkageName)
		{
			return new MovieClip(BATTLE_COMMON, linkageName);
		}

		public static MovieClip Mission(string linkageName)
		{
			return new MovieClip(MISSION, linkageName);
		}

		public static MovieClip Icon(string linkageName)
		{
			return new MovieClip(COMMON_ICON, linkageName);
		}

		/// <summary>
		/// Builds a clip with neither a file nor a linkage name.
		/// </summary>
		public static MovieClip Empty()
		{
			return new MovieClip();
		}

		/// <summary>
		/// Releases one SWF given in path form. With force true it unloads through MovieClipPlayer
		/// by path; with force false it disposes through UniSWFUtils using the asset version entry
		/// instead. Every call in this class passes true.
		/// </summary>
		public static void Dispose(string swf, bool force = true)
		{
			var av = AssetsVersions.Instance.GetAssetVersion (AssetType.SWF, swf.Replace ("swf/", string.Empty).Replace ('/', '@'));
			// Files that the version table lists as essential are never unloaded here, whichever
			// force value is passed.
			if (AssetsVersions.Instance.PRESET_SWF_ESSENTIAL.Contains (av)) 
			{
				return;
			}
			if (force) 
			{
				MovieClipPlayer.unloadSwf (swf);
			} 
			else 
			{
				UniSWFUtils.DisposeSWF (av);
			}
		}

		/// <summary>
		/// Releases the alert file, the piece file and the skill icon file. DisposeMain calls this
		/// before working through its own list.
		/// </summary>
		public static void DisposeCommons()
		{
			Dispose (EMBED_ALERT, true);
			Dispose (MAIN_PIECE, true);
			DisposeSkills ();
		}

		/// <summary>
		/// Releases COMMON_SKILL_ICON, a path not registered with MainSWFBundle. COMMON_SKILL is a
		/// different file and is not released here.
		/// </summary>
		public static void DisposeSkills()
		{
			Dispose(COMMON_SKILL_ICON, true);
		}

		/// <summary>
		/// Outside first-play mode, this first clears materials, refreshes the built-in loader and
		/// disposes all SWF asset bundles, timing each step. In both modes it then unloads the
		/// listed files one by one, each still subject to the essential check in Dispose.
		/// </summary>
		public static void DisposeMain()
		{
			Debug.LogWarning("LinkageSWF#DisposeMain\n");
			if(!ApplicationSettings.IsGameModeFirstPlay)
			{
				UniSWFUtils.RemoveAllMaterials();
				TimeStamp.Dump("obvato: LinkgageSWF::UniSWFUtils.RemoveAllMaterials");
				UniSWFUtils.RefreshBuiltinResourceLoader();
				TimeStamp.Dump("obvato: LinkgageSWF::UniSWFUtils.RefreshBuiltinResourceLoader");
				AssetBundles.AssetBundleUtils.DisposeSwfBundleAll();
				TimeStamp.Dump("obvato: LinkgageSWF::AssetBundleUtils.DisposeSwfBundleAll");
			}

			// FRIEND, COMMON_SKILL and EMBED_ASSETS are not passed to Dispose anywhere in this
			// list.
			DisposeCommons ();
			Dispose (EMBED_LOGIN, true);
			Dispose (EMBED_LOGIN_UI, true);
			Dispose (EMBED_INTRO, true);
			Dispose (EMBED_INTRO_TEXT, true);
			Dispose (EMBED_TRIBE_TEST, true);			
			Dispose (EMBED_DOWNLOAD_HINT, true);			
			Dispose (TUTORIAL, true);
			Dispose (FIRST_PLAY, true);
			Dispose (MAIN_NUMBERS, true);
			Dispose (PANEL_SORT_FILTER, true);
			Dispose (PVP_BATTLE, true);
			Dispose (BATTLE_TOP, true);
			Dispose (GACHA, true);
			Dispose (MENU, true);
			Dispose (PURCHASE, true);
			Dispose (QUEST, true);
			Dispose (QUEST_AREAS, true);
			Dispose (LOGIN_BONUS, true);
			Dispose (CARD_BOX_TOP, true);
			Dispose (CARD_BOX, true);
			Dispose (CARD_EVOLVE, true);
			Dispose (CARD_POWERUP, true);
			Dispose (CARD_DETAIL, true);
			Dispose (CARD_DETAIL_BG, true);
			Dispose (EVO_ITEM_BOX, true);
			Dispose (MAIN_ASSETS, true);
			Dispose (DECK, true);
			Dispose (PVP_READY, true);
			Dispose (TAB_BAR, true);
			Dispose (CHARACTER, true);
			Dispose (AREAMAP, true);
			Dispose (BATTLE_COMMON, true);
			Dispose (MISSION, true);
			Dispose (COMMON_ICON, true);
		}
	}
}
