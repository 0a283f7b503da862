/*
 * Keeps one shared registry of asset bundle versions, filled by Initialize in a fixed order.
 * First, card data from the battle static data call fills the piece, chara, chara1024 and boss
 * groups and supplies the URL of a version file. Next, that file is downloaded and each of its
 * categories fills the matching group. Last, All and Opening are assembled and IsReady is set.
 * Lookup methods build a key from platform strings and an ID, search one or two groups, and return
 * an empty AssetVersion when nothing matches.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD;
using SimpleJSON;

public class AssetsVersions
{
	/// <summary>
	/// Set by the first step of Initialize and read by LoadOtherAssetsDef, so the download must not
	/// start before that step finishes.
	/// </summary>
	private static string assetsVersionURL;

	public static AssetsVersions Instance { get; private set; }

	public List<AssetsVersionInfo> All { get; private set; }

	public List<AssetsVersionInfo> Opening { get; private set; }

	public AssetsVersionInfo PRESET_SWF_PRIMARY { get; private set; }

	public AssetsVersionInfo PRESET_SWF { get; private set; }

	public AssetsVersionInfo PRESET_PIECE { get; private set; }

	public AssetsVersionInfo PRESET_PIECE_PRIMARY { get; private set; }

	public AssetsVersionInfo PRESET_CHARA { get; private set; }

	public AssetsVersionInfo PRESET_CHARA_PRIMARY { get; private set; }

	public AssetsVersionInfo PRESET_CHARA1024 { get; private set; }

	public AssetsVersionInfo PRESET_BOSS { get; private set; }

	public AssetsVersionInfo PRESET_BOSS_PRIMARY { get; private set; }

	public AssetsVersionInfo PRESET_AREAMAP { get; private set; }

	public AssetsVersionInfo PRESET_BATTLE_PARTICLES { get; private set; }

	public AssetsVersionInfo PRESET_BATTLE_PARTICLES_PRIMARY { get; private set; }

	public AssetsVersionInfo PRESET_EVITEM { get; private set; }

	public AssetsVersionInfo PRESET_EVITEM_NAME { get; private set; }

	public AssetsVersionInfo PRESET_STAGE { get; private set; }

	public AssetsVersionInfo PRESET_BOARD { get; private set; }

	public AssetsVersionInfo PRESET_TIPS { get; private set; }

	public AssetsVersionInfo PRESET_TITAN_AREA { get; private set; }

	public AssetsVersionInfo PRESET_TITAN_CHARA { get; private set; }

	public AssetsVersionInfo PRESET_EVENT_BANNER { get; private set; }

	public AssetsVersionInfo PRESET_GACHA { get; private set; }

	public AssetVersion BundleInfo_GameBoard { get; private set; }

	public AssetVersion BundleInfo_Tips { get; private set; }

	public AssetVersion BundleInfo_AreaMap_Misc { get; private set; }

	public AssetVersion BundleInfo_Gacha { get; private set; }

	/// <summary>
	/// Becomes true only after all three Initialize steps have run.
	/// </summary>
	public bool IsReady { get; private set; }

	static AssetsVersions()
	{
		// Creating the instance here also runs the PRESET_SWF_ESSENTIAL initializer, so those SWF
		// entries can be looked up before Initialize.
		AssetsVersions.Instance = new AssetsVersions();
	}

	public IEnumerator Initialize()
	{
		// Routine2.Serial runs the steps one after another; the download step depends on the URL
		// that the first step's callback stores.
		return Routine2.Serial(new IEnumerator[]
		{
			MainBattleBridge.GetBattleStaticData(delegate(string versionURL, IEnumerable<JSONNode> allCards)
			{
				assetsVersionURL = versionURL;
				ResisterCardAssetInfo(allCards);
			}),
			LoadOtherAssetsDef(),
			Routine.Func(delegate
			{
				// A category missing from the version file leaves its preset null, and that null
				// goes into these lists unchanged.
				All = new List<AssetsVersionInfo>
				{
					PRESET_BOARD,
					PRESET_SWF_PRIMARY,
					PRESET_CHARA_PRIMARY,
					PRESET_PIECE_PRIMARY,
					PRESET_BOSS_PRIMARY,
					PRESET_BATTLE_PARTICLES_PRIMARY,
					PRESET_PIECE,
					PRESET_EVITEM,
					PRESET_EVITEM_NAME,
					PRESET_SWF,
					PRESET_AREAMAP,
					PRESET_BATTLE_PARTICLES,
					PRESET_CHARA,
					PRESET_GACHA
				};
				// Opening holds only groups that All also holds: the board and the PRIMARY
				// subsets.
				Opening = new List<AssetsVersionInfo>
				{
					PRESET_BOARD,
					PRESET_SWF_PRIMARY,
					PRESET_CHARA_PRIMARY,
					PRESET_PIECE_PRIMARY,
					PRESET_BOSS_PRIMARY,
					PRESET_BATTLE_PARTICLES_PRIMARY
				};
				IsReady = true;
			})
		});
	}

	private IEnumerator LoadOtherAssetsDef()
	{
		Debug.Log(string.Format("[Bundle] {0}からバージョンファイルを読み込み", assetsVersionURL));
		WWW www;
		// Waits for the download to finish before reading the text; the file must be a JSON array
		// whose items each carry Category and Assets.
		yield return www = new WWW(assetsVersionURL);
		string versionText = www.text;
		// Items are registered in file order; a later item with the same Category replaces the
		// group an earlier one built.
		JSON.Parse(versionText).Childs.ToList<JSONNode>().ForEach(new Action<JSONNode>(this.ResisterOtherAssetInfo));
		yield break;
	}

	public AssetVersion GetAssetVersion(AssetType type, string name)
	{
		// Only SWF is resolved; any other type returns an empty AssetVersion whose HasValue is
		// false.
		if (type == AssetType.SWF)
		{
			return this.GetAssetVersion_Swf(name);
		}
		return new AssetVersion(string.Empty, string.Empty, 0, false);
	}

	/// <summary>
	/// Throws when the group or its index is missing, meaning the group was never registered. An
	/// unknown key yields an empty AssetVersion instead and logs an error only when showWarning is
	/// true, so the fallback chains pass false on their earlier attempts.
	/// </summary>
	private AssetVersion GetBundleVersion(AssetsVersionInfo versionInfo, string bundleName, bool showWarning = true)
	{
		if (versionInfo == null)
		{
			throw new Exception("versionInfo is null.");
		}
		if (versionInfo.BidToVersion == null)
		{
			throw new Exception("versionInfo.BidToVersion is null.");
		}
		if (!versionInfo.BidToVersion.ContainsKey(bundleName))
		{
			if (showWarning)
			{
				Debug.LogError(bundleName + "はassets.jsonに登録されていないアセット名です。バージョン管理が機能していない可能性があります。");
			}
		}
		return (!versionInfo.BidToVersion.ContainsKey(bundleName)) ? new AssetVersion(string.Empty, string.Empty, 0, false) : versionInfo.BidToVersion[bundleName];
	}

	private AssetVersion GetAssetVersion_Swf(string swfName)
	{
		// Matches how RegisterSwfAssets and PRESET_SWF_ESSENTIAL build paths: "swf/" plus the OS
		// string and GPU suffix, then "/" and the file name.
		string bundleName = string.Format("swf/{0}{1}/{2}", UnityUtils.OSTypeString, UnityUtils.TextureTypeSuffixByGPU, swfName);
		// Searches ESSENTIAL, then the full SWF group, then PRIMARY, without logging. Before
		// Initialize, a name absent from ESSENTIAL reaches the null PRESET_SWF and throws.
		AssetVersion assetVersion = this.GetBundleVersion(this.PRESET_SWF_ESSENTIAL, bundleName, false);
		if (!assetVersion.HasValue)
		{
			assetVersion = this.GetBundleVersion(this.PRESET_SWF, bundleName, false);
		}
		if (!assetVersion.HasValue)
		{
			assetVersion = this.GetBundleVersion(this.PRESET_SWF_PRIMARY, bundleName, false);
		}
		return assetVersion;
	}

	public AssetVersion AREAMAP_BUNDLE(string layer, string index)
	{
		// Layer and index are joined with no separator, so layer "a" and index "3" look up the
		// entry named "a3".
		return this.GetBundleVersion(this.PRESET_AREAMAP, string.Format("areaMap/{0}/{1}{2}", UnityUtils.OSTypeString + UnityUtils.TextureTypeSuffixByGPU, layer, index), true);
	}

	public AssetVersion TITAN_AREA_BUNDLE(string areaIndex)
	{
		// These lookups use OSTypeString without the GPU suffix, matching the paths
		// ResisterOtherAssetInfo builds for these categories.
		return this.GetBundleVersion(this.PRESET_TITAN_AREA, string.Format("titan_area/{0}/titan_area_{1}", UnityUtils.OSTypeString, areaIndex), true);
	}

	public AssetVersion TITAN_CHARA_BUNDLE(string charaID)
	{
		return this.GetBundleVersion(this.PRESET_TITAN_CHARA, string.Format("titan_chara/{0}/titan_chara_{1}", UnityUtils.OSTypeString, charaID), true);
	}

	public AssetVersion EVENT_BANNER_BUNDLE(string areaID)
	{
		return this.GetBundleVersion(this.PRESET_EVENT_BANNER, string.Format("event_banner/{0}/event_banner_{1}", UnityUtils.OSTypeString, areaID), true);
	}

	public AssetVersion STAGE_BUNDLE(string stageName)
	{
		return this.GetBundleVersion(this.PRESET_STAGE, string.Format("stage/{0}/{1}", UnityUtils.OSTypeString, stageName), true);
	}

	public AssetVersion PIECE_BUNDLE(string charaID)
	{
		// Tries the full group quietly, then PRIMARY with a warning. Because Remove leaves the
		// full group's index intact, the first lookup also finds the moved entries.
		AssetVersion assetVersion = this.GetBundleVersion(this.PRESET_PIECE, string.Format("piece/{0}/piece_{1}", UnityUtils.OSTypeString, charaID), false);
		if (!assetVersion.HasValue)
		{
			assetVersion = this.GetBundleVersion(this.PRESET_PIECE_PRIMARY, string.Format("piece/{0}/piece_{1}", UnityUtils.OSTypeString, charaID), true);
		}
		return assetVersion;
	}

	public AssetVersion CHARA_BUNDLE(string charaID)
	{
		// Uses OSTypeStringForChara plus the GPU suffix, the same platform part
		// ResisterCardAssetInfo uses for this group; changing only one side makes every lookup
		// miss.
		AssetVersion assetVersion = this.GetBundleVersion(this.PRESET_CHARA, string.Format("chara/{0}/chara_{1}", UnityUtils.OSTypeStringForChara + UnityUtils.TextureTypeSuffixByGPU, charaID), false);
		if (!assetVersion.HasValue)
		{
			assetVersion = this.GetBundleVersion(this.PRESET_CHARA_PRIMARY, string.Format("chara/{0}/chara_{1}", UnityUtils.OSTypeStringForChara + UnityUtils.TextureTypeSuffixByGPU, charaID), true);
		}
		return assetVersion;
	}

	public AssetVersion CHARA1024_BUNDLE(string charaID)
	{
		// Unlike CHARA_BUNDLE, this group keys on OSTypeString plus the GPU suffix.
		return this.GetBundleVersion(this.PRESET_CHARA1024, string.Format("chara1024/{0}/chara1024_{1}", UnityUtils.OSTypeString + UnityUtils.TextureTypeSuffixByGPU, charaID), true);
	}

	public AssetVersion BOSS_BUNDLE(string charaID)
	{
		AssetVersion assetVersion = this.GetBundleVersion(this.PRESET_BOSS, string.Format("boss/{0}/boss_{1}", UnityUtils.OSTypeString, charaID), false);
		if (!assetVersion.HasValue)
		{
			assetVersion = this.GetBundleVersion(this.PRESET_BOSS_PRIMARY, string.Format("boss/{0}/boss_{1}", UnityUtils.OSTypeString, charaID), true);
		}
		return assetVersion;
	}

	public AssetVersion EV_ITEMS_BUNDLE(string itemID)
	{
		return this.GetBundleVersion(this.PRESET_EVITEM, string.Format("ev_item/{0}/ev_item_{1}", UnityUtils.OSTypeString, itemID), true);
	}

	public AssetVersion EV_ITEM_NAME_BUNDLE(string itemID)
	{
		return this.GetBundleVersion(this.PRESET_EVITEM_NAME, string.Format("ev_item_name/{0}/ev_item_name_{1}", UnityUtils.OSTypeString, itemID), true);
	}

	public AssetVersion BATTLE_ICON_BUNDLE(string skillID)
	{
		// Battle icons are looked up in the ev_item group under a battleicon_ prefix, not in a
		// group of their own.
		return this.GetBundleVersion(this.PRESET_EVITEM, string.Format("ev_item/{0}/battleicon_{1}", UnityUtils.OSTypeString, skillID), true);
	}

	public AssetVersion PRESET_BATTLE_PARTICLES_BUNDLE(string particleName)
	{
		// Checks PRIMARY first, the reverse of the piece, chara and boss lookups, and warns only
		// if the full group also misses.
		AssetVersion assetVersion = this.GetBundleVersion(this.PRESET_BATTLE_PARTICLES_PRIMARY, string.Format("battle_particle/{0}/{1}", UnityUtils.OSTypeString, particleName), false);
		if (!assetVersion.HasValue)
		{
			assetVersion = this.GetBundleVersion(this.PRESET_BATTLE_PARTICLES, string.Format("battle_particle/{0}/{1}", UnityUtils.OSTypeString, particleName), true);
		}
		return assetVersion;
	}

	public AssetVersion PRESET_BATTLE_PARTICLES_PRIMARY_BUNDLE(string particleName)
	{
		// Searches PRIMARY alone and logs an error when the name is absent.
		return this.GetBundleVersion(this.PRESET_BATTLE_PARTICLES_PRIMARY, string.Format("battle_particle/{0}/{1}", UnityUtils.OSTypeString, particleName), true);
	}

	private void ResisterCardAssetInfo(IEnumerable<JSONNode> preset)
	{
		// Every group gets the same card list; each type reads its own version key, so one card
		// entry yields one record in each group.
		this.RegisterPieceAssets(preset, string.Format("{0}/{1}", "piece", UnityUtils.OSTypeString));
		this.RegisterCharAssets(preset, string.Format("{0}/{1}", "chara", UnityUtils.OSTypeStringForChara + UnityUtils.TextureTypeSuffixByGPU));
		this.RegisterChar1024Assets(preset, string.Format("{0}/{1}", "chara1024", UnityUtils.OSTypeString + UnityUtils.TextureTypeSuffixByGPU));
		this.RegisterBossAssets(preset, string.Format("{0}/{1}", "boss", UnityUtils.OSTypeString));
	}

	private void ResisterOtherAssetInfo(JSONNode preset)
	{
		// Only the swf and areaMap paths get the GPU suffix; a Category not listed below is
		// skipped without a message.
		string category = preset["Category"].Value;
		string path = string.Format("{0}/{1}", category, UnityUtils.OSTypeString);
		IEnumerable<JSONNode> childs = preset["Assets"].AsArray.Childs;
		switch (category)
		{
		case "swf":
			this.RegisterSwfAssets(childs, path + UnityUtils.TextureTypeSuffixByGPU);
			break;
		case "areaMap":
			this.RegisterAreaMapAssets(childs, path + UnityUtils.TextureTypeSuffixByGPU);
			break;
		case "battle_particle":
			this.RegisterBTLParticlesAssets(childs, path);
			break;
		case "ev_item":
			this.RegisterEVItemAssets(childs, path);
			break;
		case "ev_item_name":
			this.RegisterEVItemNameAssets(childs, path);
			break;
		case "stage":
			this.RegisterStageAssets(childs, path);
			break;
		case "board":
			this.RegisterGameBoardAssets(childs, path);
			break;
		case "tips":
			this.RegisterTIPSAssets(childs, path);
			break;
		case "titan_area":
			this.RegisterTitanAreaAssets(childs, path);
			break;
		case "titan_chara":
			this.RegisterTitanCharaAssets(childs, path);
			break;
		case "event_banner":
			this.RegisterEventBannerAssets(childs, path);
			break;
		case "gacha":
			this.RegisterGachaAssets(childs, path);
			break;
		}
	}

	private void RegisterPieceAssets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_PIECE = new AssetsVersionInfo(source, path, AssetType.PIECE);
		// The full group no longer enumerates these four cards, which now form PRIMARY.
		this.PRESET_PIECE_PRIMARY = this.PRESET_PIECE.Remove(new string[]
		{
			"g809b",
			"g815b",
			"d502b",
			"e512b"
		});
	}

	private void RegisterCharAssets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_CHARA = new AssetsVersionInfo(source, path, AssetType.CHARA);
		this.PRESET_CHARA_PRIMARY = this.PRESET_CHARA.Remove(new string[]
		{
			"g809b",
			"g807b",
			"d804b",
			"d805b",
			"e807b",
			"g712",
			"g713",
			"g714",
			"e715",
			"e716",
			"e717",
			"d716",
			"d717",
			"d718"
		});
	}

	private void RegisterChar1024Assets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_CHARA1024 = new AssetsVersionInfo(source, path, AssetType.CHARA_1024);
	}

	private void RegisterBossAssets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_BOSS = new AssetsVersionInfo(source, path, AssetType.BOSS);
		// Only this one boss moves to PRIMARY; the full boss group still resolves it through its
		// unchanged index.
		this.PRESET_BOSS_PRIMARY = this.PRESET_BOSS.Remove(new string[]
		{
			"e807b"
		});
	}

	private void RegisterGameBoardAssets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_BOARD = new AssetsVersionInfo(source, path, AssetType.BOARD);
		// Resolves the board bundle at once: with path "board/X" and no prefix, an entry named
		// "board" gives the key "board/X/board". Without such an entry, an error is logged and
		// BundleInfo_GameBoard stays empty.
		this.BundleInfo_GameBoard = this.GetBundleVersion(this.PRESET_BOARD, string.Format("{0}/board", path), true);
	}

	private void RegisterTIPSAssets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_TIPS = new AssetsVersionInfo(source, path, AssetType.TIPS);
		// Follows the board pattern and needs an entry named tips.
		this.BundleInfo_Tips = this.GetBundleVersion(this.PRESET_TIPS, string.Format("{0}/tips", path), true);
	}

	private void RegisterSwfAssets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_SWF = new AssetsVersionInfo(source, path, AssetType.SWF);
		// The named SWF files form PRIMARY and are no longer enumerated by PRESET_SWF.
		this.PRESET_SWF_PRIMARY = this.PRESET_SWF.Remove(new string[]
		{
			"common@numbers.swf",
			"common@piece.swf",
			"common@skillIcon.swf",
			"embed@main@intro.swf",
			"embed@main@intro_txt.swf",
			"embed@main@tribe_test.swf",
			"battle@battle_effect.swf",
			"battle@battleResult.swf",
			"battle@battleUI_common.swf",
			"battle@battleUI.swf",
			"battle@enemyUI_b.swf",
			"battle@hpBar.swf",
			"battle@playerUI.swf",
			"battle@battleMenu_b.swf",
			"battle@progress.swf",
			"battle@firstPlay.swf",
			"battle@firstPlay_mov.swf",
			"common@skill.swf",
			"battle@PvPStart.swf"
		});
	}

	private void RegisterAreaMapAssets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_AREAMAP = new AssetsVersionInfo(source, path, AssetType.AREAMAP);
		// Needs an entry named misc in the area map group.
		this.BundleInfo_AreaMap_Misc = this.GetBundleVersion(this.PRESET_AREAMAP, string.Format("{0}/misc", path), true);
	}

	private void RegisterBTLParticlesAssets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_BATTLE_PARTICLES = new AssetsVersionInfo(source, path, AssetType.BATTLE_PARTICLE);
		this.PRESET_BATTLE_PARTICLES_PRIMARY = this.PRESET_BATTLE_PARTICLES.Remove(new string[]
		{
			"DMG_SC2",
			"DMG_SC3",
			"DMG_SC4",
			"DMG_SC5",
			"DMG_SC6",
			"BF_SC6",
			"BF_S1",
			"BF_SC4",
			"B_DMG1",
			"misc"
		});
	}

	private void RegisterEVItemAssets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_EVITEM = new AssetsVersionInfo(source, path, AssetType.EV_ITEM);
	}

	private void RegisterStageAssets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_STAGE = new AssetsVersionInfo(source, path, AssetType.STAGE);
	}

	private void RegisterTitanAreaAssets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_TITAN_AREA = new AssetsVersionInfo(source, path, AssetType.TITAN_AREA);
	}

	private void RegisterTitanCharaAssets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_TITAN_CHARA = new AssetsVersionInfo(source, path, AssetType.TITAN_CHARA);
	}

	private void RegisterEventBannerAssets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_EVENT_BANNER = new AssetsVersionInfo(source, path, AssetType.EVENT_BANNER);
	}

	private void RegisterEVItemNameAssets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_EVITEM_NAME = new AssetsVersionInfo(source, path, AssetType.EV_ITEM_NAME);
	}

	private void RegisterGachaAssets(IEnumerable<JSONNode> source, string path)
	{
		this.PRESET_GACHA = new AssetsVersionInfo(source, path, AssetType.GACHA);
		// Needs an entry named gacha_machine in the gacha group.
		this.BundleInfo_Gacha = this.GetBundleVersion(this.PRESET_GACHA, string.Format("{0}/gacha_machine", path), true);
	}

	/// <summary>
	/// Built in a field initializer, so it exists from construction. Its inline entries use the
	/// default Name, Version and Embed keys and the same swf path that RegisterSwfAssets uses.
	/// Their versions are fixed in code instead of coming from the version file.
	/// </summary>
	public readonly AssetsVersionInfo PRESET_SWF_ESSENTIAL = new AssetsVersionInfo(JSON.Parse("[\n\t\t\t\t{\n\t\t\t\t\t\"Name\": \"embed@alert.swf\",\n\t\t\t\t\t\"Version\": \"10\",\n\t\t\t\t\t\"Embed\": true\n\t\t\t\t},\n\t\t\t\t{\n\t\t\t\t\t\"Name\": \"embed@assets.swf\",\n\t\t\t\t\t\"Version\": \"12\",\n\t\t\t\t\t\"Embed\": true\n\t\t\t\t},\n\t\t\t\t{\n\t\t\t\t\t\"Name\": \"embed@login.swf\",\n\t\t\t\t\t\"Version\": \"1\",\n\t\t\t\t\t\"Embed\": true\n\t\t\t\t},\n\t\t\t\t{\n\t\t\t\t\t\"Name\": \"embed@login_ui.swf\",\n\t\t\t\t\t\"Version\": \"3\",\n\t\t\t\t\t\"Embed\": true\n\t\t\t\t},\n\t\t\t\t{\n\t\t\t\t\t\"Name\": \"embed@downloadAndHint.swf\",\n\t\t\t\t\t\"Version\": \"4\",\n\t\t\t\t\t\"Embed\": true\n\t\t\t\t}\n\t\t\t]").Childs, string.Concat(new string[]
	{
		string.Format("{0}/{1}", "swf", UnityUtils.OSTypeString),
		UnityUtils.TextureTypeSuffixByGPU
	}), AssetType.SWF);
}
