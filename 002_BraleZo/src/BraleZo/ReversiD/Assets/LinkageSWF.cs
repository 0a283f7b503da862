/*
 * Maps each SWF resource to a two-element array of folder and SWF name, and turns these pairs into
 * asset-bundle names that drive loading, MovieClip creation and unloading. Every bundle name comes
 * from GetSwfBundleName, so loading, lookup and unloading all agree on the same key for a given
 * pair. A pair is loaded first through LoadSwf or LoadSwfs. Only once its bundle is loaded can
 * CreateMovieClip or CreateScale9MovieClip build clips from it. UnloadSwf releases both the
 * MovieClipPlayer copy and the asset bundle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Assets {

    /**
     * ロードSWF定義
     * ロードSWFのパスやリソース名を管理します
     * 格納方法や形式が変更された場合はこのクラスとロード処理の修正のみで対応可能
     */
    public static class LinkageSWF
    {
        /**
         * コモンリソース
         */
        // スキルアイコン
        public static readonly string[] COMMON_SKILL_ICON = { "common", "skillIcon_1_12_0" };     // 数字だけの文字。Linkage名はSkillIconのIDを数値で指定する。
        /// <summary>
        /// Entries in this group resolve to bundle names under swf/common/. For example,
        /// COMMON_SKILL becomes swf/common/skill before variant remapping.
        /// </summary>
        public static readonly string[] COMMON_NUMBER = { "common", "numbers_1_13_0" };           // ダメージ表示等の数字画像
        public static readonly string[] COMMON_SKILL = { "common", "skill" };                     // スキルアニメーションSWF
        public static readonly string[] COMMON_ICON = { "common", "icon" };                       // ショップアイテムなどの共通ICON 特に形式がない
        public static readonly string[] COMMON_PARTICLES = { "common", "particles" };             // パーティクル
        public static readonly string[] COMMON_LILIA_NAV = { "common", "lilia_nav_1_10_0" };      // リリアナビゲーション
        public static readonly string[] COMMON_SELECT_MENU = { "common", "select_menu" };         // セレクト画面のメニュー
        public static readonly string[] COMMON_CLASSMATCH_PLATE = { "common", "classmatch_plate" }; // クラスマッチ名指し用
        public static readonly string[] COMMON_CLASSMATCH_TEXT = { "common", "classmatch_text" }; // クラスマッチ名指し用
        public static readonly string[] COMMON_STAMP_UI = { "common", "stampUI" };                // スタンプの汎用UI

        // Embed用リソース
        public static readonly string[] EMBED_ASSETS = { "embed", "assets" };                     // Loader画像等Embed用アセットを格納したSWF
        /// <summary>
        /// Embed entries resolve under swf/embed/. Their second element still needs to be unique,
        /// because clip creation ignores the folder.
        /// </summary>
        public static readonly string[] EMBED_LOGIN_UI = { "embed", "login_ui" };                 // ログインUI用のリソース
        public static readonly string[] EMBED_ALERT = { "embed", "alert" };                       // アラートUI用のリソース
        public static readonly string[] EMBED_AUDIO_NOTICE = { "embed", "audioNotice" };          // 音声を含んだお知らせUI用のリソース
        public static readonly string[] EMBED_DOWNLOAD_HINT = { "embed", "downloadAndHint" };     // ダウンロードHINT用のリソース

        /**
         * MAIN系SWF
         */
        // メインリソース (TUTORIAL, LOGIN, MAIN, CUTSCENE, BATTLE_COMMON, TB_START/RESULT, CLASSMATCH)
        public static readonly string[] TRIBE_TEST = { "main", "tribe_test" };                    // 【デバッグ用】メインリソース
        /// <summary>
        /// Main entries resolve under swf/main/. For example, DECK becomes swf/main/deck_1_13_0,
        /// which is already lower case, so only the variant remap can change it.
        /// </summary>
        public static readonly string[] INTRO = { "main", "intro" };                              // タイトルリソース
        public static readonly string[] INTRO_BG = { "main", "intro_bg" };                        // ログイン前インゲーム画面背景用のリソース
        public static readonly string[] INTRO_TEXT = { "main", "intro_txt" };                     // ログイン前インゲーム画面背景テキスト用のリソース
        public static readonly string[] MAIN_NUMBERS = { "main", "main_numbers_2_3_0" };          // 数字（TUTORIAL, LOGIN, MAIN, CUTSCENE, BATTLE_COMMON, TB_START/RESULT）
        public static readonly string[] MAIN_PIECE = { "main", "main_piece" };                    // コインやスゴいコイン、BINGOのピース等（TUTORIAL, LOGIN, MAIN, CUTSCENE, BATTLE_COMMON, TB_START/RESULT)
        public static readonly string[] FIRST_PLAY = { "main", "firstplay" };                     // ファーストプレイ
        public static readonly string[] TUTORIAL = { "main", "tutorial" };                        // チュートリアル
        public static readonly string[] CHARACTER = { "main", "character_display" };              // キャラクター立ち絵用のSWF
        public static readonly string[] LOGIN_BONUS = { "main", "login_bonus_b" };                // ログインボーナス背景
        public static readonly string[] CARD_BOX_TOP = { "main", "card_box_top" };                // エリミネーター画面で使用
        /// <summary>
        /// The bundle name used for loading is lower-cased, but the clip path keeps the original
        /// case of the second element.
        /// </summary>
        public static readonly string[] DECK = { "main", "deck_1_13_0" };                         // デッキ編集
        public static readonly string[] PVP_READY = { "main", "pvpready_b" };                     // PvPバトル準備完了画面
        public static readonly string[] CARD_POWERUP = { "main", "card_powerup_1_18_0" };         // カード強化
        public static readonly string[] CARD_EVOLVE = { "main", "card_evolve_1_18_0" };          // カード進化
        public static readonly string[] CARD_TRIBE_CELL = { "main", "card_tribe_cell_1_18_0" };   // カード星族進化
        public static readonly string[] EVO_ITEM_BOX = { "main", "evo_item_box" };                // 進化可能合成用アイテム
        public static readonly string[] CARD_DETAIL = { "main", "card_detail_2_3_0" };            // エリミネーターカード詳細
        public static readonly string[] CARD_DETAIL_BG = { "main", "card_detail_bg_b" };          // エリミネーターカード詳細背景
        public static readonly string[] FRIEND = { "main", "friend_1_17_0" };                     // フレンド管理画面
        public static readonly string[] BATTLE_COMMON = { "main", "battle_common" };              // バトル共通リソース（TUTORIAL, LOGIN, MAIN, CUTSCENE, BATTLE_COMMON, TB_START/RESULT)
        public static readonly string[] COLOSSEUM = { "main", "colosseum" };                      // コロッセオ画面
        public static readonly string[] PVP_BATTLE = { "main", "pvpbattle_1_15_0" };              // PvPバトル用
        public static readonly string[] TAB_BAR = { "main", "tab_navigation_bar_1_16_0" };        // Tabバー
        public static readonly string[] MENU = { "main", "menu" };                                // メニュー画面(MAIN_START時に添付)
        public static readonly string[] MAIN_ASSETS = { "main", "main_assets_b" };                // メインアセット(MAIN_START時に添付)
        public static readonly string[] QUEST = { "main", "quest_b" };                           // クエスト
        public static readonly string[] QUEST_AREAS = { "main", "quest_areas" };                  // クエストエリア
        public static readonly string[] BATTLE_TOP = { "main", "battle_top" };                    // バトルトップ
        public static readonly string[] PANEL_SORT_FILTER = { "main", "panel_sort_filter" };      // 並び替え・絞り込みパネル
        public static readonly string[] CUP = { "main", "cup" };                                  // カップ獲得演出用(MAIN, 獲得演出開始時に添付)
        public static readonly string[] BWMATCH = { "main", "bwmatch" };                          // ブラックホワイトマッチ(MAIN)
        public static readonly string[] PURCHASE = { "main", "purchase_b" };                      // 決済発動後の演出(MAIN, PURCHASE)
        public static readonly string[] BEGINNER_PACK = { "main", "beginner_pack" };              // 初心者応援パック
        public static readonly string[] GACHA = { "main", "gacha_b" };                            // ガチャ画面
        public static readonly string[] GACHA_BINGO = { "main", "gacha_bingo" };                  // ガチャビンゴ演出用
        public static readonly string[] SHOP = { "main", "shop_1_16_0" };                          // ショップ画面
        public static readonly string[] CARD_BOX = { "main", "card_box_1_13_0" };                 // カード・ポーン管理画面
        public static readonly string[] MISSION = { "main", "mission_b" };                        // ミッション画面
        public static readonly string[] GIFTBOX = { "main", "giftbox" };                          // プレゼントボックス画面
        public static readonly string[] STOCKDECK = { "main", "stockdeck" };                      // ストックデッキ画面
        public static readonly string[] CLASSMATCH = { "main", "classmatch_1_18_0" };             // クラスマッチ(メイン)
        public static readonly string[] CLASSMATCH_INFO_PLATE = { "main", "classmatch_info_plate_1_18_0" };  // クラスマッチINFO板
        public static readonly string[] CLASSMATCH_RANKING = { "main", "classmatch_ranking" };    // クラスマッチランキング
        public static readonly string[] HELPER = { "main", "helper" };                            // ヘルパー(リリア)
        public static readonly string[] VS_TOP = { "main", "vs_top" };                            // つよさ画面
        public static readonly string[] STAMP_BOX = { "main", "stamp_box" };                      // スタンプボックス
        public static readonly string[] FAVORITE_SELECTION = { "main", "favorite_selection" };    // お気に入り選択

        // ゲーム用SWF
        public static readonly string[] BATTLE_PLAYER_UI = { "battle", "playerUI" };              // プレイヤーHPUI
        /// <summary>
        /// Battle entries resolve under swf/battle/. Mixed-case names such as enemyUI_b are
        /// lower-cased only in the bundle name.
        /// </summary>
        public static readonly string[] BATTLE_ENEMY_UI = { "battle", "enemyUI_b" };              // 敵HPUI
        public static readonly string[] BATTLE_HP_BAR = { "battle", "hpBar_1_13_0" };             // HPバー部分のみ単独で存在するSWF
        public static readonly string[] BATTLE_PROGRESS = { "battle", "progress" };               // バトル進行マーク
        /// <summary>
        /// For example, the bundle name becomes swf/battle/battleui, while CreateMovieClip still
        /// builds the path Resources/battleUI.swf with the original case.
        /// </summary>
        public static readonly string[] BATTLE_UI = { "battle", "battleUI" };                     // SkillUse.Pswf、starcellUI.swfを格納
        public static readonly string[] BATTLE_UI_COMMON = { "battle", "battleUI_common" };       // 共通バトルUI
        public static readonly string[] BATTLE_EFFECT = { "battle", "battle_effect_1_15_0" };     // バトルエフェクトアニメーション
        public static readonly string[] BATTLE_RESULT = { "battle", "battleResult" };             // バトルリザルト（バトルクリア）
        public static readonly string[] BATTLE_FIRSTPLAY = { "battle", "firstPlay" };             // ファーストプレイ演出格納SWF
        public static readonly string[] BATTLE_FIRSTPLAY_MOV = { "battle", "firstPlay_mov" };     // ファーストプレイのムービー口パク等の演出
        public static readonly string[] BATTLE_PVP = { "battle", "pvp" };                         // PVP演出等
        /// <summary>
        /// The bundle name is swf/battle/pvpstart, but clips are created from
        /// Resources/PvPStart.swf. Both derive from this one entry, so keep its spelling consistent
        /// with the SWF inside the bundle.
        /// </summary>
        public static readonly string[] BATTLE_PVP_START = { "battle", "PvPStart" };              // PVP開始演出
        public static readonly string[] BATTLE_START = { "battle", "battleStart" };               // バトル開始演出等
        public static readonly string[] BATTLE_CLEAR = { "battle", "battleClear" };               // バトルクリア演出
        public static readonly string[] BATTLE_CHAT = { "battle", "chat" };                       // バトルチャットSWF
        public static readonly string[] BATTLE_CHAT_UI = { "battle", "chatUI" };                  // バトルチャットUI
        public static readonly string[] BATTLE_MENU = { "battle", "battleMenu" };                 // バトルメニュー

        // 特定依存SWF
        // スキル名画像SWF格納方法： Resources/skillname/[skillId].swf
        public static string[] GetSkillNamePathAndSwfName( string skillId )
        {
            // Builds a pair on demand, so skill-name SWFs go through the same bundle naming:
            // skillId X becomes swf/skillname/x after lower-casing.
            return new string[] { "skillname", skillId };
        }

        // パック詳細画像SWF格納方法： Resources/main/pack_detail_[倍率].swf
        public static string[] GetPackDetailPathAndSwfName( string packName )
        {
            // The caller passes the complete SWF name, including any pack_detail_ prefix. This
            // method adds only the main folder.
            return new string[] { "main", packName };
        }

        // 内部関数
        // SWFダウンロード用のバンドル名
        internal static string GetSwfBundleName( string[] pathAndSwfName )
        {
            // Joins the two elements as swf/folder/name. Only indexes 0 and 1 are read, so the
            // array must have at least two elements, or an IndexOutOfRangeException is thrown.
            string url = "swf/" + pathAndSwfName[ 0 ] + "/" + pathAndSwfName[ 1 ];
            // Lower-cases the whole path before AssetBundleManager remaps it to its variant. The
            // mixed case in the constants therefore never reaches the bundle lookup.
            string variantedUrl = AssetBundleManager.RemapVariantName( url.ToLower() );
            return variantedUrl;
        }

        // SWFファイル名
        static string GetSwfFileName( string[] pathAndSwfName )
        {
            // The file name is the remapped bundle name with .swf appended. UnloadSwf hands it to
            // MovieClipPlayer, and the load error messages include it.
            return GetSwfBundleName( pathAndSwfName ) + ".swf";
        }

        // SWFの非同期ロード
        public static AssetBundleSearchAssetOperation LoadSwf( string[] pathAndSwfName )
        {
            string swfBundleName = GetSwfBundleName( pathAndSwfName );
            // Starts an asynchronous search for the single bundle. Callers wait on the returned
            // operation before creating clips from it.
            AssetBundleSearchAssetOperation request = AssetBundleManager.SearchAssetAsync( swfBundleName, null );
            return request;
        }

        // 複数SWFの非同期ロード（SWFのサイズが上限容量を切るように諸々調整した結果、JSONデータ容量の都合上、同期ロードされるデータが想定以上に肥大化してしまったため・・・）
        public static AssetBundleSearchAssetsOperation LoadSwfs( params string[][] pathAndSwfNames )
        {
            // Collects the bundle names for all non-null pairs. Null entries let callers pass
            // optional resources without filtering them first.
            List<string> swfNames = new List<string>();
            foreach( string[] pathAndSwfName in pathAndSwfNames )
            {
                if( pathAndSwfName != null )
                {
                    swfNames.Add( GetSwfBundleName( pathAndSwfName ) );
                }
            }
            // The operation is constructed directly from the list of names, so an empty list is
            // passed through unchanged.
            AssetBundleSearchAssetsOperation request = new AssetBundleSearchAssetsOperation( swfNames );
            return request;
        }

        // SWFからMovieClipの作成
        public static pumpkin.display.MovieClip CreateMovieClip( string[] pathAndSwfName, string linkageName )
        {
            pumpkin.display.MovieClip movieClip = null;
            string error = null;
            // Creation needs the bundle to be loaded already. GetLoadedAssetBundle returns null
            // both on a failed load and on a load that is missing or still running, and the error
            // output tells those cases apart.
            if( AssetBundleManager.GetLoadedAssetBundle( GetSwfBundleName( pathAndSwfName ), out error ) == null )
            {
                // The message includes the load error when there is one. Otherwise it reports that
                // loading was not run or has not finished. Either way the method returns null, so
                // callers must handle a null clip.
                Debug.LogError( error != null
                                ? "Swfのロードに失敗しています " + GetSwfFileName( pathAndSwfName ) + "\n" + error
                                : "Swfのロードが実行されていないか、未完了です " + GetSwfFileName( pathAndSwfName ) );
            }
            else
            {
                // The path uses only the second element, so the folder plays no part here. Two
                // entries that share a name in different folders would resolve to the same
                // Resources path.
                movieClip = new pumpkin.display.MovieClip( "Resources/" + pathAndSwfName[ 1 ] + ".swf", linkageName );
            }
            return movieClip;
        }

        // SWFからScale9に対応したMovieClipの作成
        public static pumpkin.display.MovieClip CreateScale9MovieClip( string[] pathAndSwfName, string linkageName )
        {
            Scale9MovieClip movieClip = null;
            string error = null;
            if( AssetBundleManager.GetLoadedAssetBundle( GetSwfBundleName( pathAndSwfName ), out error ) == null )
            {
                Debug.LogError( error != null
                                ? "Swfのロードに失敗しています " + GetSwfFileName( pathAndSwfName ) + "\n" + error
                                : "Swfのロードが実行されていないか、未完了です " + GetSwfFileName( pathAndSwfName ) );
            }
            else
            {
                // Unlike CreateMovieClip, the linkage name is appended after a colon to form a
                // single path string.
                movieClip = new Scale9MovieClip( "Resources/" + pathAndSwfName[ 1 ] + ".swf:" + linkageName );
            }
            return movieClip;
        }

        // アンロード
        public static void UnloadSwf( string[] pathAndSwfName, bool forced = false )
        {
            // MovieClipPlayer is released by file name first, then the asset bundle by bundle
            // name. Both names come from the same pair.
            pumpkin.swf.MovieClipPlayer.unloadSwf( GetSwfFileName( pathAndSwfName ) );    // MovieClipPlayerのアンロード
            // When forced is false, the manager decides whether the bundle is actually released.
            // Forced unloading passes true.
            AssetBundleManager.UnloadAssetBundle( GetSwfBundleName( pathAndSwfName ), forced );        // AssetBundleのアンロード
        }

        public static void UnloadSwfs( params string[][] pathAndNames )
        {
            foreach( string[] pathAndName in pathAndNames )
            {
                // Skips null entries the same way LoadSwfs does, so the same argument list can be
                // passed to both.
                if( pathAndName != null )
                {
                    UnloadSwf( pathAndName );
                }
            }
        }

        public static void ForceUnloadSwfs( params string[][] pathAndNames )
        {
            foreach( string[] pathAndName in pathAndNames )
            {
                if( pathAndName != null )
                {
                    // Same as UnloadSwfs except that it passes forced = true for every non-null
                    // pair.
                    UnloadSwf( pathAndName, true );
                }
            }
        }
    }
}
