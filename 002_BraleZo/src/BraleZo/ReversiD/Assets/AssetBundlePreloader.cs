/*
 * Builds the preload lists and runs them as a coroutine around an AssetBundlePreloadOperation.
 * Preload chooses the game-start set or the full set, or returns null while a preload is running.
 * Each path maps audio bank names to true (unload after preload) or false (keep loaded) and maps
 * bundle names to true for autoUnload. It then polls the operation every frame to report progress
 * and calls Resources.UnloadUnusedAssets. Finally it clears the running flag and reports a bank
 * failure, a general error or 1f, in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Cache;
using UnityEngine;
using UnityEngine.Events;

namespace BraleZo.ReversiD.Assets
{
    public static partial class AssetBundlePreloader
	{
        #region Variable
        // Preload 対象のAudioBank(グローバル)
        private readonly static AudioBankType[] m_PreloadBanks = new AudioBankType[] {
            AudioBankType.GLOBAL,
            AudioBankType.EMBED_GLOBAL,
            AudioBankType.BGM,
            AudioBankType.EMBED_BGM,
            AudioBankType.EMBED_OPENING,
            AudioBankType.MAIN_POWERUP,
            AudioBankType.MAIN_EVOLUTION,
            AudioBankType.MAIN_GACHA,
            AudioBankType.BATTLE_BEGIN,
            AudioBankType.BATTLE_MAIN,
            AudioBankType.BATTLE_END,
            AudioBankType.EMBED_DIAGNOSIS,
            AudioBankType.EMBED_BATTLE_MAIN,
            AudioBankType.EMBED_BATTLE_END,
            AudioBankType.MAIN_BATTLE,
            AudioBankType.EMBED_LOGIN
        };

        // グローバルバンクのAudioBank
        private readonly static AudioBankType[] m_GlobalBanks = new AudioBankType[] {
            AudioBankType.EMBED_GLOBAL,
            AudioBankType.GLOBAL,
            AudioBankType.EMBED_BGM,
            AudioBankType.BGM,
            AudioBankType.MAIN_BATTLE
        };

        // ゲーム開始時にPreload 対象のAudioBank(グローバル)
        private readonly static AudioBankType[] m_OpeningGlobalBanks = new AudioBankType[] {
            AudioBankType.EMBED_GLOBAL,
            AudioBankType.EMBED_BGM,
            AudioBankType.EMBED_OPENING
        };
        // ゲーム開始時にPreload 対象のAudioBank(グローバル以外)
        private readonly static AudioBankType[] m_OpeningPreloadBanks = new AudioBankType[] {
            AudioBankType.EMBED_BATTLE_MAIN,
            AudioBankType.EMBED_BATTLE_END,
            AudioBankType.EMBED_DIAGNOSIS
        };
        // ゲーム開始時にPreload 対象の戦闘者ボイスのID
        private readonly static string[] m_OpeningPreloadBattleVoiceIds = new string[] {
            "g807b",
            "d804b",
            "d805b"
        };

        // Preload 対象のSwf
        private readonly static string[][] m_OpeningPreloadSwfs = new string[][] {
            LinkageSWF.COMMON_SKILL_ICON,
            LinkageSWF.COMMON_NUMBER,
            LinkageSWF.COMMON_ICON,
            LinkageSWF.COMMON_SKILL,
            LinkageSWF.CARD_DETAIL,
            LinkageSWF.CARD_DETAIL_BG,
            LinkageSWF.BATTLE_EFFECT,
            LinkageSWF.BATTLE_RESULT,
            LinkageSWF.BATTLE_UI_COMMON,
            LinkageSWF.BATTLE_UI,
            LinkageSWF.BATTLE_ENEMY_UI,
            LinkageSWF.BATTLE_HP_BAR,
            LinkageSWF.BATTLE_PLAYER_UI,
            LinkageSWF.BATTLE_PROGRESS,
            LinkageSWF.BATTLE_FIRSTPLAY,
            LinkageSWF.BATTLE_FIRSTPLAY_MOV,
            LinkageSWF.BATTLE_PVP_START,
            LinkageSWF.TRIBE_TEST,
            LinkageSWF.INTRO,
            LinkageSWF.INTRO_TEXT
        };

        // Preload 対象のキャラ
        private readonly static Dictionary<string, string[]> m_OpeningPreloadCharas = new Dictionary<string, string[]>() {
            { "boss", new string[] { "g809b", "e807b" } },
            { "piece", new string[] { "g809b", "e807b", "g815b","d502b","e512b" } },
            { "512", new string[] { "g809b", "e807b", "g807b", "d804b", "d805b" } },
        };

        // Preload 対象のスキルID
        private readonly static List<string> m_OpeningPreloadSkillIds = new List<string> {
            "DMG_SC6_2",
            "DMG_SC6_3",
            "BF_SC5_3",
            "BF_SC6_2",
            "BF_SC4_1",
        };

        // プリロード対象のバンドル名の条件
        private readonly static string[][] m_PreloadBundleRequirements = new string[][] {
            new string[] { "battlegameboard" },
            new string[] { "battletop" },
            new string[] { "ugui" },
            new string[] { "evitem" },
            new string[] { "swf", "battle" },
            new string[] { "swf", "common" },
            new string[] { "swf", "embed" },
            new string[] { "swf", "main" },
            new string[] { "tips" },
            new string[] { "battleparticle" },
            new string[] { "gacha" },
            new string[] { "stage" },
        };
        #endregion Variable

        #region Property

        /// <summary>
        /// The flag is set when a returned enumerator first runs, not when Preload returns, and it
        /// is cleared before the failure or completion callbacks.
        /// </summary>
        public static bool preloading { get; private set; }

        #endregion Property

        #region Method

        /// <summary>
        /// アセットプリロード処理
        /// </summary>
        /// <param name="isOpening">ゲーム開始時のPreloadかのフラグ</param>
        public static IEnumerator Preload
        (
            bool isOpening,
            Action<float> progressCallback = null,
            Action<string, CacheErrorType> failureCallback = null
        )
        {
            if (preloading) {
                Debug.LogWarning("すでにPreloadが実行中です");
                // The caller gets null instead of an enumerator and must check for it before
                // starting a coroutine.
                return null;
            }

            if (isOpening) {
                // ゲーム開始時のPreload処理
                return PreloadOpening(progressCallback, failureCallback);
            }

            // 全アセットのPreload処理
            return PreloadAll(progressCallback, failureCallback);
        }

        /// <summary>
        /// 全アセットのPreload処理: the resident and preload-only global banks, and every bundle
        /// of the active variant that meets one of m_PreloadBundleRequirements.
        /// </summary>
        private static IEnumerator PreloadAll
        (
            Action<float> progressCallback,
            Action<string, CacheErrorType> failureCallback
        )
        {
            preloading = true;

            var audioBankPreloadSettings = new Dictionary<string, bool>();
            foreach( var bankType in m_GlobalBanks ) {
                // A name that appears in both arrays takes its value from the later loop, because
                // assignment overwrites the earlier entry.
                audioBankPreloadSettings[bankType.ToString()] = false;
            }
            foreach( var bankType in m_PreloadBanks ) {
                audioBankPreloadSettings[bankType.ToString()] = true;
            }

            var assetBundlePreloadSettings = new Dictionary<string, bool>();
            // Only the first active variant is used for filtering; an empty list passes null.
            var variant = AssetBundleManager.ActiveVariants.Length > 0 ? AssetBundleManager.ActiveVariants[0] : null;
            // Every matching bundle is flagged autoUnload, so each is released after its preload.
            foreach( var assetBundleName in AssetBundleUtils.GetFilteredAssetBundleNames(false, variant, m_PreloadBundleRequirements) ) {
                assetBundlePreloadSettings[assetBundleName] = true;
            }

            var operation = new AssetBundlePreloadOperation(audioBankPreloadSettings, assetBundlePreloadSettings);
            // Progress is reported after each yielded frame, so a callback is invoked at least
            // once even if the operation finishes immediately.
            while( operation.keepWaiting ) {
                yield return null;
                if( progressCallback != null ) {
                    progressCallback(operation.progress);
                }
            }

            // Assets released by unloading banks and bundles are freed once the preload ends.
            Resources.UnloadUnusedAssets();
            // The flag is cleared before the callbacks run, so a callback may start another
            // preload.
            preloading = false;

            // A bank failure takes precedence over a general error, and completion at 1f is
            // reported only when neither occurred.
            if( operation.errorBankName != null ) {
                if( failureCallback != null ) {
                    failureCallback(operation.errorBankName, CacheErrorType.AUDIOBANK_STATUS);
                }
            }
            else if( operation.error != null ) {
                if( failureCallback != null ) {
                    failureCallback(operation.error, CacheErrorType.NONE);
                }
            }
            else if( progressCallback != null ) {
                progressCallback(1f);
            }
        }

        /// <summary>
        /// ゲーム開始時のPreload処理
        /// </summary>
        /// <param name="progressCallback">ファイルのロード経過の報告イベント</param>
        /// <param name="failureCallback">失敗報告</param>
        private static IEnumerator PreloadOpening
        (
            Action<float> progressCallback,
            Action<string, CacheErrorType> failureCallback
        )
        {
            // ----- バンドル用の設定
            preloading = true;

            // Preload対象のバンドルの情報を設定
            var audioBankPreloadSettings = new Dictionary<string, bool>();
            // 常駐しているSE::グローバルバンクの名称を登録
            foreach( var bankType in m_OpeningGlobalBanks ) {
                // These game-start global banks stay loaded after the preload.
                audioBankPreloadSettings[bankType.ToString()] = false;
            }
            // Preloadのみのグローバルバンクの名称を登録
            foreach( var bankType in m_OpeningPreloadBanks ) {
                // This set has no overlap with the global set, so these banks are unloaded after
                // loading.
                audioBankPreloadSettings[bankType.ToString()] = true;
            }
            // 登録されている戦闘ボイス名を登録
            foreach( var voiceId in m_OpeningPreloadBattleVoiceIds ) {
                // For example, "g807b" becomes "g807b_BATTLE", since an enum's ToString returns
                // its member name.
                var bankName = voiceId + "_" + AudioDynamicBankType.BATTLE.ToString();
                audioBankPreloadSettings[bankName] = true;
            }

            // Preload対象のアセットの情報を設定
            var assetBundlePreloadSettings = new Dictionary<string, bool>();
            // Preload対象のSwf名称を登録
            foreach( var swfName in m_OpeningPreloadSwfs ) {
                // Several SWF entries that map to the same bundle name collapse into one
                // dictionary key.
                var assetBundleName = LinkageSWF.GetSwfBundleName(swfName);
                assetBundlePreloadSettings[assetBundleName] = true;
            }
            // 各キャラを登録
            foreach( var charaType in m_OpeningPreloadCharas.Keys ) {
                var assetBundleIds = m_OpeningPreloadCharas[charaType];
                foreach( var assetBundleId in assetBundleIds ) {
                    // キャラのIDからパスを生成して登録
                    var filePath = "chara/" + charaType + "/" + assetBundleId;
                    assetBundlePreloadSettings[filePath] = true;
                }
            }
            // スキルアイコン参照用Swf名称を登録
            foreach( var skillId in m_OpeningPreloadSkillIds ) {
                var skillParam = LinkageSWF.GetSkillNamePathAndSwfName(skillId);
                // The skill ID is first resolved to an SWF parameter, and that parameter is then
                // turned into a bundle name, as for the SWF list above.
                var assetBundleName = LinkageSWF.GetSwfBundleName(skillParam);
                assetBundlePreloadSettings[assetBundleName] = true;
            }

            // エフェクト用小物の画像セット
            assetBundlePreloadSettings["battleparticle/battleparticle"] = true;
            // ボードのパーツ画像セット
            assetBundlePreloadSettings["battlegameboard/atlases"] = true;

            // Preload処理の生成
            var operation = new AssetBundlePreloadOperation(audioBankPreloadSettings, assetBundlePreloadSettings);

            // ローディング状況の確認
            while( operation.keepWaiting ) {
                yield return null;

                // 0～1 のロード進捗率を報告
                if( progressCallback != null ) {
                    // The reported progress runs from 0 to 1, and the final 1f is sent only after
                    // a clean run.
                    progressCallback(operation.progress);
                }
            }

            Resources.UnloadUnusedAssets();
            preloading = false;

            // AudioBank関連で失敗
            // ロード失敗時のバンドル名を報告
            if( operation.errorBankName != null ) {
                if( failureCallback != null ) {
                    // Bank failures are reported by the failed bank's name, with the
                    // AUDIOBANK_STATUS type.
                    failureCallback(operation.errorBankName, CacheErrorType.AUDIOBANK_STATUS);
                }
            }
            // 通常エラー発生
            else if( operation.error != null ) {
                if( failureCallback != null ) {
                    // Other failures are reported with the operation's error text and the NONE
                    // type.
                    failureCallback(operation.error, CacheErrorType.NONE);
                }
            }
            // ロード進捗率を完了報告
            else {
                if( progressCallback != null ) {
                    // Completion is reported only when neither a bank failure nor a general error
                    // occurred.
                    progressCallback(1f);
                }
            }
        }

        #endregion Method
    }
}
