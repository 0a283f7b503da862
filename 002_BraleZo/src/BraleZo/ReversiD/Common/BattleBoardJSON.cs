/*
 * Keeps the board list fetched from GetBoardAPI in static state, along with the subset marked
 * pvp_enable, and picks PvP board ids by weight. RetrieveJSONIfRequired fetches again only when
 * StaticData reports a newer board revision than the one stored, or no valid data is held.
 * ParseJSON fills the lists and reports through the callback, where null means success. Fail
 * clears JSON and the revision, which forces the next call to fetch again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Common {
    public static class BattleBoardJSON {
        // JSONのクオリティが担保できていない場合、nil
        public static JSONNode JSON { get; private set; }

        // 全ての盤面データのリスト（盤面データなしの場合は、empty）
        public static List<JSONNode> BoardJSONList { get; private set; }

        // PvP用の盤面データだけのリスト（盤面データなしの場合は、empty）
        public static List<JSONNode> PvPBoardJSONList { get; private set; }

        // 全ての盤面データのリビジョン
        static double mLastModified;

        public static string GetRandomPvPBoardId () {
            return GetRandomPvPBoardId (PvPBoardJSONList);
        }

        public static string GetRandomPvPBoardId (BattleAreaModel battleArea) {
            var list = GetPvPBattleBoardIdList(battleArea);
            return GetRandomPvPBoardId (list);
        }

        /// <summary>
        /// With no area, all PvP boards are used. A colosseum uses its whole map list, and a cup
        /// uses the list at the index of days since its first battle term. Any other area type, or
        /// an exception, gives an empty list, which the picker then replaces with all PvP boards.
        /// </summary>
        public static List<JSONNode> GetPvPBattleBoardIdList (BattleAreaModel battleArea) {
            if (battleArea == null) {
                return PvPBoardJSONList ?? new List<JSONNode>();
            }

            List<JSONNode> result = null;
            try {
                if (battleArea.EventAreaType == BattleEventAreaType.COLOSSEUM) {
                    result = battleArea.MapList.Childs
                    .Select (x => x).ToList ();
                } else if (battleArea.EventAreaType == BattleEventAreaType.CUP) {
                    var viaDays = battleArea.ScheduleList.GetViaDaysFromFirstBattleTerm (APIClock.Instance.Now);
                    var map     = battleArea.MapList[viaDays].AsArray;

                    result = map.Childs.Select (x => x).ToList ();
                }
            } catch (Exception e) {
                Debug.LogError (e);
            }

            return result ?? new List<JSONNode>();
        }

        static string GetRandomPvPBoardId (List<JSONNode> data) {
            // An empty area list falls back to the parameterless overload, which uses all PvP
            // boards. If that list is also empty, no board id is available and null is returned.
            if (data == null || data.Count == 0) {
                if (PvPBoardJSONList == null || PvPBoardJSONList.Count == 0) {
                    return null;
                }
                return GetRandomPvPBoardId ();
            }

            var idList = new List<string>();
            var rateList = new List<int>();

            foreach (var json in data) {
                idList.Add (json["id"]);
                rateList.Add (json["weight"].AsInt);
            }

            // Each board's weight is its chance relative to the others, e.g. weights 1 and 3
            // favour the second id. An index of -1 is mapped to the first id.
            int index = MathUtils.GetRandomIndex (rateList.ToArray ());
            if (index == -1) {
                index = 0;
            }
            return idList[index];
        }

        /// <summary>
        /// 盤面データが要求されない場合はnil
        /// </summary>
        public static void RetrieveJSONIfRequired (Action<string> resultCallback) {
            if (!IsRequiredRetrieveJSON) {
                resultCallback (null);
                return;
            }
            RetrieveJSON (resultCallback);
        }

        static bool IsRequiredRetrieveJSON {
            get {
                // A revision newer than the stored one, or no usable JSON, triggers a fetch; after
                // Fail both conditions hold.
                bool newRevision = mLastModified < StaticData.Instance.BoardLastModified;
                return newRevision || (JSON == null);
            }
        }

        static void RetrieveJSON (Action<string> resultCallback) {
            var api = new GetBoardAPI (); // （上書き）
            api.RegisterCallback (
                (sender, json) => {
                    ParseJSON (json, resultCallback);
                },

                (sender, apiError) => {
                    resultCallback ("盤面データを取得できません。" + apiError.Message);
                }
            );
            api.Send ();
        }

        static void ParseJSON (JSONNode json, Action<string> resultCallback) {
            // Both lists are replaced before parsing, so after a failed parse they hold only what
            // was added before the failure.
            BoardJSONList = new  List<JSONNode>();
            PvPBoardJSONList = new List<JSONNode> ();

            // 盤面データのパース
            try {
                JSON = json["board"];

                int count = JSON.AsArray.Count;
                for (int i = 0; i < count; i++) {
                    BoardJSONList.Add (JSON.AsArray[i]);
                    if (JSON.AsArray[i]["pvp_enable"].AsInt == 1) {
                        PvPBoardJSONList.Add (JSON.AsArray[i]);
                    }
                }
                // The revision is stored only after every board has been read, so a parse
                // exception leaves it for Fail to reset.
                mLastModified = json["board_last_modified"].AsDouble;
            } catch (Exception e) {
                Fail (resultCallback, "盤面データのパースに失敗しました。設定が不正です。\n\n" + e.Message);
                return;
            }

            // データに不備がないか検証
            if (PvPBoardJSONList.Count == 0) {
                Fail (resultCallback, "盤面データのパースに失敗しました。PvP用の盤面データが存在しません。");
                return;
            }

            resultCallback (null);
        }

        /// <summary>
        /// Resetting JSON and mLastModified makes IsRequiredRetrieveJSON true again, so the next
        /// call retries the fetch.
        /// </summary>
        static void Fail (Action<string> errorCallback, string message) {
            JSON = null;
            mLastModified = 0;

            if (errorCallback != null) {
                errorCallback (message);
            }
        }

    }
}
