/*
 * Holds the gacha list from the server together with its sale list, status and item list, and
 * answers questions across all entries. The constructor always starts with an empty list; a null
 * node yields a default status and nothing else, which CreateFirstPlayGachaList uses to build a
 * list holding only the first-play gacha. Items are built through the virtual CreateGacha, and
 * entries whose id is in OLD_LILIA_GACHA_IDS are dropped while parsing.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableGachaListModel : AppModel, IEnumerable
    {
        private List<ImmutableGachaModel> mGachas;

        public ImmutablePurchaseSaleListModel PurchaseSaleList { get; protected set; }

        public bool IsEmpty { get { return mGachas.Count == 0; } }

        public ImmutableGachaModel this[int index] { get { return mGachas[index]; } }

        public ImmutableStatusModel Status { get; protected set; }

        public ImmutableVCItemListModel VCItemList { get; protected set; }

        public ImmutableGachaListModel(JSONNode node)
        {
            mGachas = new List<ImmutableGachaModel>();

            // PurchaseSaleList and VCItemList stay null on this path.
            if (node == null)
            {
                Status = new ImmutableStatusModel();
                return;
            }

            Parse(node);
        }

        public static MutableGachaListModel CreateFirstPlayGachaList()
        {
            // Adds to the private list directly, which is allowed because this method is declared
            // in the base class.
            MutableGachaListModel gachaList = new MutableGachaListModel(null);
            var firstPlayGacha = ImmutableGachaModel.CreateFirstPlayGacha();
            gachaList.mGachas.Add(firstPlayGacha);
            return gachaList;
        }

        public bool IsExistLiliaGacha()
        {
            foreach (var gacha in mGachas)
            {
                if (gacha.IsLiliaGacha) return true;
            }
            return false;
        }

        public List<ImmutableGachaModel> GetCountdownGachas()
        {
            var gachas = mGachas.FindAll(gacha =>
            {
                // Keeps the entries whose id is in the configured countdown id set, in list order.
                return StaticData.Instance.CountdownGachaIds.Contains(gacha.Id);
            });
            return gachas;
        }

        /// <summary>
        /// Returns the matching gachas only when their count equals the number of configured
        /// miracle ids, otherwise null; e.g. three ids configured with two present gives null.
        /// </summary>
        public List<ImmutableGachaModel> GetMiracleGachas()
        {
            var gachas = mGachas.FindAll(gacha =>
            {
                return StaticData.Instance.MiracleGachaIds.Contains(gacha.Id);
            });
            if (gachas.Count == StaticData.Instance.MiracleGachaIds.Count)
            {
                return gachas;
            }
            return null;
        }

        /// <summary>
        /// True if any entry ends within the given minutes, five by default.
        /// </summary>
        public bool IsExistSoonEndGacha(int minutes = 5)
        {
            foreach (var gacha in mGachas)
            {
                if (gacha.IsSoonEnd(minutes)) return true;
            }
            return false;
        }

        public IEnumerator GetEnumerator()
        {
            return new ListEnumerator<ImmutableGachaModel>(mGachas);
        }

        /// <summary>
        /// Overridable factory, so subclasses can build their own gacha model type.
        /// </summary>
        protected virtual ImmutableGachaModel CreateGacha(JSONNode node)
        {
            return new ImmutableGachaModel(node);
        }

        private void Parse(JSONNode node)
        {
            JSONArray array = node["gacha"].AsArray;
            foreach (JSONNode itemNode in array)
            {
                ImmutableGachaModel gacha = CreateGacha(itemNode);

                // ライリアガチャは古いのが残ってるので、それをフィルタ
                if (ImmutableGachaModel.OLD_LILIA_GACHA_IDS.Contains(gacha.Id))
                {
                    continue;
                }

                mGachas.Add(gacha);
            }

            // The sale array, status keys and item list are all read from the same node as the
            // gacha array.
            array = node["sale"].AsArray;
            PurchaseSaleList = new ImmutablePurchaseSaleListModel(array);

            Status = new ImmutableStatusModel("gacha_status", "gacha_status_message", node);
            VCItemList = new ImmutableVCItemListModel(node);
        }
    }
}
