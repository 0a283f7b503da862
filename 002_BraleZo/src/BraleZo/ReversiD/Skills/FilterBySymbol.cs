/*
 * Narrows a card sequence to the card types named in the skill's JSON. Each named symbol is
 * converted to its numeric type through the static card type table. When no symbols are
 * configured, every card passes through.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Skills {
public class FilterBySymbol : AbstractCalcMethod {
	[Newtonsoft.Json.JsonProperty]
	private readonly List<int> symbols;

	public FilterBySymbol( SimpleJSON.JSONNode param ) {
		if ( param == null ) {
			Debug.LogError( "param's not found." );
			return;
		}
		var v = param["var"];
		if ( v == null ) {
			Debug.LogWarning( "FilterBySymbol requires variable! use default value as no filter:" + param );
			return;
		}
		var sym = v["symbol"];
		if ( sym == null ) {
			Debug.LogWarning( "FilterBySymbol requires symbols! use default value as no filter:" + param );
			return;
		}

		symbols = sym.Childs.Select( symbolstr => SymbolToInt( (string)symbolstr ) ).ToList();
	}

	[Newtonsoft.Json.JsonConstructor]
	public FilterBySymbol( List<int> symbols ) {
		this.symbols = symbols;
	}


	/// <summary>
	/// Returns 0 when the card type table is absent. A name missing from the table maps to the id
	/// of the table's "unknown" entry.
	/// </summary>
	private int SymbolToInt( string symstr ) {
		if ( StaticData.Instance.CardTypeString == null ) {
			return 0;
		}
		var symnum = StaticData.Instance.CardTypeString[symstr] != null ? StaticData.Instance.CardTypeString[symstr]["id"].AsInt : StaticData.Instance.CardTypeString["unknown"]["id"].AsInt;
		return symnum;
	}

	public override IEnumerable<ICard> Value( IEnumerable<ICard> cards ) {
		// A card is kept when its CardType equals any listed id.
		return symbols == null ? cards : cards.Where( card => symbols.Contains( card.CardType ) );
	}
}
}
