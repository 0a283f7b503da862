using SimpleJSON;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// カード詳細モデル
	/// </summary>
	public class CardDetailModel : AppModel, ICardDetail
	{
		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="node">JSONNode.</param>
		/// <param name="card">Card.</param>
		public CardDetailModel (JSONNode node, MutableCardModel card)
		{
			this.Card = card;
			// The card passed in is mutated: skill details from the node are written onto the
			// caller's instance.
			this.Card.ParseSkillDetail (node);
			// Document is null when the key is missing, not an empty string.
			this.Document = ParseJSONValue<string> (node, "document", null);
		}

		/// <summary>
		/// カード本体
		/// </summary>
		/// <value>The card.</value>
		public MutableCardModel Card { get; private set; }

		/// <summary>
		/// ドキュメント（ストーリー）
		/// </summary>
		/// <value>The document.</value>
		public string Document { get; private set; }
	}
}
