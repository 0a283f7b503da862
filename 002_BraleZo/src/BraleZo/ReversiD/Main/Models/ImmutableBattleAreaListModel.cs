/*
 * Parses the list of battle areas from a response node and answers queries over it. The
 * constructor stores the area type, which selects the JSON key to read. It then builds each entry
 * with BattleAreaModel.Create, so the list holds whichever subclass each entry's id keys select,
 * and counts cleared areas as it goes. The lookups walk the list in server order and return the
 * first match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// BattleAreaModelのリスト
    /// </summary>
    public class ImmutableBattleAreaListModel : AppModel, IEnumerable
    {
        protected List<BattleAreaModel> mAreas;

        /// <summary>
        /// Initializes a new instance of <see cref="Models.ImmutableBattleAreaListModel"/> class.
        /// </summary>
        /// <param name="areaType">Area type.</param>
        /// <param name="node">Node.</param>
        public ImmutableBattleAreaListModel(Common.BattleAreaType areaType, JSONNode node)
        {
            // AreaType must be set before Parse, which uses it to choose the event or area key.
            AreaType = areaType;
            Parse(node);
        }

        /// <summary>
        /// エリアの種類
        /// </summary>
        public Common.BattleAreaType AreaType { get; private set;}

        /// <summary>
        /// クリア前のエリア数
        /// </summary>
        public int MaxAreaCount { get; private set; }

        /// <summary>
        /// クリア済みエリア数
        /// </summary>
        public int ClearedAreaCount { get; private set; }

        /// <summary>
        /// 現在プレイ中のエリアの値が格納されます
        /// </summary>
        public BattleAreaModel ProgressArea { 
            // Returns the first area in list order whose flag is not CLEARED. Returns null when
            // every area is cleared or the list is empty.
            get{
                foreach (BattleAreaModel item in this)
                {
                    if (item.Flag != BattleFlag.CLEARED)
                    {
                        return item;
                    }
                }
                return null;
            } 
        }

        /// <summary>
        /// クエストエリアのエリア番号で取得する
        /// </summary>
        /// <returns>The area by no.</returns>
        /// <param name="areaNo">Area no.</param>
        public BattleAreaModel GetAreaByNoIfQuestBattle(int areaNo)
        {
            // Area numbers are looked up only in quest lists; other lists log an error and return
            // null.
            if(AreaType != Common.BattleAreaType.QUEST)
            {
                Debug.LogError("Bad method call. Quest battl list is invalid only.");
                return null;
            }

            foreach (BattleAreaModel item in this)
            {
                if (item.No == areaNo)
                {
                    return item;
                }
            }
            Debug.LogError("Area no: " + areaNo + " is not found.");
            return null;

        }


        /// <summary>
        /// 現在指定したエリア番号のステージ数を取得
        /// </summary>
        /// <returns>0 is Not Found</returns>
        /// <param name="areaNo">Area no.</param>
        public int CurrentMaxStageCountAtAreaNo(int areaNo)
        {
            // count tracks the enumeration position, so this[count] is the matched item. The
            // result is the number of parsed stages, so 0 means either the area was not found or
            // it has no stages.
            int count = 0;
            foreach (BattleAreaModel item in this)
            {
                if (item.No == areaNo)
                {
                    return this[count].StageCount;
                }
                ++count;
            }
            return 0;
        }

        /// <summary>
        /// 指定したエリアが現在開放状態になっているかを確認する
        /// </summary>
        /// <returns></returns>
        /// <param name="areaNo">Area no.</param>
        public bool ExistAreaNo(int areaNo)
        {
            foreach (BattleAreaModel item in this)
            {
                if (item.No == areaNo)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsExistArea { get { return mAreas.Count > 0; } }

        public BattleAreaModel this[int index] { get { return mAreas[index]; } }

        public IEnumerator GetEnumerator()
        {
            return new ListEnumerator<BattleAreaModel>(mAreas);
        }

        /// <summary>
        /// リプレスポンスノードをパースする
        /// </summary>
        /// <param name="node"></param>
        private void Parse(JSONNode node)
        {
            mAreas = new List<BattleAreaModel>();
            // Event lists are read from the event key; every other type is read from the area key.
            string areaPropertyName = AreaType == Common.BattleAreaType.EVENT ? "event" : "area";
            // A missing key logs a warning and leaves the list empty, with MaxAreaCount and
            // ClearedAreaCount at 0.
            if (!ValidateJSONValue(node, areaPropertyName))
            {
                Debug.LogWarning(AreaType + "\nBattle is empty now.");
                return;
            }

            JSONArray ary = node[areaPropertyName].AsArray;
            foreach (JSONNode inner in ary)
            {
                BattleAreaModel area = BattleAreaModel.Create(inner);
                mAreas.Add(area);
                if (area.Flag == BattleFlag.CLEARED)
                {
                    ++ClearedAreaCount;
                }
            }
            // area_count comes from the same top-level node as the array, so it can differ from
            // the number of areas parsed.
            MaxAreaCount = ParseJSONValue(node, "area_count", 0);
        }
    }
}
