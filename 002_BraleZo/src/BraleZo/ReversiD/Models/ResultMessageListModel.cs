/*
 * Turns a server response into an ordered list of result messages plus optional cup, class-match
 * last-season and BW-match results. Parse always creates the list first, so a null node gives an
 * empty model whose optional results stay null. Messages can be read by index, by enumeration or
 * by type. Subclasses can override CreateModel to build a different message model for each entry.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
    public class ResultMessageListModel : AppModel, System.Collections.IEnumerable
    {
        protected List<ResultMessageModel> mList;

        public ResultMessageListModel(JSONNode node)
        {
            this.Parse(node);
        }

        public bool IsEmptyMessage
        {
            get
            {
                // True only when there are no messages and none of the three optional results was
                // present in the response.
                return MessageCount == 0 && CupResult == null && BWMatchResultList == null && ClassMatchLastSeasonResult == null;
            }
        }

        public int MessageCount
        {
            get
            {
                return mList.Count;
            }
        }

        public CupResultModel CupResult
        {
            get;
            private set;
        }

        public ImmutableBWMatchResultListModel BWMatchResultList
        {
            get;
            private set;
        }

        public ImmutableClassMatchLastSeasonResultModel ClassMatchLastSeasonResult
        {
            get;
            private set;
        }

        public ResultMessageModel this[int index]
        {
            get
            {
                return mList[index];
            }
        }

        /// <summary>
        /// Enumerates the live list, so the enumerator sees any messages added afterwards.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return new ListEnumerator<ResultMessageModel>(mList);
        }

        /// <summary>
        /// Returns a new list in the original order, which is empty when no message has that type.
        /// </summary>
        public List<ResultMessageModel> GetMessageList(ResultMessageType messageType)
        {
            return mList.Where(message => message.Type == messageType).ToList();
        }

        /// <summary>
        /// Runs from the base constructor, before any subclass constructor body. An override
        /// therefore cannot rely on fields that its class sets in its own constructor.
        /// </summary>
        protected virtual ResultMessageModel CreateModel(JSONNode node)
        {
            return new ResultMessageModel(node);
        }

        private void Parse(JSONNode node)
        {
            this.mList = new List<ResultMessageModel>();
            if (node == null)
            {
                return;
            }
            var messages = node["message"].AsArray;
            // Messages are added in array order, so indexer positions match the order in the
            // response.
            foreach (JSONNode messageNode in messages)
            {
                ResultMessageModel resultMessage = CreateModel(messageNode);
                mList.Add(resultMessage);
            }
            ParseCupResult(node);
            ParseClassMatchResult(node);
            ParseBWMatchResultList(node);
        }

        private void ParseCupResult(JSONNode node)
        {
            if (node == null)
            {
                return;
            }
            // An absent key leaves CupResult null, which IsEmptyMessage relies on; the other two
            // optional results follow the same pattern.
            if (ValidateJSONValue(node, "cup_result"))
            {
                CupResult = new CupResultModel(node["cup_result"]);
            }
        }

        private void ParseClassMatchResult(JSONNode node)
        {
            if (node == null)
            {
                return;
            }
            if (ValidateJSONValue(node, "class_match_last_season_result"))
            {
                ClassMatchLastSeasonResult = new ImmutableClassMatchLastSeasonResultModel(node["class_match_last_season_result"]);
            }
        }

        private void ParseBWMatchResultList(JSONNode node)
        {
            if (node == null)
            {
                return;
            }
            if (ValidateJSONValue(node, "bwmatch_result"))
            {
                BWMatchResultList = new ImmutableBWMatchResultListModel(node["bwmatch_result"]);
            }
        }
    }
}
