/*
 * Enumerations for the audio system: which sound bank to load, channel layout, file format,
 * buffered or streamed loading, the kind of sound, and how assets are loaded. Every value here is
 * implicit, so each enum's first member is zero and is what an unset field holds.
 */
namespace BraleZo.ReversiD.Assets
{
    public enum AudioBankType
    {
        NONE,
        GLOBAL,
        EMBED_GLOBAL,
        BGM,
        EMBED_BGM,
        EMBED_OPENING,
        MAIN_POWERUP,
        MAIN_EVOLUTION,
        MAIN_GACHA,
        BATTLE_BEGIN,
        BATTLE_MAIN,
        BATTLE_END,
        EMBED_DIAGNOSIS,
        EMBED_BATTLE_MAIN,
        EMBED_BATTLE_END,
        MAIN_BATTLE,
        TITLE_CALL,
        EMBED_LOGIN,
        /// <summary>
        /// Implicit values run on from EMBED_LOGIN (17), so TITLE_CALL_1 is 18 and TITLE_CALL_30 is
        /// 47. A member added above shifts every title call number.
        /// </summary>
        TITLE_CALL_1,
        TITLE_CALL_2,
        TITLE_CALL_3,
        TITLE_CALL_4,
        TITLE_CALL_5,
        TITLE_CALL_6,
        TITLE_CALL_7,
        TITLE_CALL_8,
        TITLE_CALL_9,
        TITLE_CALL_10,
        TITLE_CALL_11,
        TITLE_CALL_12,
        TITLE_CALL_13,
        TITLE_CALL_14,
        TITLE_CALL_15,
        TITLE_CALL_16,
        TITLE_CALL_17,
        TITLE_CALL_18,
        TITLE_CALL_19,
        TITLE_CALL_20,
        TITLE_CALL_21,
        TITLE_CALL_22,
        TITLE_CALL_23,
        TITLE_CALL_24,
        TITLE_CALL_25,
        TITLE_CALL_26,
        TITLE_CALL_27,
        TITLE_CALL_28,
        TITLE_CALL_29,
        TITLE_CALL_30,
    }

    public enum AudioChannelType
    {
        MONO,
        STEREO,
    }

    public enum AudioDynamicBankType
    {
        NONE,
        MAIN,
        BATTLE,
        SPECIAL,
    }

    public enum AudioResourceFormat
    {
        WAVE,
        OGG,
    }

    public enum AudioResourceLoadType
    {
        BUFFER,
        STREAM,
    }

    public enum AudioType
    {
        BGM,
        JINGLE,
        SE,
        VOICE,
    }

    public enum LoadAssetType
    {
        Asset,
        AllAssets,
        AssetWithSubAssets,
    }
}
