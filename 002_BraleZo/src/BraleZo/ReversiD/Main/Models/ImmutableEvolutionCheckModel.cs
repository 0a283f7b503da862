/*
 * Holds every evolution target for one base card, read from JSON. GetAllEvolutionPossibilityCheck
 * reduces those targets to one EvolutionType. It walks EvolutionCards in order and keeps the types
 * of the targets whose items are all owned. It returns BOTH once NORMAL and COMBAT have both been
 * seen.
 */
using UniLinq;
using System.Collections.Generic;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

using UnityEngine;

using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{

    public class ImmutableEvolutionCheckModel : AppModel
    {
        public string BaseCardId { get; private set; }

        public int EvolutionCardsCount { get { return EvolutionCards.Count; } }
        public List<ImmutableEvolutionCardModel> EvolutionCards { get; private set; }

        public ImmutableEvolutionCheckModel( JSONNode node )
        {
            Parse( node );
        }

        /// <summary>
        /// Gets all evolution possibility check.
        /// </summary>
        /// <returns>The all evolution possibility check.</returns>
        public EvolutionType GetAllEvolutionPossibilityCheck()
        {
            // If no target has all its items, the result stays UNKNOWN. Otherwise it is the type
            // of the last qualifying target, unless BOTH is reached first.
            var type = EvolutionType.UNKNOWN;
            HashSet<EvolutionType> types = new HashSet<EvolutionType>();
            for ( int i = 0; i < EvolutionCardsCount; i++ )
            {
                if ( HasAllNeedItemsAt( i ) )
                {
                    type = EvolutionCards[i].EvoType;
                    types.Add( type );
                }
                // For example, if target 0 is NORMAL and target 2 is COMBAT, both with all items,
                // the loop stops at i = 2 and returns BOTH. If only target 2 qualifies, the result
                // is COMBAT.
                if ( types.Contains( EvolutionType.NORMAL ) && types.Contains( EvolutionType.COMBAT ) )
                {
                    type = EvolutionType.BOTH;
                    break;
                }
            }
            return type;
        }

        /// <summary>
        /// Subclasses can override this to build derived target models. It is called from Parse
        /// during construction.
        /// </summary>
        protected virtual ImmutableEvolutionCardModel CreateEvolutionCard( JSONNode node )
        {
            return new ImmutableEvolutionCardModel(node);
        }

        private void Parse( JSONNode node )
        {
            // The base card id is null when the key is absent.
            BaseCardId = ParseJSONValue<string>( node, "base_card_id", null );

            EvolutionCards = node["evolution_card"].AsArray.Childs.Select( item => CreateEvolutionCard(item) ).ToList();
        }

        private bool HasAllNeedItemsAt( int index )
        {
            // The index must be within 0 to EvolutionCardsCount - 1.
            var e = EvolutionCards[index];

            return e.HasAllNeedItems();

        }
    }
}
