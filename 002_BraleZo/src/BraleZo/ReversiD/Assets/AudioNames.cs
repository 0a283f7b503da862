/*
 * String names of audio clips, grouped as background music, jingles, four NA strings and voice
 * lines. Each is a const, so its value is compiled into the code that reads it, and a change needs
 * that code rebuilt.
 */
namespace BraleZo.ReversiD.Assets
{
    public static class BGM
    {
        /// <summary>
        /// Music clips are numbered from mus001 upward; MENU and MAIN name separate clips.
        /// </summary>
        public const string MENU = "mus001";
        public const string BATTLE_HEAVEN_1 = "mus002";
        public const string BATTLE_HEAVEN_2 = "mus003";
        public const string BATTLE_HEAVEN_BOSS = "mus004";
        public const string BATTLE_HELL_1 = "mus005";
        public const string BATTLE_HELL_2 = "mus006";
        public const string BATTLE_HELL_BOSS = "mus007";
        public const string EVENT_BOSS = "mus008";
        public const string EVENT_BOSS_TITAN = "mus009";
        public const string EVENT = "mus010";
        public const string OPENING = "mus011";
        public const string MAIN_THEME = "mus012";
        public const string GACHA = "mus013";
        public const string MAIN = "mus014";
        /// <summary>
        /// This jingle-named clip sits among the music names, and Jingle has no entry for
        /// jingle002, so this is its only name here.
        /// </summary>
        public const string STAGE_CLEAR = "jingle002";
        public const string BATTLE_CLASSMATCH = "mus015";
        public const string BATTLE_HARDPVP = "mus016";
        public const string BATTLE_CUP = "mus017";
        public const string BATTLE_CUP_LAST_DAY = "mus018";
        public const string BATTLE_FRIEND_MATCH = "mus020";
        public const string BATTLE_S_EVENT_LAST_BOSS = "mus021";
    }

    public static class Jingle
    {
        public const string BATTLE_WIN = "jingle001";
        public const string GAMEOVER = "jingle003";
        public const string RANKUP = "jingle004";
        public const string OPENING_END = "jingle005";
        public const string EVO_SUCCESS = "jingle006";
        public const string TITLECALL = "jingle007";
    }

    public static class NA
    {
        public const string NA1 = "na1";
        public const string NA2 = "na2";
        public const string NA3 = "na3";
        public const string NA4 = "na4";
    }

    public static class Voice
    {
        public const string DETAIL = "detail";
        public const string ON_DECK = "onDeck";
        public const string LAST_SHOOT = "lastShoot";
        public const string SKILL = "skill";
        public const string COMBO = "combo";
        /// <summary>
        /// The constant's name and its string differ: FLIPPED looks up the clip named damage.
        /// </summary>
        public const string FLIPPED = "damage";
        public const string UNDER_50_AS_ENEMY = "under50AsEnemy";
        public const string UNDER_25_AS_ENEMY = "under25AsEnemy";
        public const string LOST_AS_ENEMY = "lostAsEnemy";
        public const string WON_AS_ENEMY = "wonAsEnemy";
    }
}
