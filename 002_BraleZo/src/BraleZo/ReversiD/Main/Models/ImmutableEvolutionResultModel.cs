/*
 * Keeps the result of one evolution. It stores the card as it was before, the evolved card read
 * from the response, and optional before/after counters. The two counters are built only when
 * their "_before" key is present, so either may stay null.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

using UnityEngine;

using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableEvolutionResultModel : AppModel
    {
        public ImmutableCardModel BeforeCard { get; private set; }

        public MutableCardModel EvolutionCard { get; private set; }

        public ImmutableBeforeAfterModel<int> CurrentNormalCard { get; private set; }

        public ImmutableBeforeAfterModel<int> CurrentReinforceCard { get; private set; }

        public ImmutableEvolutionResultModel( ImmutableCardModel beforeCard, JSONNode node )
        {
            Parse( beforeCard, node );
        }

        /// <summary>
        /// This is protected, so a subclass can reuse the same parsing.
        /// </summary>
        protected void Parse( ImmutableCardModel beforeCard, JSONNode node )
        {
            // A new ImmutableCardModel is built from the card passed in, instead of keeping that
            // reference.
            BeforeCard = new ImmutableCardModel( beforeCard );
            EvolutionCard = new MutableCardModel( node );

            // Only the "_before" key is checked. ImmutableBeforeAfterModel is then given the
            // "curr_normal_card" prefix with 0 as its default.
            if ( AppModel.ValidateJSONValue( node, "curr_normal_card_before" ) )
            {
                CurrentNormalCard = new ImmutableBeforeAfterModel<int>( node, "curr_normal_card", 0 );
            }

            if ( AppModel.ValidateJSONValue( node, "curr_reinforce_card_before" ) )
            {
                CurrentReinforceCard = new ImmutableBeforeAfterModel<int>( node, "curr_reinforce_card", 0 );
            }
        }
    }
}
