using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// エリアボーナスモデルクラス
    /// </summary>
    public class ImmutableAreaBonusModel : AppModel
    {
        /// <summary>
        /// 不変データ初期化コンストラクタ
        /// </summary>
        public ImmutableAreaBonusModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// 説明文
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// 終了時間
        /// </summary>
        public double ToTime { get; private set; }

        /// <summary>
        /// パースを行う
        /// </summary>
        /// <param name="node">Node.</param>
        protected virtual void Parse(JSONNode node)
        {
            Description = ParseJSONValue(node, "desc", string.Empty);
            // The end time is kept as a raw number; no unit conversion happens here.
            ToTime = ParseJSONValue(node, "to_time", 0.0);
        }
    }
}
