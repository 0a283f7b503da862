/*
 * Reads the "card_reference" array of a JSON response into two lists that grow together.
 * mReferenceCards holds each entry with its reference number. mCards holds just that entry's card,
 * so index i of both lists refers to the same entry. The indexer, Count and the enumerator work on
 * the reference entries, while CardList gives back the card list itself.
 */
using System.Collections;
using System.Collections.Generic;

using BraleZo.ReversiD.Models;

using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableCardReferenceListModel : AppModel, IEnumerable
    {
        public int Count
        {
            // This is the number of reference entries, which is also the size of CardList.
            get { return mReferenceCards.Count; }
        }

        public List<ImmutableCardModel> CardList
        {
            // This returns the internal list itself, so changing it also changes this model.
            get { return mCards; }
        }

        public ImmutableCardReferenceModel this[int index]
        {
            get { return mReferenceCards[index]; }
        }

        private List<ImmutableCardReferenceModel> mReferenceCards = new List<ImmutableCardReferenceModel>();
        private List<ImmutableCardModel> mCards = new List<ImmutableCardModel>();

        public ImmutableCardReferenceListModel( JSONNode node )
        {
            // If "card_reference" fails validation, the error is logged and both lists stay empty,
            // so Count is 0.
            if ( AppModel.ValidateJSONValue( node, "card_reference" ) == false ) {
                UnityEngine.Debug.LogError( "card_reference is invalid." );
                return;
            }

            ParseCards( node["card_reference"] );
        }

        public IEnumerator GetEnumerator()
        {
            // The enumerator yields the reference entries, not the bare cards.
            return new ListEnumerator<ImmutableCardReferenceModel>( mReferenceCards );
        }

        private void ParseCards( JSONNode node )
        {
            if ( node == null ) {
                return;
            }

            JSONArray array = node.AsArray;
            foreach ( JSONNode i in array ) {
                var model = new ImmutableCardReferenceModel( i );
                mReferenceCards.Add( model );
                // The card is added right after its entry, which keeps the two lists aligned by
                // index.
                mCards.Add( model.Card );
            }
        }
    }

    public class ImmutableCardReferenceModel : AppModel
    {
        public int No { get; private set; }

        public ImmutableCardModel Card { get; private set; }

        public ImmutableCardReferenceModel( JSONNode node )
        {
            // The reference number is read with 0 as the fallback.
            No = ParseJSONValue<int>( node, "card_reference_no", 0 );

            // The card is parsed from the same node, so its fields sit next to
            // "card_reference_no".
            Card = new ImmutableCardModel( node );
        }

        public override string ToString()
        {
            return string.Format( "[ImmutableCardReferenceModel: No={0}, Card={1}]", No, Card );
        }
    }
}
