using UnityEngine;

public enum AssetType {
    /// <summary>
    /// UNKNOWN is zero, so a default AssetType names no asset kind.
    /// </summary>
    UNKNOWN = 0,
    PIECE,
    CHARA,
    CHARA_1024,
    BOSS,
    BOARD,
    TIPS,
    SWF,
    AREAMAP,
    BATTLE_PARTICLE,
    EV_ITEM,
    EV_ITEM_NAME,
    STAGE,
    EVENT_BANNER,
    GACHA,
    TITAN_AREA,
    TITAN_CHARA
};

namespace BraleZo.ReversiD.AssetBundles
{
    /// <summary>
    /// The sizes a character's texture comes in, as AssetBundleUtils.LoadChara takes them.
    /// </summary>
    public static class AssetBundleSize
    {
        public const string Size512 = "512";
    }

    public enum AssetBundleOSType
    {
		UNKNOWN = 0,
		EDITOR,
		EDITOR_TABLET,
		IOS,
		ANDROID,
		IPAD,
		ANDROID_TABLET
    }
}
