/*
 * Enumerations of audio cue IDs for background music, main-screen and battle sound effects and
 * jingles, plus the banks, channels and narration cues of the audio config. The cue enums take
 * implicit values counting up from zero in declaration order, so a member's number is its
 * position, and inserting a member anywhere but the end renumbers every member after it.
 */
using UnityEngine;

/// <summary>
/// MENU is zero, so an unset BGM field means MENU rather than UNKNOWN, which sits last and takes
/// the value 17.
/// </summary>
public enum BGM {
    MENU = 0,
    BATTLE_HEAVEN_1,
    BATTLE_HEAVEN_2,
    BATTLE_HEAVEN_BOSS,
    BATTLE_HELL_1,
    BATTLE_HELL_2,
    BATTLE_HELL_BOSS,
    EVENT_BOSS,
    EVENT_BOSS_TITAN,
    EVENT,
    OPENING,
    MAIN_THEME,
    GACHA,
    MAIN,
    STAGE_CLEAR,
    BATTLE_CLASSMATCH,
    BATTLE_HARDPVP,
    UNKNOWN
};

/// <summary>
/// TAP_SUBMIT is zero and the default; NONE is not a zero value but 39, and COLOSSEUM_BORDER, the
/// last member, is 47.
/// </summary>
public enum SE_MAIN {
    TAP_SUBMIT = 0,
    TAP_SELECT,
    TAP_UNSELECTABLE,
    TAP_CANCEL,
    DIALOG,
    PAGING,
    EXP,
    PURCHASE,
    SOLD,
    REQUIRED,
    GACHA_INSERT_5,
    GACHA_ENV_NOISE,
    GACHA_ENV_LEVER,
    GACHA_ENV_PULSE,
    GACHA_ENV_STEAM,
    GACHA_ENV_BELT,
    GACHA_ENV_COUNTER,
    UPGRADE_SUCCESS, 
    UPGRADE_SUCCESS_BETTER, 
    UPGRADE_SUCCESS_GREAT,
    UPGRADE_SUCCESS_EXCELLENT,
    EVO_IN_ITEMS,
    EVO_OUT_ITEMS,
    CHARA_GET,
    POWERUP_BASE_CARD,
    POWERUP_MATERIAL_CARDS,
    POWERUP_LIGHT,
    POWERUP_LEVEL_UP_PROGRESS,
    POWERUP_SKILL_UP_TITLE,
    GACHA_COLOR_TRANS_NONE,
    GACHA_COLOR_COPER_SILVER,
    GACHA_COLOR_SILVER_GOLD,
    GACHA_COLOR_SILVER_GOLD2,
    GACHA_WHITE_OUT,
    GACHA_TURN_ON,
    CHAT,
    PvP,
    DIAGNOSIS,
    COMMON_1,
    /// <summary>
    /// NONE is an ordinary member valued 39, so it is not what an unset SE_MAIN field holds.
    /// </summary>
    NONE,
    TOPBANNER_OPEN,
    TOPBANNER_CLOSE,
    TOPBANNER_EYES,
	COLOSSEUM_WIN,					//コロシアム勝利時の振り下ろし攻撃用
	COLOSSEUM_GOT1,      			//コロシアムga確定時
	COLOSSEUM_GOT2,					//同上、背景文字なし
    COLOSSEUM_ALREADYGOTTEN,		//同じカードを入手した際
	COLOSSEUM_BORDER,				//同ボーダーに上昇した際
};

/// <summary>
/// PIECE_ENTRY is zero; the members run on without gaps to CLASSMATCH_CLASSDOWN at 59.
/// </summary>
public enum SE_BATTLE {
    PIECE_ENTRY = 0,
    PIECE_SELECT,
    PIECE_PLACE,
    PIECE_FLIP,
    CHARA_SUBSTANCE,
    CHARA_SHOOT_L,
    CHARA_SHOOT_M,
    CHARA_SHOOT_S,
    HP_SMALL,
    HP_MIDDLE,
    HP_LARGE,
    SKILL_COMBO_1,
    SKILL_COMBO_2,
    SKILL_COMBO_3,
    SKILL_COMBO_4,
    SKILL,
    HEAL,
    SKILL_PROTECTION,
    INCREASE,
    DIALOG,
    PIECE_ENTRY_STARTUP,
    CHARA_SUBSTANCE2,
    POISON,
    BREAK,
    HP_COUNTER,
    SET_TRAP,
    FIRE_TRAP,
    AURA, 
    AVOID,
    LOCK,
    RESIST_HP1,
    EXPAND_HP,
    DRAIN,
    /// <summary>
    /// COUNT_PIECE_1 through COUNT_PIECE_10 are consecutive, 33 to 42, so COUNT_PIECE_1 plus n
    /// minus one is the nth of them, for example 33 plus 4 gives COUNT_PIECE_5.
    /// </summary>
    COUNT_PIECE_1,
    COUNT_PIECE_2,
    COUNT_PIECE_3,
    COUNT_PIECE_4,
    COUNT_PIECE_5,
    COUNT_PIECE_6,
    COUNT_PIECE_7,
    COUNT_PIECE_8,
    COUNT_PIECE_9,
    COUNT_PIECE_10,
    CELL_POSITIVE,
    CELL_NEGATIVE,
    FIRST_CLEAR_REWARD,
    DISAPPEAR_PIECE,
    DECREASE,
    YOUR_TURN,
    TITLE,
    LOSE,
    BOSS_WARNING,
    FIRST_BATTLE_VOICE1,
    FIRST_BATTLE_VOICE2,
    CLASSMATCH_GOTSTAR,
    CLASSMATCH_COUNTUP,
    CLASSMATCH_CLASSUP,
    CLASSMATCH_GOTPROOF,
    CLASSMATCH_LOSTSTAR,
    CLASSMATCH_CLASSDOWN
};

/// <summary>
/// Six jingles valued 0 to 5, with BATTLE_WIN as the default.
/// </summary>
public enum JINGLE {
    BATTLE_WIN = 0,
    GAMEOVER,
    RANKUP,
    OPENING_END,
    EVO_SUCCESS,
    TITLECALL
}

/// <summary>
/// Audio banks, by the names the audio config gives them (BraleZo.ReversiD.Audio parses them by
/// name). VOICE_BANKS stands for every voice bank; UNKNOWN for none.
/// </summary>
public enum AUDIO_BANK {
    UNKNOWN = 0,
    VOICE_BANKS,
    BGM,
    BGM_EMBED,
    GLOBAL,
    GLOBAL_EMBED,
    OPENING_EMBED
}

/// <summary>
/// Audio channels, by the tags the audio config gives them.
/// </summary>
public enum AUDIO_CHANNEL {
    /// <summary>
    /// The only member, so an unset AUDIO_CHANNEL holds BGM_STEREO.
    /// </summary>
    BGM_STEREO = 0
}

/// <summary>
/// Narration cues ("NA." events of the audio config).
/// </summary>
public enum NA {
}
