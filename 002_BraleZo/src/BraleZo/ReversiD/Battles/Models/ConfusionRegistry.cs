/*
 * Keeps the card ids currently under confusion in a battle and picks a repeatable random cell for
 * a confused placement. Register keeps the list free of duplicates, and Clone rebuilds that list
 * for an independent copy.
 */
namespace BraleZo.ReversiD.Battles.Models
{
	public class ConfusionRegistry
	{
		/// <summary>
		/// Serialized by Newtonsoft even though it is private, and restored through the constructor
		/// below, which keeps the given list as is.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty]
		private readonly System.Collections.Generic.List<string> _confusionCards;
		public ConfusionRegistry ()
		{
			this._confusionCards = new System.Collections.Generic.List<string> ();
		}
		[global::Newtonsoft.Json.JsonConstructor]
		public ConfusionRegistry (System.Collections.Generic.List<string> confusionCards)
		{
			this._confusionCards = confusionCards;
		}
		public static global::BraleZo.ReversiD.Battles.Models.ICell DecideLoction (string battleNo, string skillUqId, bool isSkillPrimary, int turnCount, System.Collections.Generic.List<global::BraleZo.ReversiD.Battles.Models.ICell> puttableCells)
		{
			global::BraleZo.ReversiD.Common.RandomSeed randomSeed = new global::BraleZo.ReversiD.Common.RandomSeed (battleNo, skillUqId, isSkillPrimary, turnCount);
			global::System.Random random = new global::System.Random (randomSeed.Seed);
			int index = random.Next (0, puttableCells.Count);
			return puttableCells [index];
		}
		public void Register (string cardUqId)
		{
			if (this.IsConfusing (cardUqId)) {
				return;
			}
			this._confusionCards.Add (cardUqId);
		}
		public void Reset ()
		{
			this._confusionCards.Clear ();
		}
		public bool IsConfusing (string cardUqId)
		{
			return this._confusionCards.Contains (cardUqId);
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool HasAnyConfusion {
			get {
				return this._confusionCards.Count > 0;
			}
		}
		public global::BraleZo.ReversiD.Battles.Models.ConfusionRegistry Clone ()
		{
			global::BraleZo.ReversiD.Battles.Models.ConfusionRegistry clone = new global::BraleZo.ReversiD.Battles.Models.ConfusionRegistry ();
			this._confusionCards.ForEach (new System.Action<string> (clone.Register));
			return clone;
		}
		public System.Collections.Generic.List<string> GetAllConfusedCards ()
		{
			// Returns the internal list itself, so changing it changes the registry.
			return this._confusionCards;
		}
	}
}
